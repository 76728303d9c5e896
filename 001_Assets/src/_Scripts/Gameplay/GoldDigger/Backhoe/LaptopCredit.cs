/*
 * A laptop window for taking a loan, with one slider for the amount and one for the number of
 * days. Every slider change runs OnChange, which redraws the amount, days, per-day payment and
 * quarter-of-amount labels. Show sets the amount back to zero and then redraws. GetCredit adds the
 * floored amount to cash and records a Finance.Credit for the amount times Pct over the chosen
 * days. It then raises a mission event and, like OnChange, enables the button and hides the limit
 * label only while Finance holds no credits.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
namespace GoldDigger
{
    public class LaptopCredit : LaptopWindow
    {
        public Slider MoneyCount;
        public Slider DayCount;
        public Text MoneyText;
        public Text DayText;
        public Text PayPart;
        public Text CreditSafeText;
        public Button GetCreditButton;
        /// <summary>
        /// Repayment multiplier. Borrowing 1000 records a debt of CeilToInt(1000 * 1.10) = 1100.
        /// </summary>
        public float Pct = 1.10f;
        public float CreditSafe = 0.25f;
        public Text CreditiLimit;
        /// <summary>
        /// Both sliders feed the same refresh, so moving either one redraws every label.
        /// </summary>
        public override void Awake() {
            base.Awake();
            MoneyCount.onValueChanged.AddListener((float a) => {
                OnChange(a);
            });
            DayCount.onValueChanged.AddListener((float a) => {
                OnChange(a);
            });
        }
        public override void Show() {
            base.Show();
            MoneyCount.value = 0;
            OnChange(MoneyCount.value);
        }
        public void GetCredit() {
            // Cash gets the floored slider amount, while the recorded debt uses the ceiling of the
            // amount times Pct.
            GameStateManager.Instance.Cash += Mathf.FloorToInt(MoneyCount.value);
            Finance.Instance.Credits.Add(new Finance.Credit(Mathf.CeilToInt(MoneyCount.value * Pct),
                Mathf.CeilToInt(DayCount.value)));
            MissionManager.Instance.OnGameplayEvent(GameplayEvent.GetCredit);
            // Once a credit is on record the button stays disabled, so only one loan can be open
            // at a time.
            GetCreditButton.interactable = Finance.Instance.Credits.Count == 0 ? true : false;
            CreditiLimit.enabled = Finance.Instance.Credits.Count == 0 ? false : true;

        }
        public void OnChange(float val) {
            MoneyText.text = Mathf.RoundToInt(MoneyCount.value).ToString() + "$";
            DayText.text = Mathf.RoundToInt(DayCount.value).ToString();
            // Both ceilings are ints, so this is integer division and the fraction is lost before
            // rounding. A debt of 1100 over 30 days shows 36$.
            PayPart.text = Mathf.RoundToInt(Mathf.CeilToInt(MoneyCount.value * Pct) / Mathf.CeilToInt(DayCount.value)).ToString() + "$";
            // Shows a quarter of the amount with at least two integer digits and no decimals. An
            // amount of 1000 gives 250$.
            CreditSafeText.text = string.Format("{0:00}", MoneyCount.value * 0.25f) + "$";
            GetCreditButton.interactable = Finance.Instance.Credits.Count == 0 ? true : false;
            CreditiLimit.enabled = Finance.Instance.Credits.Count == 0 ? false : true;
        }
    }
}
