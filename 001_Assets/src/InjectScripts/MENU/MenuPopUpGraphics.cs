/*
 * Confirmation shown after a graphics change, with a ten-second countdown. Timeout or cancel
 * reloads the saved quality settings. Confirm first copies the pending SaveData into the settings
 * and saves them, then reloads. It replaces the base close sequence rather than calling it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GoldDigger
{
    public class MenuPopUpGraphics : MenuPopUp
    {
        /// <summary>
        /// Inside this class the name Time refers to this field, not UnityEngine.Time.
        /// </summary>
        public Text Time;
        /// <summary>
        /// Pending settings from ShowPopUp; written only on confirm.
        /// </summary>
        private SaveSystem.SaveData Data;

        public void ShowPopUp(SaveSystem.SaveData data)
        {
            LastSelectedObject = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
            // Main-menu tab buttons are not restored as the selection; focus falls back to the
            // previous menu's first button instead.
            if (LastSelectedObject.GetComponent<BoldTextButtonMainMenu>() || LastSelectedObject.GetComponent<ExitBoldTextButtonMainMenu>())
            {
                LastSelectedObject = null;
            }

            PrevMenuObject = Singleton<MenuManager>.Instance.LastOpenMenu;
            Data = data;
            gameObject.SetActive(true);
            OnSelect();
            StartCoroutine(TimeCounter());
            Singleton<MenuManager>.Instance.LastOpenMenu = this;
        }

        public override void HidePopUp(bool exit)
        {
            IsOpen = false;
            gameObject.SetActive(false);

            OnHidePopUp?.Invoke(exit);

            // Cancel or timeout reloads the stored settings and discards the preview.
            if (!exit)
            {
                Singleton<QualitySettingsLoader>.Instance.LoadSettings();
            }
            else
            {
                Singleton<QualitySettingsLoader>.Instance.CopyGraphicsSettingsAndSave(Data);
                Singleton<QualitySettingsLoader>.Instance.LoadSettings();
            }

            if (LastSelectedObject == null)
            {
                PrevMenuObject.OnSelect();
            }
            else
            {
                LastSelectedObject.Select();
                LastSelectedObject.OnSelect(null);
            }

            Singleton<MenuManager>.Instance.LastOpenMenu = PrevMenuObject;
            // Stopping the countdown keeps a button-driven close from being followed later by a
            // second HidePopUp(false).
            StopAllCoroutines();
        }

        public IEnumerator TimeCounter()
        {
            // i runs from 10 down: the label shows 9, 8, … 0, one second apart, and after ten
            // seconds the pop-up closes as cancel.
            int i = 10;

            while (i > 0)
            {
                i--;
                Time.text = new LocalizationKey("MENU_DISCARD_CHANGES_IN_SECONDS").GetLocalized() + " " + i.ToString() + " s";
                yield return new WaitForSeconds(1f);
            }

            HidePopUp(false);
        }
    }
}
