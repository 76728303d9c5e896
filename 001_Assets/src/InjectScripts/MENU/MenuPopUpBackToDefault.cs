/*
 * On confirm, resets the menu underneath to its defaults and applies them, then returns focus to
 * the earlier selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace GoldDigger
{
    public class MenuPopUpBackToDefault : MenuPopUp
    {
        public override void HidePopUp(bool exit)
        {
            base.HidePopUp(exit);
            Singleton<MenuManager>.Instance.LastOpenMenu = PrevMenuObject;
            if (exit)
            {
                // Runs after the base close, when PrevMenuObject is the menu underneath; Apply
                // then saves the reset values.
                PrevMenuObject.BackToDefaults();
                PrevMenuObject.Apply();
            }

            OnHidePopUp?.Invoke(exit);

            if (LastSelectedObject == null)
            {
                PrevMenuObject.OnSelect();
            }
            else
            {
                LastSelectedObject.Select();
                LastSelectedObject.OnSelect(null);
            }
        }
    }
}
