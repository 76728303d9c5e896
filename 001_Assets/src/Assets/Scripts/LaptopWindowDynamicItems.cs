/*
 * Keeps a window's menu entries in MyItems: Show clears old entries and calls the overridable
 * GenerateItems, and Hide clears them before deactivating.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GoldDigger
{
    public class LaptopWindowDynamicItems<T> : LaptopWindow
    {
        protected List<LaptopMenuItem<T>> MyItems = new List<LaptopMenuItem<T>>();

        /// <summary>
        /// Cleans the up.
        /// </summary>
        protected virtual void CleanUp()
        {
            // i-- then i++ keeps i at 0, so the first entry is destroyed and removed until MyItems
            // is empty.
            for (int i = 0; i < MyItems.Count; i--, i++)
            {
                Destroy(MyItems[i].MyMenuItem.gameObject);
                MyItems.RemoveAt(i);
            }
        }

        /// <summary>
        /// Show this window.
        /// </summary>
        public override void Show()
        {
            base.Show();
            CleanUp();
            GenerateItems();
        }

        public override void Hide()
        {
            CleanUp();
            base.Hide();
        }

        /// <summary>
        /// Generates the items.
        /// </summary>
        protected virtual void GenerateItems()
        {

        }

    }	
}
