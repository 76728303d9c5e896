/*
 * Drives the Environment Gator on-screen GUI. Start resolves the EGEngine (set by Init, from the
 * Inspector, or found in the scene), an optional ElementsGator, and the panel scripts looked up by
 * GameObject name in Panels, then sets the fixed texts and colours. Each Update refreshes the
 * texts, time bar and play/pause sprite from the engine's loaded preset and its time and weather
 * modules, in the time-data mode chosen by SwitchTimeMode. Button handlers write back into the
 * preset (cycle start time, day-night flag) and open or close panels by reference or by name.
 */
using DalvoDor.EGSystem.Enumerations;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace DalvoDor.EGSystem
{
    public class EGGui : MonoBehaviour
    {
        #region FIELDS
        // Controller
        public EGEngine EGEngine;

        // Refence to Elements Gator controller
        public ElementsGator RefElementsGator;

        // Editor GUI script
        public EGGuiPanelEditor PanelEditorScript;

        // ColorPicker GUI script
        public EGGuiColorPicker PanelColorPickerScript;

        // Header Text
        public Text Header;

        // Footer Text
        public Text Footer;

        // Advanced View results. In Game Cycle Time
        public Text Clock;
        private int hr;
        private int min;

        //=================================== SETTINGS
        public Text CurrentCycleTime;
        public Text UniversalCycleTime;
        public Text PresetName;
        public Text PresetDescription;

        public Text Info1;
        public Text Info2;

        public Text DayPhase;

        // UI elements for Time 
        // Calendar 
        public Text Today;
        public Text Season;
        public Text CycleLenghtInMins;

        // Weather & Climate section
        public Text Precipitation;
        public Text WeatherNow;
        public Text WeatherForecast;
        public Text Temperature;

        // Time Bar slider
        public Slider TimeBar;
        public Slider TimeBarReadOnly;

        // DayNigth Controls
        public Button PlayPause;
        public Sprite SprPlay;
        public Sprite SprPause;

        // UI main text Colors
        public Color TextMainColor;

        // UI main panels CAN'T TINT 
        public Color PanelsMainColor;

        // Real time Data
        public bool RealTimeData;

        /// <summary>
        /// Off shows no time data, Simple shows only the hour, and Advanced shows hour:minute plus
        /// universal and cycle times.
        /// </summary>
        private enum TimeDataModes { Off, Simple, Advanced }
        /// <summary>
        /// Start sets Simple again, so this initial value is replaced before the first Update.
        /// </summary>
        private TimeDataModes tdm = TimeDataModes.Simple; // Default

        // INGAME FILTERS
        public enum CategoryFilters { AnimationCurve, Gradient, Space, Sky, Camera, CameraFx, None }
        /// <summary>
        /// Set by SetBrowserFilter from button strings.
        /// </summary>
        public CategoryFilters BrowserFilter = CategoryFilters.None; // None

        /// <summary>
        /// Looked up by GameObject name ("Main Panel", "Editor Panel", "ColorPicker Panel", "Camera
        /// Panel"). List.Find returns null for a missing name, and the GetComponent call that
        /// follows then throws.
        /// </summary>
        public List<GameObject> Panels;
        #endregion

        // Temp, for debugging
        public bool egpiDebug;
        #region METHODS
        // EGGui
        public void Init(EGEngine pEGEngine)
        {
            // Calling this before Start stops Start from searching the scene for an engine.
            this.EGEngine = pEGEngine;
        }

        #endregion

        #region UNITY CALLS
        private void Start()
        {
            // check for registered reference
            if (EGEngine == null)
            {
                EGEngine = FindObjectOfType<EGEngine>();
            }

            // check if current preset has an assigned Elements Gator asset
            // if it does then we set a reference to it
            if (EGEngine)
            {
                // RefElementsGator stays null when the preset does not use Elements Gator;
                // OverviewUpdate checks for that before reading precipitation.
                if (EGEngine.LoadedPreset.UseElementsGator)
                {
                    RefElementsGator = FindObjectOfType<ElementsGator>();
                }
            }

            // Must run before the first Update, which reads PanelEditorScript to pick the time-bar
            // colour when the cycle is paused.
            GetPanelsScriptsReference();
            CheckDevMode();

            // UI texts 
            Header.text = "Environment Gator " + EGEngine.EngineVersion;
            Clock.text = "HH : MM";
            Clock.color = TextMainColor;
            Footer.text = "www.vendor.example @2016";

            PresetDescription.color = TextMainColor;

            Info1.color = TextMainColor;
            Info2.color = TextMainColor;

            CurrentCycleTime.color = TextMainColor;
            UniversalCycleTime.color = Color.white;

            Season.color = TextMainColor;
            CycleLenghtInMins.color = TextMainColor;

            DayPhase.color = TextMainColor;

            Today.color = TextMainColor;

            Precipitation.color = TextMainColor;
            WeatherNow.color = TextMainColor;
            WeatherForecast.color = TextMainColor;
            Temperature.color = TextMainColor;

            // Only the starting value; every Update replaces it with the in-game hour.
            TimeBarReadOnly.value = EGEngine.LoadedPreset.CycleStartTime;

            egpiDebug = true;

            // Same state as SwitchTimeMode(1).
            RealTimeData = true;
            tdm = TimeDataModes.Simple; // temporal value
        }

        private void Update()
        {
            // bulletproof, just do not update the UI if the Manager is not assigned
            if (EGEngine != null)
            {
                // Every text and bar update depends on the engine, so nothing else is refreshed
                // without one.
                OverviewUpdate();
            }
            // if EGEngine is null
            else
            {
                CurrentCycleTime.text = "EGGUI> Opss!! EGEngine not found!";
            }
        }

        private void OverviewUpdate()
        {
            // Cycle Time
            if (RealTimeData)
            {
                DayPhase.text = EGEngine.LoadedPreset.currentDayPhase.ToString();

                // if the player doesn't want real Time infom we just don't show it
                if (tdm != TimeDataModes.Off)
                {
                    // for advanced mode
                    if (tdm != TimeDataModes.Simple)
                    {
                        UniversalCycleTime.text = EGEngine.TimeModule.GetUniversalKeyTime.ToString();
                        FormatCycleTime();
                    }
                    FormatTime();
                }

                // Info
                PresetName.text = "Preset: " + EGEngine.LoadedPreset.Name.ToUpper();
                PresetDescription.text = EGEngine.LoadedPreset.Description;

                Info1.text = "Scene: " + SceneManager.GetActiveScene().name;
                Info2.text = "SkyBoxMode: " + EGEngine.LoadedPreset.SkyBoxMode.ToString();

                // Time
                Season.text = EGEngine.LoadedPreset.CurrentSeason.ToString();
                Today.text = EGEngine.LoadedPreset.Today.ToString();
                CycleLenghtInMins.text = EGEngine.LoadedPreset.DayCycleInMinutes + " mins Cycle";

                // Climate
                if (RefElementsGator && RefElementsGator.CurrentPrecipitation != ElementsGator.Precipitations.None)
                {
                    Precipitation.text = RefElementsGator.CurrentPrecipitation.ToString();
                }
                else
                {
                    Precipitation.text = "- none -";
                }

                WeatherNow.text = EGEngine.LoadedPreset.WeatherNow.Name;
                WeatherForecast.text = "Forecast: " + EGEngine.LoadedPreset.WeatherForecast.Name;
                Temperature.text = EGEngine.WeatherModule.TemperatureNow + "°";
            }
            // if the player doesn't want real Time info we just don't show it
            else
            {
                OverviewReset();
            }

            // The read-only bar follows the hour even when RealTimeData is off.
            TimeBarReadOnly.value = EGEngine.TimeModule.InGameClockHour;

            // set the day night play pause button graphic and TimeBar color accordingly
            if (EGEngine.LoadedPreset.DayNightCycle)
            {
                PlayPause.image.sprite = SprPause;
                TimeBarReadOnly.fillRect.GetComponent<Image>().color = Color.green;
            }
            else
            {
                PlayPause.image.sprite = SprPlay;
                if (PanelEditorScript.LayoutMode == EGGuiPanelEditor.LayoutModes.ReadOnly)
                {
                    TimeBarReadOnly.fillRect.GetComponent<Image>().color = Color.grey;
                }
                else if (PanelEditorScript.LayoutMode == EGGuiPanelEditor.LayoutModes.EditMode)
                {
                    TimeBarReadOnly.fillRect.GetComponent<Image>().color = Color.red;
                }
            }
        }

        /// <summary>
        /// Clears the clock and cycle texts to "No Data" but keeps the day phase, preset and
        /// calendar texts current; here the preset name has no "Preset: " prefix.
        /// </summary>
        private void OverviewReset()
        {
            // Cycle Time
            CurrentCycleTime.text = "No Data";
            Clock.text = "No Data";
            DayPhase.text = EGEngine.LoadedPreset.currentDayPhase.ToString();
            UniversalCycleTime.text = "No Data";

            // Info
            PresetName.text = EGEngine.LoadedPreset.Name.ToUpper();
            PresetDescription.text = EGEngine.LoadedPreset.Description;
            Info1.text = "Scene: " + SceneManager.GetActiveScene().name;

            // Time
            Season.text = EGEngine.LoadedPreset.CurrentSeason.ToString();
            Today.text = EGEngine.LoadedPreset.Today.ToString();
            CycleLenghtInMins.text = EGEngine.LoadedPreset.DayCycleInMinutes + " mins Cycle";
        }

        private void FormatCycleTime()
        {
            // Example: a current cycle time of 123.6 and a 600-second cycle show "124 / 600 secs".
            CurrentCycleTime.text = (Mathf.Round(EGEngine.TimeModule.CurrentCycleTime) + " / " + EGEngine.TimeModule.DayCycleInSeconds + " secs");
        }

        private void FormatTime()
        {
            // advanced
            if (tdm == TimeDataModes.Advanced)
            {
                // The casts truncate, and minutes are not zero-padded: hour 14.75 and minutes 5.9
                // show "14:5".
                hr = (int)EGEngine.TimeModule.InGameClockHour;
                min = (int)EGEngine.TimeModule.InGameClockMinutes;
                Clock.text = hr.ToString() + ":" + min.ToString();
            }
            // simple mode
            else if (tdm == TimeDataModes.Simple)
            {
                // Simple mode truncates the hour and shows it alone, so 14.75 shows "14".
                hr = (int)EGEngine.TimeModule.InGameClockHour;
                min = 0;
                Clock.text = hr.ToString();
            }
        }

        private void GetPanelsScriptsReference()
        {
            if (Panels.Count != 0)
            {
                PanelEditorScript               = Panels.Find(element => element.name == "Editor Panel").GetComponent<EGGuiPanelEditor>();
                PanelColorPickerScript          = Panels.Find(element => element.name == "ColorPicker Panel").GetComponent<EGGuiColorPicker>();
            }
        }
        #endregion

        #region GUI CALLS
        private void CheckDevMode()
        {
            // Dev mode turns the Main Panel buttons on and shows them, and otherwise turns them
            // off.
            if (EGEngine.Settings.DevMode)
            {
                if (Panels != null)
                {
                    Panels.Find(element => element.name == "Main Panel").GetComponent<EGGuiMainPanel>().SetButtons(true);
                }
            }
            else
            {
                if (Panels != null)
                {
                    Panels.Find(element => element.name == "Main Panel").GetComponent<EGGuiMainPanel>().SetButtons(false);
                }
            }
        }

        /// <summary>
        /// "Curves", "Colors", "Sky", "Space", "Camera" and "CameraFx" map to their filters, and
        /// the empty string maps to None. Any other string leaves the filter unchanged.
        /// </summary>
        public void SetBrowserFilter(string filter)
        {
            if (filter == "Curves")
            {
                BrowserFilter = CategoryFilters.AnimationCurve;
            }
            if (filter == "Colors")
            {
                BrowserFilter = CategoryFilters.Gradient;
            }
            if (filter == "Sky")
            {
                BrowserFilter = CategoryFilters.Sky;
            }
            if (filter == "Space")
            {
                BrowserFilter = CategoryFilters.Space;
            }
            if (filter == "Camera")
            {
                BrowserFilter = CategoryFilters.Camera;
            }
            if (filter == "CameraFx")
            {
                BrowserFilter = CategoryFilters.CameraFx;
            }
            else if (filter == string.Empty)
            {
                BrowserFilter = CategoryFilters.None;
            }
        }
        #endregion

        #region BUTTONS
        /// <summary>
        /// The slider value becomes the new cycle start time. The day-night flag is read from
        /// LoadedPreset, held false on TimeModule.MLoadedPreset while InitLogics restarts the
        /// engine, and then written back to MLoadedPreset.
        /// </summary>
        public void UpdateEGEngine()
        {
            // update value
            EGEngine.LoadedPreset.CycleStartTime = TimeBar.value;

            // We need to preserve the state of the attribute
            var dncState = EGEngine.LoadedPreset.DayNightCycle;

            // To make a correct reset we turn off the flag and call InitLogics
            EGEngine.TimeModule.MLoadedPreset.DayNightCycle = false;

            // We request a reset/restart so the new time value is correct
            EGEngine.InitLogics();

            // validate and return the flag to it original state
            EGEngine.TimeModule.MLoadedPreset.DayNightCycle = dncState;
        }

        /// <summary>
        /// Toggles the cycle flag; the next Update swaps the play/pause sprite and bar colour to
        /// match.
        /// </summary>
        public void PlayPauseDNC()
        {
            EGEngine.LoadedPreset.DayNightCycle = !EGEngine.LoadedPreset.DayNightCycle;
        }

        public void PlayPauseDNC(bool setState)
        {
            EGEngine.LoadedPreset.DayNightCycle = setState;
        }

        public void TimeBarSetInteractable(bool setState)
        {
            TimeBar.interactable = setState;
        }

        /// <summary>
        /// Deactivates every panel except the one passed in and any named "Main Panel". With null,
        /// all panels except Main Panel are closed.
        /// </summary>
        public void ClosePanels(GameObject panelToKeepOpen)
        {
            if (Panels.Count != 0)
            {
                foreach (GameObject item in Panels)
                {
                    if (item.Equals(panelToKeepOpen))
                    {
                        // continue, we keep this panel open
                        continue;
                    }
                    else
                    {
                        // we don't want to close the main panel since
                        // it's the one that open this panel
                        if (item.name == "Main Panel")
                        {
                            continue;
                        }

                        // is other panel, close it.
                        item.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Only activates the matching panel and leaves every other panel as it is.
        /// </summary>
        public void OpenPanelDirect(GameObject panelToOpen)
        {
            if (Panels.Count != 0)
            {
                foreach (GameObject item in Panels)
                {
                    // this is the panel we want to open
                    if (item.Equals(panelToOpen))
                    {
                        // open it.
                        item.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Open or close panelColorPicker.
        /// </summary>
        /// <param name="open"></param>
        public void OpenClosePanelColorPicker(bool open)
        {
            if (Panels.Count != 0)
            {
                // Panel ColorPicker
                Panels.Find(element => element.name == "ColorPicker Panel").gameObject.SetActive(open);
            }
        }

        /// <summary>
        /// Relies on PanelColorPickerScript, which Start fills in only when Panels is not empty.
        /// </summary>
        public Color ColorPickerOutput()
        {
            return PanelColorPickerScript.OutputColor;
        }

        /// <summary>
        /// Open or close the camera panel.
        /// </summary>
        /// <param name="open"></param>
        public void OpenCameraPanel(bool open)
        {
            if (Panels.Count != 0)
            {
                // Panel Camera
                Panels.Find(element => element.name == "Camera Panel").gameObject.SetActive(open);
            }
        }

        /// <summary>
        /// 0 is Off, 1 is Simple and 2 is Advanced; any other value leaves both the mode and
        /// RealTimeData unchanged.
        /// </summary>
        public void SwitchTimeMode(int mode)
        {
            switch (mode)
            {
                case 0:
                    tdm = TimeDataModes.Off;
                    RealTimeData = false;
                    break;
                case 1:
                    tdm = TimeDataModes.Simple;
                    RealTimeData = true;
                    break;
                case 2:
                    tdm = TimeDataModes.Advanced;
                    RealTimeData = true;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region PLACE HOLDERS
        public void InitEGPInterface()
        {
            // Placeholder
        }

        public void Undo()
        {
            // Placeholder
        }

        /// <summary>
        /// Switches the editor panel's layout mode only when the editor panel script was found in
        /// Start.
        /// </summary>
        public void SaveChanges()
        {
            // Set de EDITOR Panel In Save mode              
            if (PanelEditorScript)
            {
                PanelEditorScript.SwitchLayoutMode();
            }
        }
        #endregion
    }
}
