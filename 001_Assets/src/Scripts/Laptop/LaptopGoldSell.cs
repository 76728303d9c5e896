/*
 * Lets the player sell gold for cash at Finance's current price, with the amount chosen on a
 * slider. Each frame, Update refreshes the price and the payout. It also caps the slider at the
 * player's gold multiplied by GameStateManager.gram2oz, so the slider works in that converted
 * unit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace GoldDigger {
    public class LaptopGoldSell : LaptopWindow {
        public Slider GoldSlider;
        public Text GoldPrice;
        public Text GoldCount;
        public Text Salary;
        public Button SellGoldButton;



        public override void Awake() {
            base.Awake();
            if(GoldSlider) {
                GoldSlider.onValueChanged.AddListener(OnGoldSliderChanged);
            }
        }

        public override void Show() {
            base.Show();
            
        }

        public void Update() {
            GoldPrice.text = string.Format("{0:0.00}", Finance.Instance.GetGoldPrice());
            Salary.text = string.Format("{0:0.00}", Finance.Instance.GetGoldPrice()*GoldSlider.value);
            GoldSlider.maxValue = GameStateManager.Instance.Gold*GameStateManager.gram2oz;
        }

        void OnGoldSliderChanged(float value) {
            GoldCount.text = string.Format("{0:0.00}", value);
        }

        public void SellGold() {
            // Dividing by gram2oz turns the slider amount back into the stored unit. Cash is
            // truncated: 2.5 × 1300.5 = 3251.25 pays 3251.
            GameStateManager.Instance.Gold -= GoldSlider.value / GameStateManager.gram2oz;
            GameStateManager.Instance.Cash += (int)(GoldSlider.value * Finance.Instance.GetGoldPrice());
            MissionManager.Instance.OnGameplayEvent(GameplayEvent.GoldSold);
            HUD.Instance.ShowHint("LAPTOP_TRANSACTION_GOOD");
        }
    }

}
