/*
 * Laptop tab that must be bought before its shop opens. Clicking it opens MyShop when the tab's
 * type counts as bought, otherwise the unlock prompt. The prompt calls back into BuyMe, which
 * charges Price (or 1 under the one-promo setting), sets the matching purchased flag in
 * GameStateManager and refreshes the tab's look through OnEnable. When cash is short, a no-money
 * prompt appears, and closing it cancels the unlock prompt.
 */
using GoldDigger;
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
		  [System.Serializable]
    public class TransportCandidate
    {
		  public int OrignalTransportClaim;
		  public int DestinationTransportClaim;
    }


    public class LaptopBuyableTab : MonoBehaviour
    {
        public PromptUnlockLaptopTab.LaptopTabType MyType;
        public PromptUnlockLaptopTab MyBuyPrompt;
        public ShopGUI MyShop;
        public string Localization;
        public int Price = 3000;
        public Sprite HaveThis;
        public Sprite NoHaveThis;

        public Image MyImage;

        public GameObject LockedObjects;

        public BoldTextButton BoldImage;
        public PromptGUI NoMoney;

        public Text UnLockFor;

        private void Awake() {
            // Clearing first ensures the click only runs Show, even if listeners were assigned in
            // the inspector.
            GetComponent<Button>().onClick.RemoveAllListeners();
            GetComponent<Button>().onClick.AddListener(() => Show());
        }

        void OnEnable() {
            // Bought tabs show the HaveThis sprite at full opacity and hide LockedObjects; locked
            // tabs use NoHaveThis at half opacity.
            MyImage.sprite = CheckIsBuy() ? HaveThis : NoHaveThis;
            MyImage.color = new Color(1f, 1f, 1f, CheckIsBuy() ? 1f : 0.5f);
            LockedObjects.SetActive(!CheckIsBuy());
            BoldImage.ImageHighlight = new Color(1f, 1f, 1f, CheckIsBuy() ? 1f : 0.5f);
            BoldImage.SetNormal();

            // When the "OPTIONS_ONE_PROMO" setting is 1, the displayed cost is 1$ regardless of
            // Price.
            if (SaveSystem.SaveManager.GetSettingsData().HasKey("OPTIONS_ONE_PROMO") && SaveSystem.SaveManager.GetSettingsData().GetInt("OPTIONS_ONE_PROMO") == 1) {
                UnLockFor.text = new LocalizationKey("GUI_LAPTOP_BUY_TAB_UNLOCK_COST").GetLocalized() + " 1$";
            }
            else {
                UnLockFor.text = new LocalizationKey("GUI_LAPTOP_BUY_TAB_UNLOCK_COST").GetLocalized() + " " + Price.ToString() + "$";
            }
        }

        public bool CheckIsBuy() {
            switch (MyType) {
                // Bank and any unlisted type count as bought.
                case PromptUnlockLaptopTab.LaptopTabType.Bank:
                    return true;
                case PromptUnlockLaptopTab.LaptopTabType.Transport:
                    return GameStateManager.Instance.TransportBuyed;
                case PromptUnlockLaptopTab.LaptopTabType.Workers:
                    return GameStateManager.Instance.WorkersBuyed;
                default:
                    return true;
            }
        }

        public void Show() {
            if (CheckIsBuy()) {
                MyShop.Show();
            }
            else {
                MyBuyPrompt.Show(MyType, this);
            }
        }

        public void BuyMe() {
            var ogPrice = Price;
            if (SaveSystem.SaveManager.GetSettingsData().HasKey("OPTIONS_ONE_PROMO") && SaveSystem.SaveManager.GetSettingsData().GetInt("OPTIONS_ONE_PROMO") == 1) {
                // Price is overwritten only for this call and restored at the end, so with Price
                // 3000 the promo charges 1 and the field reads 3000 again afterwards.
                Price = 1;
            }
            
            if (Singleton<GameStateManager>.Instance.Cash < Price) {
                NoMoney.Show();
                NoMoney.OnHide += OnHidePrompt;
                // Hides the prompt's ObjectToDisable while the no-money prompt is shown.
                MyBuyPrompt.ObjectToDisable.SetActive(false);
            }
            else {
                MyShop.Show();
                GameStateManager.Instance.Cash -= Price;
                switch (MyType) {
                    case PromptUnlockLaptopTab.LaptopTabType.Transport:
                        Singleton<GameStateManager>.Instance.TransportBuyed = true;
                        break;
                    case PromptUnlockLaptopTab.LaptopTabType.Workers:
                        GameStateManager.Instance.WorkersBuyed = true;
                        break;
                }
                // Reapplies the bought look now that the flag is set.
                OnEnable();
            }
            Price = ogPrice;
        }

        public void OnHidePrompt() {
            MyBuyPrompt.Cancel();
            // Unsubscribing keeps later closes of NoMoney from cancelling the prompt again.
            NoMoney.OnHide -= OnHidePrompt;
        }
    }
}
