/*
 * Main menu panel with no behaviour of its own: Show, Hide and Back each pass straight through to
 * the MenuObject base.
 */
using UnityEngine;
using SaveSystem;
using UnityEngine.UI;
using Rewired;
using Rewired.Utils.Classes.Data;

namespace GoldDigger
{
    public class MainMenuControl : MenuObject
    {
        public override void Show(bool selectFirst)
        {
            base.Show(selectFirst);
        }
        public override void Hide()
        {
            base.Hide();
        }
        public override void Back(bool escape = false)
        {
            base.Back(escape);
        }
    }
}
