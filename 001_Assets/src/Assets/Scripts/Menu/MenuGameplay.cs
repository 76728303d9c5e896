/*
 * Gameplay options page. Show loads stored settings into the navigation bars without raising
 * change events. Apply writes each bar's value to the settings store and pushes it to the locale
 * manager, the checkpoint manager, the player walker's head blob and the FPS display.
 * BackToDefaults resets the bars and the autosave state. Start and Show check Autosave, OnePromo,
 * ShowFPS and Units for null before using them, while Lang and HeadBlob are used without a check.
 */
using UnityEngine;
using UnityEngine.UI;
using RTLTMPro;

namespace GoldDigger
{
    public class MenuGameplay : MenuObject
    {
        public MenuNavigationBar Lang;
        public MenuNavigationBar HeadBlob;
        public MenuNavigationBar Autosave;
        public MenuNavigationBar OnePromo;
        public MenuNavigationBar ShowFPS;
        public MenuNavigationBar Units;
        /// <summary>
        /// Hooks the inherited OnChange handler to every bar that is assigned, skipping unassigned
        /// optional ones. Show uses SetValueNoEvent, so loading stored values doesn't go through
        /// these handlers.
        /// </summary>
        public override void Start()
        {
            base.Start();
            Lang.Changed += OnChange;
            HeadBlob.Changed += OnChange;
            if (Autosave != null)
                Autosave.Changed += OnChange;
            if (OnePromo != null)
                OnePromo.Changed += OnChange;
            if (ShowFPS != null)
                ShowFPS.Changed += OnChange;
            if (Units != null)
                Units.Changed += OnChange;
        }

        /// <summary>
        /// HeadBlob and Autosave reset to index 1 and the other bars to 0. The checkpoint manager
        /// is set directly to AutosaveEvery 6 with autosave on, the same result Apply gives for
        /// Autosave index 1. Nothing is written to the settings store here.
        /// </summary>
        public override void BackToDefaults()
        {
            Lang.SetValue(0);
            HeadBlob.SetValue(1);
            Autosave.SetValue(1);
            OnePromo.SetValue(0);
            ShowFPS.SetValue(0);
            Units.SetValue(0);
            (SaveSystem.CheckPointManagerBase.Instance as CheckpointManager).AutosaveEvery = 6;
            (SaveSystem.CheckPointManagerBase.Instance as CheckpointManager).UseAutosave = true;
            (SaveSystem.CheckPointManagerBase.Instance as CheckpointManager).ResfreshNextAutosave();
        }

