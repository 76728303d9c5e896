/*
 * A notice screen shown until accepted. On Awake it hides itself if the NDA_WAS_SHOWED flag is
 * stored; Accept stores that flag and saves.
 */
using UnityEngine;

namespace GoldDigger
{
    public class NDALong : MenuObject
    {
        public override void Awake()
        {
            base.Awake();
            SaveSystem.SaveData data = SaveSystem.SaveManager.GetSettingsData();
            if (data.HasKey("NDA_WAS_SHOWED"))
            {
                // Takes effect from the next load; Accept itself does not hide the screen.
                gameObject.SetActive(false);
            }
        }

        public void Accept()
        {
            SaveSystem.SaveData settingsData = SaveSystem.SaveManager.GetSettingsData();
            settingsData.SetInt("NDA_WAS_SHOWED", 1);
            settingsData.Save();
        }
    }
}
