/*
 * Advanced graphics options page. Each bar is filled from saved settings when the page is shown.
 * Apply writes the bars to the settings file and has the quality loader apply them. Every bar
 * reports edits through OnChange. Values loaded from data use SetValueNoEvent, so loading does not
 * mark the page as changed. When the popup hides, the labels reload after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


namespace GoldDigger
{
    public class MainMenuGraphicsAdvanced : MenuObject
    {
        public MenuNavigationBar TextureQuality;
        public MenuNavigationBar LODBias;
        public MenuNavigationBar ShadowQuality;
        public MenuNavigationBar ShadowDistance;
        public MenuNavigationBar AntiAliasing;
        public MenuNavigationBar AnisotropicFiltering;
        public MenuNavigationBar Other;
        public MenuNavigationBar Foliage;
        public MenuNavigationBar Water;
        public MenuNavigationBar WindQuality;

        public MenuPopUpGraphics PopUp;

        public override void Start()
        {
            base.Start();

            Resolution[] resos = Screen.resolutions;

            // Starts the open flag from whether the page is active when Start runs.
            IsOpen = gameObject.activeInHierarchy;

            TextureQuality.Changed += OnChange;
            LODBias.Changed += OnChange;
            ShadowQuality.Changed += OnChange;
            ShadowDistance.Changed += OnChange;
            AntiAliasing.Changed += OnChange;
            AnisotropicFiltering.Changed += OnChange;
            Water.Changed += OnChange;
            Foliage.Changed += OnChange;
            Other.Changed += OnChange;
            WindQuality.Changed += OnChange;


        }

        /// <summary>
        /// The popup subscription follows the page's active state, so Refresh only runs while the
        /// page is enabled.
        /// </summary>
        void OnEnable()
        {
            PopUp.OnHidePopUp += Refresh;
        }

        void OnDisable()
        {
            PopUp.OnHidePopUp -= Refresh;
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

        /// <summary>
        /// An OPTIONS_QualityLevel other than -1 is a preset, and every bar takes that preset
        /// index. A missing key or -1 marks custom settings, which are read per key.
        /// </summary>
        public void LoadFromData()
        {
            SaveSystem.SaveData data = SaveSystem.SaveManager.GetSettingsData();

            if (data.HasKey("OPTIONS_QualityLevel") && data.GetInt("OPTIONS_QualityLevel") != -1)
            {
                TextureQuality.SetValueNoEvent(data.GetInt("OPTIONS_QualityLevel"));
                // Anisotropic filtering sits one step below the preset, floored at 0. Preset 2
                // gives 1, and preset 0 gives 0.
                AnisotropicFiltering.SetValueNoEvent(Mathf.Max(0, data.GetInt("OPTIONS_QualityLevel") - 1));
                AntiAliasing.SetValueNoEvent(data.GetInt("OPTIONS_QualityLevel"));
                ShadowQuality.SetValueNoEvent(data.GetInt("OPTIONS_QualityLevel"));
                ShadowDistance.SetValueNoEvent(data.GetInt("OPTIONS_QualityLevel"));
                LODBias.SetValueNoEvent(data.GetInt("OPTIONS_QualityLevel"));
                Other.SetValueNoEvent(data.GetInt("OPTIONS_QualityLevel"));
                Water.SetValueNoEvent(data.GetInt("OPTIONS_QualityLevel"));
                Foliage.SetValueNoEvent(data.GetInt("OPTIONS_QualityLevel"));
                WindQuality.SetValueNoEvent(data.GetInt("OPTIONS_QualityLevel"));
            }
            else
            {
                // In the custom branch, a bar whose key is missing keeps its current value.
                if (data.HasKey("OPTIONS_TextureQuality"))
                {
                    TextureQuality.SetValueNoEvent(data.GetInt("OPTIONS_TextureQuality"));
                }

                if (data.HasKey("OPTIONS_AnisotropicFilterning"))
                {
                    AnisotropicFiltering.SetValueNoEvent(data.GetInt("OPTIONS_AnisotropicFilterning"));
                }

                if (data.HasKey("OPTIONS_AntiAliasing"))
                {
                    AntiAliasing.SetValueNoEvent(data.GetInt("OPTIONS_AntiAliasing"));
                }

                if (data.HasKey("OPTIONS_Shadows"))
                {
                    ShadowQuality.SetValueNoEvent(data.GetInt("OPTIONS_Shadows"));
                }

                if (data.HasKey("OPTIONS_DrawShadowsDistance"))
                {
                    ShadowDistance.SetValueNoEvent(data.GetInt("OPTIONS_DrawShadowsDistance"));
                }

                if (data.HasKey("OPTIONS_ModelQuality"))
                {
                    LODBias.SetValueNoEvent(data.GetInt("OPTIONS_ModelQuality"));
                }

                if (data.HasKey("OPTIONS_Other"))
                {
                    Other.SetValueNoEvent(data.GetInt("OPTIONS_Other"));
                }

                if (data.HasKey("OPTIONS_Water"))
                {
                    Water.SetValueNoEvent(data.GetInt("OPTIONS_Water"));
                }

                if (data.HasKey("OPTIONS_Foliage"))
                {
                    Foliage.SetValueNoEvent(data.GetInt("OPTIONS_Foliage"));
                }

                if (data.HasKey("OPTIONS_WIND_QUALITY"))
                {
                    WindQuality.SetValueNoEvent(data.GetInt("OPTIONS_WIND_QUALITY"));
                }
                else
                {
                    // Wind quality falls back to 3 when it was never saved.
                    WindQuality.SetValueNoEvent(3);
                }
            }
        }

        /// <summary>
        /// Resets bars without raising change events. ShadowDistance and WindQuality keep their
        /// current values.
        /// </summary>
        public override void BackToDefaults()
        {
            TextureQuality.SetValueNoEvent(3);
            AnisotropicFiltering.SetValueNoEvent(2);
            AntiAliasing.SetValueNoEvent(3);
            ShadowQuality.SetValueNoEvent(3);
            LODBias.SetValueNoEvent(3);
            Other.SetValueNoEvent(3);
            Water.SetValueNoEvent(3);
            Foliage.SetValueNoEvent(3);
        }

        public override void Apply()
        {

            // Builds a fresh record for the settings file, holding only the keys set below.
            SaveSystem.SaveData data = new SaveSystem.SaveData("SettingsData.sav");
            
            // -1 marks these as custom settings, so LoadFromData takes the per-key branch next
            // time.
            data.SetInt("OPTIONS_QualityLevel", -1);
            data.SetInt("OPTIONS_TextureQuality", Mathf.RoundToInt(TextureQuality.GetValue()));
            data.SetInt("OPTIONS_AnisotropicFilterning", Mathf.RoundToInt(AnisotropicFiltering.GetValue()));
            data.SetInt("OPTIONS_AntiAliasing", Mathf.RoundToInt(AntiAliasing.GetValue()));
            data.SetInt("OPTIONS_Shadows", Mathf.RoundToInt(ShadowQuality.GetValue()));
            data.SetInt("OPTIONS_DrawShadowsDistance", Mathf.RoundToInt(ShadowDistance.GetValue()));
            // Shadow resolution mirrors the shadow quality bar.
            data.SetInt("OPTIONS_ShadowsResolution", Mathf.RoundToInt(ShadowQuality.GetValue()));
            // Cascades sit one step below shadow quality, floored at 0. Quality 3 gives 2
            // cascades, and quality 0 gives 0.
            data.SetInt("OPTIONS_ShadowCascades", Mathf.Max(0, Mathf.RoundToInt(ShadowQuality.GetValue() - 1)));
            data.SetInt("OPTIONS_ModelQuality", Mathf.RoundToInt(LODBias.GetValue()));
            data.SetInt("OPTIONS_Other", Mathf.RoundToInt(Other.GetValue()));
            data.SetInt("OPTIONS_Water", Mathf.RoundToInt(Water.GetValue()));
            data.SetInt("OPTIONS_Foliage", Mathf.RoundToInt(Foliage.GetValue()));
            data.SetInt("OPTIONS_WIND_QUALITY", Mathf.RoundToInt(WindQuality.GetValue()));

            // Cleared before the loader saves and applies the settings.
            Changed = false;

            QualitySettingsLoader.Instance.CopyGraphicsSettingsAndSave(data);
            QualitySettingsLoader.Instance.LoadSettings();
        }

        /// <summary>
        /// The exit flag is ignored. Labels always reload after the delay.
        /// </summary>
        public void Refresh(bool exit)
        {
            StartCoroutine(RefreshLabels());
        }

        public IEnumerator RefreshLabels()
        {
            // Waits 0.5 seconds of scaled time before rereading the saved settings.
            yield return new WaitForSeconds(0.5f);
            LoadFromData();
        }

    }
}
