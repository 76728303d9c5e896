/*
 * Prompt for buying one more transport place on a lot, opened from either a BankParcelGUI or a
 * TransportGUI. Both Show overloads compute the same price and differ only in which menu they
 * store. BuyMe charges Price, increments the lot's TransportPlace and refreshes the stored menu.
 * Cancel only closes the prompt and refreshes the menu.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{


    public class PromptUnlockMachinePlace : MonoBehaviour
    {

        public LotDescriptor MyTab;
        public Text DownName;
        public Text Cost;
        public GameObject ObjectToDisable;
        /// <summary>
        /// Overwritten by each Show, so BuyMe charges the price last displayed.
        /// </summary>
        public int Price = 2000;
        public BankParcelGUI MyMenu;
        public TransportGUI MyMenu2;
        public PromptGUI NoMoney;

        public void Show(LotDescriptor tab, BankParcelGUI myMenu) {
            gameObject.SetActive(true);
            MyTab = tab;
            DownName.text = string.Empty;
            
            if (SaveSystem.SaveManager.GetSettingsData().HasKey("OPTIONS_ONE_PROMO") && SaveSystem.SaveManager.GetSettingsData().GetInt("OPTIONS_ONE_PROMO") == 1) {
                Cost.text = "1";
                Price = 1;
            }
            else {
                // The price starts at 2000 and grows by half for each place beyond the first,
                // capped at 500000. A TransportPlace of 1 or less costs 2000, 3 costs 4500, and
                // from 15 onward the cap applies.
                var toPrice = 2000f;
				for (int i = 1; i < tab.TransportPlace;i++) {
					toPrice = toPrice * 1.5f;
				}
				toPrice = Mathf.Min(toPrice, 500000f);
                
                Cost.text = Mathf.CeilToInt(toPrice).ToString();
                // CeilToInt rounds fractional results up, so the displayed and charged prices
                // match.
                Price = Mathf.CeilToInt(toPrice);
            }
            
            MyMenu = myMenu;
            ObjectToDisable.SetActive(false);
        }

		public void Show(LotDescriptor tab, TransportGUI myMenu) {
			gameObject.SetActive(true);
			MyTab = tab;
			DownName.text = string.Empty;
              
            if (SaveSystem.SaveManager.GetSettingsData().HasKey("OPTIONS_ONE_PROMO") && SaveSystem.SaveManager.GetSettingsData().GetInt("OPTIONS_ONE_PROMO") == 1) {
                Cost.text = "1";
                Price = 1;
            }
            else {
                var toPrice = 2000f;
				for (int i = 1; i < tab.TransportPlace;i++) {
					toPrice = toPrice * 1.5f;
				}
				toPrice = Mathf.Min(toPrice, 500000f);
                Cost.text = Mathf.CeilToInt(toPrice).ToString();
                Price = Mathf.CeilToInt(toPrice);
            }
			MyMenu2 = myMenu;
			ObjectToDisable.SetActive(false);
		}

        public void BuyMe() {
            if (GameStateManager.Instance.Cash < Price) {
                // With too little cash the prompt stays open and nothing is charged.
                NoMoney.Show();
            }
            else {
                GameStateManager.Instance.Cash -= Price;
                gameObject.SetActive(false);
                ObjectToDisable.SetActive(true);
                MyTab.TransportPlace++;
                // Each menu is refreshed only if it has been set.
                if (MyMenu) {
                    MyMenu.LoadClaimToTexts();
                }

                if (MyMenu2) {
                    MyMenu2.UpdateSlots();
                }
            }
        }

        public void Cancel() {
            gameObject.SetActive(false);
            ObjectToDisable.SetActive(true);
            if (MyMenu) {
                MyMenu.LoadClaimToTexts();
            }
            if (MyMenu2) {
                MyMenu2.UpdateSlots();
            }
        }
    }
}
