/*
 * Keyboard controls page whose Back, Hide and Show overrides only forward to MenuObject, so it
 * behaves the same as the base page.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired;

namespace GoldDigger
{
    public class MenuKeyboardControl : MenuObject
    {
        public override void Back(bool escape = false)
        {
            base.Back(escape);
        }

        public override void Hide()
        {
            base.Hide();
        }

        public override void Show(bool selectFirst)
        {
            base.Show(selectFirst);
        }
    }
}
