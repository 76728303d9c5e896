/*
 * Adds a generic builder to the dynamic-item window: it instantiates MyItemPrefab under
 * ContentTransform for each element of a list set through SetItemList. Show first lets the base
 * class show and build, then clears those items. It then builds from the stored list or, when none
 * was set, through the parameterless GenerateItems. Each entry is added to MyItems before
 * GenerateNextItem receives it, so subclasses fill in the prefab and CleanUp can still destroy it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GoldDigger
{
    public class LaptopWindowAutoDynamicItems<T> : LaptopWindowDynamicItems<T> where T : new()
    {
        public GameObject MyItemPrefab;
        public Transform ContentTransform;

        //Provide your collection
        protected List<T> _MyItemsList = null;

        public override void Show()
        {
            base.Show();
            CleanUp();
            if (_MyItemsList == null)
                GenerateItems();
            else
                GenerateItems(_MyItemsList);
        }

        protected void SetItemList(List<T> items)
        {
            _MyItemsList = items;
        }

        /// <summary>
        /// Generates the items.
        /// </summary>
        protected virtual void GenerateItems(List<T> ItemsList)
        {
            foreach (T item in ItemsList)
            {
                LaptopMenuItem<T> menuItem = new LaptopMenuItem<T>();
                MyItems.Add(menuItem);
                menuItem.MyMenuItem = Instantiate(MyItemPrefab);

                menuItem.MyMenuItem.transform.SetParent(ContentTransform);
                menuItem.MyMenuItem.transform.localScale = Vector3.one;
                menuItem.MyMenuItem.transform.localPosition = Vector3.zero;
                menuItem.MyMenuItem.transform.localRotation = Quaternion.identity;

                menuItem.MyData = item;

                GenerateNextItem(menuItem);
            }
        }

        protected virtual void GenerateNextItem(LaptopMenuItem<T> menuItem)
        {  
        }
    }	
}
