/*
 * Reads the same flag as NDALong the other way round: it is active only once NDA_WAS_SHOWED is
 * stored.
 */
using UnityEngine;

namespace GoldDigger
{
    public class NDAShort : MenuObject
    {
        public override void Awake()
        {
            base.Awake();
            SaveSystem.SaveData data = SaveSystem.SaveManager.GetSettingsData();
            if (data.HasKey("NDA_WAS_SHOWED"))
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