        /// <summary>
        /// Commits the page in a fixed order: language first, then each bar's value into the
        /// settings store under its key, then the autosave state. After that it clears Changed,
        /// calls Save on the store, and finally refreshes the head blob and the FPS display.
        /// </summary>
        public override void Apply()
        {
            LocaleManager.Instance.LanguageChanged(Lang.GetValueInt());
            SaveSystem.SaveManager.GetSettingsData().SetInt("HEAD_BLOB", HeadBlob.GetValueInt());
            // Unity's object-to-bool test is false when the bar is unassigned or destroyed, so
            // unassigned optional bars write nothing.
            if (OnePromo)
            {
                SaveSystem.SaveManager.GetSettingsData().SetInt("OPTIONS_ONE_PROMO", OnePromo.GetValueInt());
            }
            if (ShowFPS)
            {
                SaveSystem.SaveManager.GetSettingsData().SetInt("SHOW_FPS", ShowFPS.GetValueInt());
            }
            if (Units)
            {
                SaveSystem.SaveManager.GetSettingsData().SetInt("SETTINGS_UNITS", Units.GetValueInt());
            }
            // The Autosave bar index sets both the switch and the interval. Index 0 sets
            // UseAutosave false and falls to the default branch, which gives 6. Indexes 1 to 4
            // give index × 6, so index 3 gives UseAutosave true and AutosaveEvery 18.
            // ResfreshNextAutosave then runs with the new values.
            if (Autosave != null)
            {
                SaveSystem.SaveManager.GetSettingsData().SetInt("AUTOSAVE", Autosave.GetValueInt());

                (SaveSystem.CheckPointManagerBase.Instance as CheckpointManager).UseAutosave = (Autosave.GetValueInt() != 0);
                switch (Autosave.GetValueInt())
                {
                    case 1:
                        (SaveSystem.CheckPointManagerBase.Instance as CheckpointManager).AutosaveEvery = 6;
                        break;
                    case 2:
                        (SaveSystem.CheckPointManagerBase.Instance as CheckpointManager).AutosaveEvery = 12;
                        break;
                    case 3:
                        (SaveSystem.CheckPointManagerBase.Instance as CheckpointManager).AutosaveEvery = 18;
                        break;
                    case 4:
                        (SaveSystem.CheckPointManagerBase.Instance as CheckpointManager).AutosaveEvery = 24;
                        break;
                    default:
                        (SaveSystem.CheckPointManagerBase.Instance as CheckpointManager).AutosaveEvery = 6;
                        break;
                }

                (SaveSystem.CheckPointManagerBase.Instance as CheckpointManager).ResfreshNextAutosave();
            }

            // Cleared before saving so that MenuManager.BackToGame, which checks
            // LastOpenMenu.Changed, doesn't prompt about edits that were already applied.
            Changed = false;
            SaveSystem.SaveManager.GetSettingsData().Save();

            // The head blob refresh reads the settings just saved. An exception thrown from it is
            // logged and does not stop the FPS display update that follows.
            try
            {
                // Runs only when a player walker singleton exists.
                if (RigidbodyFPSWalker.IsInstanced())
                    RigidbodyFPSWalker.Instance.RefreshHeadBlob(SaveSystem.SaveManager.GetSettingsData());
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError(e.ToString());
            }

            QualitySettingsLoader.Instance.ShowFPSChange(ShowFPS.GetValueInt());
        }

        /// <summary>
        /// Refreshes every bar from stored settings each time the page opens. Missing keys fall
        /// back to the BackToDefaults values (HeadBlob and Autosave 1, the others 0). Lang is the
        /// exception: it keeps its current value when LANGUAGE_ID is absent.
        /// </summary>
        public override void Show(bool selectFirst)
        {
            base.Show(selectFirst);
            if (SaveSystem.SaveManager.GetSettingsData().HasKey("LANGUAGE_ID"))
            {
                Lang.SetValueNoEvent(SaveSystem.SaveManager.GetSettingsData().GetInt("LANGUAGE_ID"));
            }
            if (SaveSystem.SaveManager.GetSettingsData().HasKey("HEAD_BLOB"))
            {
                HeadBlob.SetValueNoEvent(SaveSystem.SaveManager.GetSettingsData().GetInt("HEAD_BLOB"));
            }
            else
            {
                HeadBlob.SetValueNoEvent(1);
            }
            if (SaveSystem.SaveManager.GetSettingsData().HasKey("AUTOSAVE") && Autosave != null)
            {
                Autosave.SetValueNoEvent(SaveSystem.SaveManager.GetSettingsData().GetInt("AUTOSAVE"));
            }
            else if (Autosave != null)
            {
                Autosave.SetValueNoEvent(1);
            }

            if (SaveSystem.SaveManager.GetSettingsData().HasKey("OPTIONS_ONE_PROMO") && OnePromo != null)
            {
                OnePromo.SetValueNoEvent(SaveSystem.SaveManager.GetSettingsData().GetInt("OPTIONS_ONE_PROMO"));
            }
            else if (OnePromo != null)
            {
                OnePromo.SetValueNoEvent(0);
            }
            
            if (SaveSystem.SaveManager.GetSettingsData().HasKey("SHOW_FPS") && ShowFPS != null)
            {
                ShowFPS.SetValueNoEvent(SaveSystem.SaveManager.GetSettingsData().GetInt("SHOW_FPS"));
            }
            else if (ShowFPS != null)
            {
                ShowFPS.SetValueNoEvent(0);
            }
            
            if (SaveSystem.SaveManager.GetSettingsData().HasKey("SETTINGS_UNITS") && Units != null)
            {
                Units.SetValueNoEvent(SaveSystem.SaveManager.GetSettingsData().GetInt("SETTINGS_UNITS"));
            }
            else if (Units != null)
            {
                Units.SetValueNoEvent(0);
            }
        }
    }
}
