/*
 * A volume screen with four sliders. Show loads each slider from the settings data, using 1 when
 * the key is missing, and slider moves mark the menu Changed. Apply writes all four values, saves,
 * and has QualitySettingsLoader reload sound. BackToDefaults sets every slider to 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
    public class MenuSound : MenuObject
    {
        public MenuSlider RadioVolume;
        public MenuSlider MasterVolume;
        public MenuSlider SFXVolume;
        public MenuSlider DialogueVolume;

        public override void Show(bool selectFirst)
        {
            // The sliders are loaded after base.Show, whichever branch it took.
            base.Show(selectFirst);
            SetValueToSlider(RadioVolume, "OPTIONS_VOLUME_MUSIC");
            SetValueToSlider(MasterVolume, "OPTIONS_VOLUME_MASTER");
            SetValueToSlider(SFXVolume, "OPTIONS_VOLUME_SFX");
            SetValueToSlider(DialogueVolume, "OPTIONS_VOLUME_VO");
            // Any slider move after this marks the menu Changed, so leaving the screen asks for
            // confirmation.
            RadioVolume.MySlider.onValueChanged.AddListener(delegate (float p)
            {
                OnChange();
            });
            MasterVolume.MySlider.onValueChanged.AddListener(delegate (float p)
            {
                OnChange();
            });
            SFXVolume.MySlider.onValueChanged.AddListener(delegate (float p)
            {
                OnChange();
            });
            DialogueVolume.MySlider.onValueChanged.AddListener(delegate (float p)
            {
                OnChange();
            });
        }

        public override void Apply()
        {
            SaveSystem.SaveManager.GetSettingsData().SetFloat("OPTIONS_VOLUME_MASTER", MasterVolume.GetValue());
            SaveSystem.SaveManager.GetSettingsData().SetFloat("OPTIONS_VOLUME_MUSIC", RadioVolume.GetValue());
            SaveSystem.SaveManager.GetSettingsData().SetFloat("OPTIONS_VOLUME_VO", DialogueVolume.GetValue());
            SaveSystem.SaveManager.GetSettingsData().SetFloat("OPTIONS_VOLUME_SFX", SFXVolume.GetValue());
            SaveSystem.SaveManager.GetSettingsData().Save();

            // Reloading from the saved values makes the new volumes take effect.
            Singleton<QualitySettingsLoader>.Instance.LoadSoundSettings();
            Changed = false;
        }

        /// <summary>
        /// Only the sliders are reset here; the stored values change when Apply follows, as
        /// MenuPopUpBackToDefault does.
        /// </summary>
        public override void BackToDefaults()
        {
            SetValueToSlider(RadioVolume, "OPTIONS_VOLUME_MUSIC", true);
            SetValueToSlider(MasterVolume, "OPTIONS_VOLUME_MASTER", true);
            SetValueToSlider(SFXVolume, "OPTIONS_VOLUME_SFX", true);
            SetValueToSlider(DialogueVolume, "OPTIONS_VOLUME_VO", true);

            Singleton<QualitySettingsLoader>.Instance.LoadSoundSettings();
            Changed = false;
        }

        public void SetValueToSlider(MenuSlider slider, string keyValue, bool setDefault = false)
        {
            SaveSystem.SaveData data = SaveSystem.SaveManager.GetSettingsData();
            // setDefault ignores stored values, and a missing key also gives 1. Example: a stored
            // 0.4 yields 0.4 unless setDefault is true, in which case it yields 1.
            if (data.HasKey(keyValue) && setDefault == false)
            {
                slider.SetValue(data.GetFloat(keyValue));
            }
            else
            {
                slider.SetValue(1f);
            }
        }
    }
}
