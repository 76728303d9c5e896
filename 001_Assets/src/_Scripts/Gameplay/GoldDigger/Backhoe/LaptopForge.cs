/*
 * A laptop window that turns gold ore into gold bars. The bar count can be typed into an input
 * field or set with a slider, and each one writes the other. MakeGoldBars parses the field, checks
 * that the count times 20 ore is in stock, then takes the ore, raises a mission event, resets the
 * field and shows a hint. GoldBarCountChange reads the field, not its argument, to update the
 * total label and the sell button.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GoldDigger {
    public class LaptopForge : LaptopWindow {
        [Header("Gold")]
        public Text GoldBarPriceText;
        /// <summary>
        /// Ore per bar. MakeGoldBars uses a literal 20 in its checks instead of this field.
        /// </summary>
        private int GoldBarOre = 20;
        public InputField GoldBarInput;
        public Slider GoldBarSlider;
        public Text GoldBarFor;
        public Button SellGoldBarButton;
        public override void Awake() {
            base.Awake();
            if (GoldBarInput) {
                GoldBarInput.onValueChanged.AddListener(OnGoldInputFieldChanged);
            }
            if (GoldBarSlider) {
                GoldBarSlider.onValueChanged.AddListener(OnGoldSliderChanged);
            }
        }

        public void OnEnabled() {
            if (GoldBarPriceText) {
                GoldBarPriceText.text = GoldBarOre.ToString();
            }
        }

        /// <summary>
        /// Truncates the slider value and writes it into the field, which in turn fires the field's
        /// listener.
        /// </summary>
        void OnGoldSliderChanged(float value) {
            GoldBarInput.text = ((int)value).ToString();
        }

        /// <summary>
        /// An empty field is left alone, and any text that does not parse as an int is cleared.
        /// </summary>
        void OnGoldInputFieldChanged(string text) {
            if (GoldBarInput.text == string.Empty) {
                return;
            }
            int set;
            if (int.TryParse(GoldBarInput.text, out set)) {
                // Values above 100 are rewritten to "100" and values below 1 to "1". The slider is
                // then set from the parsed value as typed, not the rewritten one.
                if (set > 100) {
                    GoldBarInput.text = "100";
                }
                if (set < 1) {
                    GoldBarInput.text = "1";
                }
                GoldBarSlider.value = set;
            } else {
                GoldBarInput.text = string.Empty;
            }
        }
        public void MakeGoldBars() {
            int a;
            if (int.TryParse(GoldBarInput.text, out a)) {
                if (GameStateManager.IsInstanced()) {
                    // Five bars need 5 * 20 = 100 ore. If stock is lower, a hint is shown and
                    // nothing is taken.
                    if (a * 20f > GameStateManager.Instance.Gold) {
                        HUD.Instance.ShowHint("LAPTOP_NOT_ENOUGH_GOLD_ORE",5,string.Empty );
                        return;
                    }
                    MissionManager.Instance.OnGameplayEvent(GameplayEvent.GoldOreToGoldBar);
                    GameStateManager.Instance.Gold -= a * 20f;
                    // Resets the count to "0". GoldBarCountChange then parses it, leaves the
                    // button enabled and sets the total label to "0".
                    GoldBarInput.text = "0";
                    GoldBarCountChange(string.Empty);
                    HUD.Instance.ShowHint("LAPTOP_TRANSACTION_GOOD", 5, string.Empty);
                }
            }
        }
        public void GoldBarCountChange(string value) {
            int a;
            if (int.TryParse(GoldBarInput.text, out a)) {
                // Any parsable count enables the button and shows count times GoldBarOre. Three
                // bars show 60.
                SellGoldBarButton.enabled = true;
                GoldBarFor.text = (a * GoldBarOre).ToString();
            } else {
                SellGoldBarButton.enabled = false;
                GoldBarFor.text = "0";
            }
        }
    }
}
