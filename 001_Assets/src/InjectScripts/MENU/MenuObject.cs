/*
 * Menu screens share this base class. On Awake it fills each listed Text from the locale table.
 * Show, Hide and Back move between screens through the MenuManager singleton, which records the
 * last open menu. While that menu has pending edits (Changed), Show and Back open the manager's
 * confirmation pop-up instead of switching directly. OnChange sets the flag and a completed Show
 * clears it. Subclasses override Apply and BackToDefaults to act on their settings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GoldDigger
{
    public class MenuObject : MonoBehaviour, IMenu
    {
        /// <summary>
        /// Pairs a locale key with the Text that displays its translation; filled in the inspector.
        /// </summary>
        [System.Serializable]
        public class TextInMenu
        {
            public string LocaleKey;
            public Text TextObject;
        }

        /// <summary>
        /// The screen that Back returns to; Show also hides it when this screen opens.
        /// </summary>
        public MenuObject PrevMenuObject;

        public bool IsOpen;
        /// <summary>
        /// Set by OnChange on user edits. While true on the last open menu, Show asks for
        /// confirmation instead of switching.
        /// </summary>
        public bool Changed;

        public List<TextInMenu> TextsInMenu;

        public virtual void Awake()
        {
            foreach (TextInMenu textInScene in TextsInMenu)
            {
                if (textInScene.TextObject != null)
                {
                    Singleton<LocaleManager>.Instance.LoadText(textInScene.TextObject, textInScene.LocaleKey);
                }

                // A parent container is resized after loading, because the translated text can
                // change its width.
                if (textInScene.TextObject != null && textInScene.TextObject.GetComponentInParent<ChangeWidthLikeChildren>())
                {
                    textInScene.TextObject.GetComponentInParent<ChangeWidthLikeChildren>().UpdateText();
                }
            }
        }

        public virtual void Start()
        {
        }

        public virtual void Back(bool escape = false)
        {
            // With unsaved edits, the pop-up gets PrevMenuObject as its target, so confirming goes
            // back and cancelling stays here.
            if (Changed && PrevMenuObject != null)
            {
                Singleton<MenuManager>.Instance.PopUp.ShowPopUp(PrevMenuObject, true);
                return;
            }

            if (PrevMenuObject != null)
            {
                PrevMenuObject.Show(true);
                PrevMenuObject.OnSelect();
            }
        }

        public virtual void Hide()
        {
            IsOpen = false;
            gameObject.SetActive(false);
        }

        public virtual void Show(bool selectFirst)
        {
            // Switches only when no pop-up is visible and the current menu has no edits; if the
            // pop-up is already visible, neither branch runs.
            if (!Singleton<MenuManager>.Instance.PopUp.gameObject.activeInHierarchy && !Singleton<MenuManager>.Instance.LastOpenMenu.Changed)
            {
                // Everything is hidden first, so only this screen stays active.
                Singleton<MenuManager>.Instance.HideAll();
                gameObject.SetActive(true);
                if (PrevMenuObject != null)
                {
                    PrevMenuObject.Hide();
                }

                Singleton<MenuManager>.Instance.LastOpenMenu = this;
                IsOpen = true;
                // Refreshes every bold main-menu button in the scene, not only those under this
                // menu.
                BoldTextButtonMainMenu[] buttons = FindObjectsOfType<BoldTextButtonMainMenu>();
                foreach (BoldTextButtonMainMenu button in buttons)
                {
                    button.UpdateText();
                }

                if (selectFirst)
                {
                    OnSelect();
                }

                // A freshly shown screen starts with no pending edits.
                Changed = false;
            }
            else if (!Singleton<MenuManager>.Instance.PopUp.gameObject.activeInHierarchy && Singleton<MenuManager>.Instance.LastOpenMenu.Changed)
            {
                Singleton<MenuManager>.Instance.PopUp.ShowPopUp(this, selectFirst);
            }
        }

        public void OnSelect()
        {
            // Takes the first Button found among the children so that keyboard or pad navigation
            // has a focus; with no Button, nothing is selected.
            Button button = GetComponentInChildren<Button>();
            if (button != null)
            {
                button.Select();
                // Also calls the button's select handler directly, with no event data.
                button.OnSelect(null);
            }
        }

        public void SelectDelayed()
        {
            StartCoroutine(SelectPopup());
        }

        private IEnumerator SelectPopup()
        {
            // Waits for the end of two frames before selecting, so that objects activated this
            // frame finish enabling.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            OnSelect();
        }

        /// <summary>
        /// Overload matching a MenuNavigationBar callback; the argument is not used.
        /// </summary>
        public void OnChange(MenuNavigationBar ch)
        {
            Changed = true;
        }

        public void OnChange()
        {
            Changed = true;
        }

        public virtual void BackToDefaults()
        {
        }

        public virtual void Apply()
        {
        }
    }
}
