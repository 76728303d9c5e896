/*
 * Simple graphics options page: preset quality, SSAO, resolution, full screen and field of view.
 * Awake fills the resolution list from the display's modes. LoadFromData syncs the bars with the
 * saved settings and the current screen. Apply saves the settings. If the resolution is unchanged
 * it applies them directly; otherwise it passes them to ChangeQuality and shows the popup. When
 * the popup hides, the labels reload after a delay.
 */
using System.Collections;
using UnityEngine;


namespace GoldDigger
{
    public class MainMenuGraphicsSimple : MenuObject
    {
        public MenuNavigationBar Quality;
        public MenuNavigationBar SSAO;
        public MenuNavigationBar Resolution;
        public MenuNavigationBar FullScreen;
        public MenuNavigationBar FOV;

        public MenuPopUpGraphics PopUp;

        public override void Awake()
        {
            base.Awake();

            Resolution[] resos = Screen.resolutions;

            // Lists each width×height once. Modes that differ only in refresh rate collapse into
            // one entry.
            Resolution.Options.Clear();
            foreach (var reso in resos)
            {
                string resolutionText = reso.width + "x" + reso.height;
                if (Resolution.Options.IndexOf(resolutionText) == -1)
                {
                    Resolution.Options.Add(resolutionText);
                }
            }
        }

        public override void Start()
        {
            base.Start();

            IsOpen = gameObject.activeInHierarchy;

            Quality.Changed += OnChange;
            SSAO.Changed += OnChange;
            Resolution.Changed += OnChange;
            FullScreen.Changed += OnChange;
            PopUp.OnHidePopUp += Refresh;

        }

        public void SetQualityToCustom(MenuNavigationBar bar)
        {
            // The last quality option stands for custom settings.
            Quality.SetValueNoEvent(Quality.Options.Count - 1);
        }


        public override void Show(bool selectFirst = false)
        {
            base.Show(selectFirst);
            LoadFromData();
        }

        public override void Hide()
        {
            base.Hide();
        }

        public override void Back(bool escape = false)
        {
            base.Back(escape);
        }

        public void LoadFromData()
        {
            SaveSystem.SaveData data = SaveSystem.SaveManager.GetSettingsData();

            if (data.HasKey("OPTIONS_QualityLevel") && data.GetInt("OPTIONS_QualityLevel") != -1)
            {
                // A stored preset is set with events. A stored -1 selects the last, custom,
                // option. No stored key selects option 0.
                Quality.SetValue(data.GetInt("OPTIONS_QualityLevel"));
            }
            else if(data.HasKey("OPTIONS_QualityLevel"))
            {
                Quality.SetValueNoEvent(Quality.Options.Count - 1);
            }
            else
            {
                Quality.SetValueNoEvent(0);
            }

            if (data.HasKey("OPTIONS_SSAO"))
            {
                SSAO.SetValue(data.GetInt("OPTIONS_SSAO"));
            }
            if (data.HasKey("OPTIONS_FOV"))
            {
                FOV.SetValue(data.GetInt("OPTIONS_FOV"));
            }
            FullScreen.SetValueNoEvent(Screen.fullScreen ? 1 : 0);
            // Matches the current window size against the list. A size the display does not report
            // is appended so it can still be shown.
            int index = Resolution.Options.FindIndex(d => d.ToString() == Screen.width + "x" + Screen.height);
            if (index >= 0)
            {
                Resolution.SetValue(index);
            }
            else
            {
                Resolution.Options.Add(Screen.width + "x" + Screen.height);
                Resolution.SetValue(Resolution.Options.Count - 1);
            }
        }

        public override void BackToDefaults()
        {
            Quality.SetValue(0);
        }

        public override void Apply()
        {
            SaveSystem.SaveData data = new SaveSystem.SaveData("SettingsData.sav");

            // Option index 4 is treated as custom and saved as -1. Every other index is saved as
            // the preset number.
            if (Quality.GetValue() != 4)
            {
                data.SetInt("OPTIONS_QualityLevel", Mathf.RoundToInt(Quality.GetValue()));
            }
            else
            {
                data.SetInt("OPTIONS_QualityLevel", -1);
            }
            data.SetInt("OPTIONS_SSAO", Mathf.RoundToInt(SSAO.GetValue()));
            data.SetInt("OPTIONS_Fullscreen", FullScreen.GetValueInt());
            // Width and height are read back from the displayed label, split on 'x'. The label
            // "1920x1080" gives 1920 and 1080.
            int screenwidth = int.Parse(Resolution.CurrentOptionsText.text.Split('x')[0]);
            int screenHeight = int.Parse(Resolution.CurrentOptionsText.text.Split('x')[1]);
            data.SetInt("OPTIONS_ScreenWidth", screenwidth);
            data.SetInt("OPTIONS_ScreenHeight", screenHeight);

            // With an unchanged resolution the settings are saved and applied straight away.
            // Otherwise they go to ChangeQuality, and the popup is shown with the same data.
            bool noResolutionChange = (screenwidth == Screen.width) && (screenHeight == Screen.height);
            data.SetInt("OPTIONS_FOV", Mathf.RoundToInt(FOV.GetValue()));

            Changed = false;
            if (noResolutionChange)
            {
                QualitySettingsLoader.Instance.CopyGraphicsSettingsAndSave(data);
                QualitySettingsLoader.Instance.LoadSettings();
            }
            else
            {
                QualitySettingsLoader.Instance.ChangeQuality(data);
                PopUp.ShowPopUp(data);
            }
        }

        public void Refresh(bool exit)
        {
            // The exit flag is ignored. Labels reload 0.5 seconds after the popup hides.
            StartCoroutine(RefreshLabels());
        }

        public IEnumerator RefreshLabels()
        {
            yield return new WaitForSeconds(0.5f);
            LoadFromData();
        }
    }
}
