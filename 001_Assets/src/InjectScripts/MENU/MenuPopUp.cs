/*
 * A confirmation pop-up that overlays the current menu without hiding it. ShowPopUp remembers the
 * selected control and the menu underneath, activates itself and becomes MenuManager's last open
 * menu. HidePopUp reverses this, restores the earlier selection and passes the user's answer to
 * OnHidePopUp. On confirm with a target set, HidePopUp then opens the target menu. Subclasses
 * override HidePopUp to act on the answer.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GoldDigger
{
    public class MenuPopUp : MenuObject
    {
        /// <summary>
        /// The menu to open on confirm; null for a plain message pop-up.
        /// </summary>
        public MenuObject WhichMenuEnter;

        /// <summary>
        /// Receives true on confirm and false on cancel.
        /// </summary>
        public System.Action<bool> OnHidePopUp;

        public Selectable LastSelectedObject;

        /// <summary>
        /// Stored selectFirst, passed to WhichMenuEnter.Show after confirmation.
        /// </summary>
        public bool SelectFirst;

        /// <summary>
        /// Real time at opening, unaffected by Time.timeScale.
        /// </summary>
        public float ShowTime;

        /// <summary>
        /// Left empty, so generic Show and Hide calls do nothing; the pop-up opens and closes only
        /// through ShowPopUp and HidePopUp.
        /// </summary>
        public override void Show(bool selectFirst)
        {
        }

        public override void Hide()
        {
        }

        /// <summary>
        /// Back counts as cancel: focus goes to the menu underneath, then HidePopUp(false) restores
        /// the earlier selection.
        /// </summary>
        public override void Back(bool escape = false)
        {
            PrevMenuObject.OnSelect();
            HidePopUp(false);
        }

        public virtual void ShowPopUp()
        {
            // Requires a currently selected GameObject in the EventSystem.
            LastSelectedObject = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
            // Read before LastOpenMenu is overwritten below; the other order would make the pop-up
            // its own previous menu.
            PrevMenuObject = Singleton<MenuManager>.Instance.LastOpenMenu;
            gameObject.SetActive(true);
            OnSelect();
            Singleton<MenuManager>.Instance.LastOpenMenu = this;
            WhichMenuEnter = null;
            ShowTime = Time.realtimeSinceStartup;
        }

        public virtual void ShowPopUp(string BodyLoc, string YesLoc, string NoLoc, string TitleLoc)
        {
            // The keys apply only when exactly four texts are configured, in the order body, yes,
            // no, title. A null or empty key keeps that slot's current text.
            if (TextsInMenu.Count == 4)
            {
                if (!string.IsNullOrEmpty(BodyLoc))
                {
                    TextsInMenu[0].LocaleKey = BodyLoc;
                    Singleton<LocaleManager>.Instance.LoadText(TextsInMenu[0].TextObject, BodyLoc);
                }

                if (!string.IsNullOrEmpty(YesLoc))
                {
                    TextsInMenu[1].LocaleKey = YesLoc;
                    Singleton<LocaleManager>.Instance.LoadText(TextsInMenu[1].TextObject, YesLoc);
                }

                if (!string.IsNullOrEmpty(NoLoc))
                {
                    TextsInMenu[2].LocaleKey = NoLoc;
                    Singleton<LocaleManager>.Instance.LoadText(TextsInMenu[2].TextObject, NoLoc);
                }

                if (!string.IsNullOrEmpty(TitleLoc))
                {
                    TextsInMenu[3].LocaleKey = TitleLoc;
                    Singleton<LocaleManager>.Instance.LoadText(TextsInMenu[3].TextObject, TitleLoc);
                }
            }

            ShowPopUp();
        }

        public virtual void ShowPopUp(MenuObject ToWhichMenu, bool selectFirst)
        {
            LastSelectedObject = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
            PrevMenuObject = Singleton<MenuManager>.Instance.LastOpenMenu;
            WhichMenuEnter = ToWhichMenu;
            gameObject.SetActive(true);
            OnSelect();
            // Selects now and again two frames later through SelectDelayed.
            SelectDelayed();
            SelectFirst = selectFirst;
            Singleton<MenuManager>.Instance.LastOpenMenu = this;
            ShowTime = Time.realtimeSinceStartup;
        }

        public virtual void HidePopUp(bool exit)
        {
            // Calls the base class version because this class's Hide override is empty.
            base.Hide();
            // Restored before the callback, so handlers see the underlying menu as current.
            Singleton<MenuManager>.Instance.LastOpenMenu = PrevMenuObject;

            OnHidePopUp?.Invoke(exit);

            if (LastSelectedObject == null)
            {
                PrevMenuObject.OnSelect();
            }
            else
            {
                if (LastSelectedObject.GetComponent<BoldTextButtonMainMenu>() == null)
                {
                    LastSelectedObject.Select();
                    LastSelectedObject.OnSelect(null);
                }
                else
                {
                    LastSelectedObject.GetComponent<BoldTextButtonMainMenu>().ShowMenu = false;
                    LastSelectedObject.Select();
                    LastSelectedObject.OnSelect(null);
                }
            }

            // Clears Changed on the menu underneath so that the target's Show switches screens
            // instead of reopening this pop-up. Example: the sound menu is edited and another
            // screen is picked; confirming clears the flag and the picked screen opens.
            if (exit && WhichMenuEnter != null)
            {
                Singleton<MenuManager>.Instance.LastOpenMenu.Changed = false;
                WhichMenuEnter.Show(SelectFirst);
            }
        }
    }
}
