/*
 * A single-instance notice panel inside a ShopGUI. ShowTogglablePanel fills in localized header,
 * body and button text and offers a "don't show again" toggle, but only when GameStateManager
 * reports that window type as allowed. ShowTogglablePanelNoToggle shows the given strings as they
 * are, with the toggle hidden. IsShown is set on show and cleared by the GUI's OnClosed event, and
 * Update uses it to route Enter, Escape and Space. Accepting with the toggle on adds the window
 * type to GameStateManager.ToggleWindows.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;

using System.Collections.Generic;



namespace GoldDigger
{
    public class TogglablePanel : Singleton<TogglablePanel>
    {
        public ShopGUI MyGUI;
        public Toggle MyToggle;
        public Text Body;
        public Text Header;
        public Text OK;
        public Text ToggleText;
        public enum WindowType { DigTube, ShopItemsInOutDoor, ShopTransportMachine };
        /// <summary>
        /// Remembered from the last toggle-enabled show so HideTogglablePanel knows which type to
        /// record. The no-toggle variant leaves it as it was.
        /// </summary>
        WindowType MyType;
        /// <summary>
        /// Set true by both show methods and cleared by OnPanelClosed. While false, Update ignores
        /// all keys.
        /// </summary>
        bool IsShown;
        public override void Awake()
        {
            base.Awake();
            MyGUI = GetComponentInChildren<ShopGUI>(true);
            MyGUI.OnClosed += OnPanelClosed;

        }
        public void ShowTogglablePanelDelayed(string HeaderLoc, string BodyLoc, WindowType type, float delay = 1f)
        {
            // Shows the panel after a real-time delay, one second by default, through a coroutine
            // on this object.
            StartCoroutine(_ShowTogglablePanelDelayed(HeaderLoc, BodyLoc, type, delay));
        }

        IEnumerator _ShowTogglablePanelDelayed(string HeaderLoc, string BodyLoc, WindowType type, float delay)
        {
            yield return new WaitForSeconds(delay);
            ShowTogglablePanel(HeaderLoc, BodyLoc, type);
        }


        public void ShowTogglablePanel(string HeaderLoc, string BodyLoc, WindowType type)
        {
            if (GameStateManager.Instance.GetTogglableWindowShow(type))
            {
                MyType = type;
                IsShown = true;

                MyGUI.Show();
                // The toggle starts off on every show, so a new choice is needed each time.
                MyToggle.isOn = false;
                MyToggle.gameObject.SetActive(true);
                Body.text = new LocalizationKey(BodyLoc).GetLocalized();
                Header.text = new LocalizationKey(HeaderLoc).GetLocalized();
                OK.text = new LocalizationKey("TOGGLE_WINDOW_ACCEPT").GetLocalized();
                ToggleText.text = new LocalizationKey("TOGGLE_WINDOW_DONT_SHOW_AGAIN").GetLocalized();
                ToggleText.gameObject.SetActive(true);

                // Adds a one-shot handler. ShowDigTube removes itself when it runs, so it fires on
                // one close only.
                if (type == WindowType.DigTube)
                    MyGUI.OnClosed += ShowDigTube;
            }
        }
        public void ShowTogglablePanelNoToggle(string HeaderStr, string BodyStr)
        {
            MyGUI.Show();
            IsShown = true;
            MyToggle.isOn = false;
            // With the toggle hidden and forced off, Space cannot flip it, and HideTogglablePanel
            // records nothing.
            MyToggle.gameObject.SetActive(false);
            Body.text = BodyStr;
            Header.text = HeaderStr;
            OK.text = new LocalizationKey("TOGGLE_WINDOW_ACCEPT").GetLocalized();
            ToggleText.text = new LocalizationKey("TOGGLE_WINDOW_DONT_SHOW_AGAIN").GetLocalized();
            ToggleText.gameObject.SetActive(false);
        }

        public void HideTogglablePanel()
        {

            // The type is recorded only when the toggle is on at the moment of accepting.
            if (MyToggle.isOn)
            {
                GameStateManager.Instance.ToggleWindows.Add((int)MyType);
            }
            MyGUI.Back();
        }

        private void OnPanelClosed()
        {
            IsShown = false;
        }

        public void ShowDigTube()
        {
            // Unsubscribing first keeps the dig tube menu from opening again on later closes.
            MyGUI.OnClosed -= ShowDigTube;
            MenuManager.Instance.Show(true);
            MenuManager.Instance.ShowDigTube();
        }

        public void Update()
        {
            if (!IsShown)
                return;
            // Enter accepts and may record the toggle choice. Escape closes through Back without
            // recording. Space flips the toggle only while it is visible.
            if(Input.GetKeyDown(KeyCode.Return))
            {
                HideTogglablePanel();
            }
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                MyGUI.Back();
            }
            if(MyToggle.gameObject.activeSelf && Input.GetKeyDown(KeyCode.Space))
            {
                MyToggle.isOn = !MyToggle.isOn;
            }
        }
    }
}
