/*
 * Confirmation prompt for unlocking a laptop tab. Show records the LaptopBuyableTab, displays its
 * localized name and cost, and hides ObjectToDisable. BuyMe closes the prompt and hands the
 * purchase to the tab; Cancel only closes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
    public class PromptUnlockLaptopTab : MonoBehaviour
    {
        public enum LaptopTabType
        {
			Bank,
            Transport,
            Workers,
        }

        public LaptopBuyableTab MyTab;
        public Text DownName;
        public Text Cost;
        public GameObject ObjectToDisable;

        public void Show(PromptUnlockLaptopTab.LaptopTabType type, LaptopBuyableTab tab) {
            gameObject.SetActive(true);
            MyTab = tab;
            DownName.text = new LocalizationKey(tab.Localization).GetLocalized();
            
            if (SaveSystem.SaveManager.GetSettingsData().HasKey("OPTIONS_ONE_PROMO") && SaveSystem.SaveManager.GetSettingsData().GetInt("OPTIONS_ONE_PROMO") == 1) {
                // Matches the one-promo price used by LaptopBuyableTab.BuyMe.
                Cost.text = "1";
            }
            else {
                Cost.text = tab.Price.ToString();
            }
            
            ObjectToDisable.SetActive(false);
        }

        public void BuyMe() {
            gameObject.SetActive(false);
            // ObjectToDisable is restored before the tab's BuyMe, which hides it again when cash
            // is short.
            ObjectToDisable.SetActive(true);
            MyTab.BuyMe();
        }

        public void Cancel() {
            gameObject.SetActive(false);
            ObjectToDisable.SetActive(true);
        }
    }
}
