using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
    /// <summary>
    /// Called BankLoanGUI. Menu where player can take loan from bank.
    /// </summary>
    public class BankLoanGUI : TabWindowGUI
    {
        /// <summary>
        /// Image that gets filled when the player changes the amount of Loan.
        /// </summary>
        public Image LoanAmountImage;

        /// <summary>
        /// Image that gets filled when the player changes the amount of instalments.
        /// </summary>
        public Image InstallmentsImage;

        /// <summary>
        /// Text that displays the interest rate of the loan.
        /// </summary>
        public Text InterestRateText;

        /// <summary>
        /// Text that displays the daily charge of the loan.
        /// </summary>
        public Text DailyChargeText;

        /// <summary>
        /// Text that displays the current loan value.
        /// </summary>
        public Text CurrentLoanText;

        /// <summary>
        /// Text that displays the loan balance.
        /// </summary>
        public Text LoanBalanceText;

        /// <summary>
        /// Text that displays the amount of loan.
        /// </summary>
        public Text LoanAmountText;

        /// <summary>
        /// Text that displays the actual amount of installments.
        /// </summary>
        public Text LoanDaysText;

        /// <summary>
        /// Text that displays the amount of money the player has.
        /// </summary>
        public Text Money;

        /// <summary>
        /// Button that increases loan amount.
        /// </summary>
        public BoldTextButton LoanMoreButton;

        /// <summary>
        /// Button that decreases loan amount.
        /// </summary>
        public BoldTextButton LoanLessButton;

        /// <summary>
        /// Button that increases the amount of instalments.
        /// </summary>
        public BoldTextButton InstallmentsMoreButton;

        /// <summary>
        /// Buttons that decreases the amount of instalments.
        /// </summary>
        public BoldTextButton InstallmentsLessButton;

        /// <summary>
        /// Pays out the loan.
        /// </summary>
        public BoldTextButton PayOutLoan;

        /// <summary>
        /// Amount of loan.
        /// </summary>
        public float LoanAmount;

        /// <summary>
        /// Amount of instalments.
        /// </summary>
        public float LoanDay;

        /// <summary>
        /// Maximum loan amout, determined by how much gold player already mined.
        /// </summary>
        public float MaxLoan;

        /// <summary>
        /// Maximum amount of instalments.
        /// </summary>
        public float MaxDays;

        /// <summary>
        /// Amount of loan as a multiple of LoanClamp
        /// </summary>
        private int _MaxLoan;

        /// <summary>
        /// Text that displays whether the player has already taken out loan or not.
        /// </summary>
        public Text LoanTaken;

        /// <summary>
        /// Button that takes the loan.
        /// </summary>
        public BoldTextButton SubmitButton;

        /// <summary>
        /// Selectable objects of this menu.
        /// </summary>
        public List<Selectable> ObjectToDisable;
		
		/// <summary>
        /// Prompt for Bank lack of money credit
        /// </summary>
        public PromptGUI NoMoney;

        /// <summary>
        /// Interest rate of the loan.
        /// </summary>
        public float r = 0.1f;

        /// <summary>
        /// Divisor applied to the interest rate.
        /// </summary>
        public float k = 12f;

        /// <summary>
        /// From how many dollars will loan start in game 
        /// </summary>
        public int LoanClamp = 1000;

        /// <summary>
        /// Mouse and controller update.
        /// </summary>
        public void Update()
        {
            // Holding the left mouse button over a highlighted button repeats its step every
            // frame. The else-if chain means only one adjuster can change per frame.
            if (InputManager.GetButton("LeftMouseButton") && LoanMoreButton.IsHightlight)
            {
                MoreLoanPressed();
            }
            else if (InputManager.GetButton("LeftMouseButton") && LoanLessButton.IsHightlight)
            {
                LessLoanPressed();
            }
            else if (InputManager.GetButton("LeftMouseButton") && InstallmentsMoreButton.IsHightlight)
            {
                MoreDayPressed();
            }
            else if (InputManager.GetButton("LeftMouseButton") && InstallmentsLessButton.IsHightlight)
            {
                LessDayPressed();
            }
        }

        /// <summary>
        /// Show Bank Loan GUI.
        /// </summary>
        public override void Show()
        {
            base.Show();
            
            // The cap grows by 1000 per unit of melted gold converted with gram2oz, on top of a
            // base of 2000. With nothing melted, MaxLoan is 2000.
            MaxLoan = Singleton<GameStateManager>.Instance.SumOfMeltedGold * GameStateManager.gram2oz * 1000f + 2000f;
            // _MaxLoan counts LoanClamp steps, rounded to the nearest step. With LoanClamp 1000, a
            // MaxLoan of 2600 gives 3 steps, so the top offer (3000) can exceed MaxLoan.
            _MaxLoan = Mathf.RoundToInt(MaxLoan / LoanClamp);
            // LoanAmount and LoanDay both start at their lower bound of 1: one LoanClamp step and
            // one instalment.
            LoanAmount = 1f;
            LoanDay = 1f;
            // Show always resets MaxDays to 60, overriding any inspector value.
            MaxDays = 60;
            RefreshText();
            RefreshButtons();
        }

        /// <summary>
        /// GUI can be submitted in this method.
        /// </summary>
        public override void Submit()
        {
            base.Submit();
        }

        /// <summary>
        /// Increases the loan amount.
        /// </summary>
        public void MoreLoanPressed()
        {
            // Each second of holding moves half the range, so a full sweep takes about two
            // seconds. Unscaled time keeps it moving while Time.timeScale is 0.
            LoanAmount += _MaxLoan * Time.unscaledDeltaTime * 0.5f;
            // The value stays fractional here and is rounded to whole steps wherever money is
            // computed.
            LoanAmount = Mathf.Clamp(LoanAmount, 1f, _MaxLoan);
            RefreshText();
        }

        /// <summary>
        /// Decreases the loan amount.
        /// </summary>
        public void LessLoanPressed()
        {
            LoanAmount -= _MaxLoan * Time.unscaledDeltaTime * 0.5f;
            LoanAmount = Mathf.Clamp(LoanAmount, 1f, _MaxLoan);
            RefreshText();
        }

        /// <summary>
        /// Increases the amount of Instalments.
        /// </summary>
        public void MoreDayPressed()
        {
            // Same sweep rule as the loan amount: 60 days take about two seconds of holding.
            LoanDay += MaxDays * Time.unscaledDeltaTime * 0.5f;
            LoanDay = Mathf.Clamp(LoanDay, 1f, MaxDays);
            RefreshText();
        }

        /// <summary>
        /// Decreausesthe amount of Instalments.
        /// </summary>
        public void LessDayPressed()
        {
            LoanDay -= MaxDays * Time.unscaledDeltaTime * 0.5f;
            LoanDay = Mathf.Clamp(LoanDay, 1f, MaxDays);
            RefreshText();
        }

        /// <summary>
        /// Buttons will be grayed out when the player takes a loan.
        /// </summary>
        public void RefreshButtons()
        {
            // Only one loan can be open at a time. While any credit exists, every control that
            // sets up a new loan is disabled and only paying out stays active.
            if (Singleton<Finance>.Instance.Credits.Count == 0)
            {
                PayOutLoan.SetDisabled();
                LoanTaken.gameObject.SetActive(false);

                SubmitButton.SetNormal();
                LoanMoreButton.SetNormal();
                LoanLessButton.SetNormal();
                InstallmentsMoreButton.SetNormal();
                InstallmentsLessButton.SetNormal();
            }
            else
            {
                PayOutLoan.SetNormal();
                LoanTaken.gameObject.SetActive(true);

                SubmitButton.SetDisabled();
                LoanMoreButton.SetDisabled();
                LoanLessButton.SetDisabled();
                InstallmentsMoreButton.SetDisabled();
                InstallmentsLessButton.SetDisabled();
            }
        }

        /// <summary>
        /// Text for every object in this GUI will be refreshed in this method.
        /// </summary>
        public void RefreshText()
        {
            if (Singleton<Finance>.Instance.Credits.Count == 0)
            {
                // y is the whole repayment, rounded up to a full dollar. Both inputs are rounded
                // to whole steps first, the same way TakeLoan rounds them, so the preview matches
                // what gets recorded.
                float y = Mathf.CeilToInt(CalcCreditSum(Mathf.RoundToInt(LoanAmount) * LoanClamp, r, k, Mathf.RoundToInt(LoanDay)));
                Debug.Log(y + " d: " + Mathf.RoundToInt(LoanDay));
                
                InterestRateText.text = Mathf.RoundToInt(r * 100).ToString() + "%";
                // The daily charge is rounded to whole dollars before formatting, so the decimals
                // always read .00.
                DailyChargeText.text = string.Format("{0:0.00}", Mathf.RoundToInt(y / Mathf.RoundToInt(LoanDay))) + "<size=\"60\">$</size>";
                CurrentLoanText.text = string.Format("{0:0.00}", y) + "<size=\"60\">$</size>";
                // The balance is the interest part only: the total repayment minus the principal.
                LoanBalanceText.text = string.Format("{0:0.00}", y - Mathf.RoundToInt(LoanAmount) * LoanClamp) + "<size=\"60\">$</size>";
                LoanAmountText.text = Mathf.RoundToInt(Mathf.RoundToInt(LoanAmount) * LoanClamp).ToString();
                LoanDaysText.text = Mathf.RoundToInt(LoanDay).ToString();
                // Fill uses the unrounded slider values, so the bar moves smoothly between whole
                // steps.
                LoanAmountImage.fillAmount = LoanAmount / _MaxLoan;
                InstallmentsImage.fillAmount = LoanDay / MaxDays;
            }
            else
            {
                // Multiplying by 1f before dividing makes this a float division, so the per-day
                // charge is rounded rather than truncated. Only the first credit is shown.
                int d = Mathf.RoundToInt(Singleton<Finance>.Instance.Credits[0].MoneyToPay * 1f / Singleton<Finance>.Instance.Credits[0].DayToPay * 1f);
                InterestRateText.text = Mathf.RoundToInt(r * 100).ToString() + "%";
                DailyChargeText.text = string.Format("{0:0.00}", d) + "<size=\"60\">$</size>";
                CurrentLoanText.text = string.Format("{0:0.00}", Singleton<Finance>.Instance.Credits[0].MoneyToPay) + "<size=\"60\">$</size>";
                LoanBalanceText.text = string.Empty;
                LoanAmountText.text = Mathf.RoundToInt(Singleton<Finance>.Instance.Credits[0].MoneyToPay) + "<size=\"60\">$</size>";
                LoanDaysText.text = Mathf.RoundToInt(Singleton<Finance>.Instance.Credits[0].DayToPay).ToString();
                LoanAmountImage.fillAmount = 0;
                InstallmentsImage.fillAmount = 0;
            }

            Money.text = Mathf.FloorToInt(Singleton<GameStateManager>.Instance.Cash).ToString();
        }

        /// <summary>
        /// Calculates the credit sum using given data.
        /// </summary>
        /// <param name="N">Loan amount</param>
        /// <param name="r">Interest rate</param>
        /// <param name="k">Divisor applied to the interest rate</param>
        /// <param name="n">Numer of instalments</param>
        /// <returns>Credit sum</returns>
        public float CalcCreditSum(float N, float r, float k, float n)
        {
            // The total repayment is the fixed per-instalment payment times the number of
            // instalments.
            return CalcCredirPerDay(N, r, k, n) * n;
        }

        public float CalcCredirPerDay(float N, float r, float k, float n)
        {
            // Annuity payment: N divided by the sum of (1 + r/k)^-i for i = 1..n. For N=1000,
            // r=0.1, k=12, n=2 the sum is 0.99174 + 0.98354 = 1.97528, giving 506.26 per
            // instalment and a total of 1012.52, which callers round up to 1013.
            float SumOfCommonRatio = 0;
            // The loop runs once for each whole number below n, so a fractional n counts one extra
            // period. With n = 0 the sum stays 0 and N / 0 yields infinity, so callers pass at
            // least 1.
            for (int i = 0; i < n; i++)
            {
                float NR = Mathf.Pow(1 + r / k, -(i + 1));
                SumOfCommonRatio += NR;
            }

            float y = N / SumOfCommonRatio;
            return y;
        }

        /// <summary>
        /// SN - N
        /// Calculates the credit balance using given data.
        /// </summary>
        /// <param name="N">Loan amount</param>
        /// <param name="r">Interest rate</param>
        /// <param name="k">Divisor applied to the interest rate</param>
        /// <param name="n">Number of installments</param>
        /// <returns>Credit balance</returns>
        public float CalcLoanBalance(float N, float r, float k, float n)
        {
            // This is the interest owed on top of the principal, N.
            return CalcCreditSum(N, r, k, n) - N;
        }

        /// <summary>
        /// Takes loan.
        /// </summary>
        public void TakeLoan()
        {
            // The recorded total and day count repeat RefreshText's rounding exactly, so the
            // amount the player saw is the amount owed.
            Singleton<Finance>.Instance.Credits.Add(new Finance.Credit(Mathf.CeilToInt(CalcCreditSum(Mathf.RoundToInt(LoanAmount) * LoanClamp, r, k, Mathf.RoundToInt(LoanDay))), Mathf.RoundToInt(LoanDay)));
            Debug.Log(Mathf.CeilToInt(CalcCreditSum(Mathf.RoundToInt(LoanAmount) * LoanClamp, r, k, Mathf.RoundToInt(LoanDay))) + " d: " + Mathf.RoundToInt(LoanDay));
            // Cash is credited with the principal only; the interest exists only in the recorded
            // MoneyToPay.
            Singleton<GameStateManager>.Instance.Cash += Mathf.RoundToInt(LoanAmount) * LoanClamp;
            // Re-running Show recomputes the cap, resets both sliders and refreshes the buttons,
            // which now disables the loan controls.
            Show();
        }

        /// <summary>
        /// Pays the loan.
        /// </summary>
        public void PayLoan()
        {
            // The first credit is always paid off in full at once; partial repayment is not
            // possible.
            if (Singleton<Finance>.Instance.Credits.Count > 0 && Singleton<GameStateManager>.Instance.Cash >= Singleton<Finance>.Instance.Credits[0].MoneyToPay)
            {
                Singleton<GameStateManager>.Instance.Cash -= Singleton<Finance>.Instance.Credits[0].MoneyToPay;
                Singleton<Finance>.Instance.Credits.RemoveAt(0);
            }
			else if(Singleton<Finance>.Instance.Credits.Count > 0 && Singleton<GameStateManager>.Instance.Cash < Singleton<Finance>.Instance.Credits[0].MoneyToPay)
			{
				// The prompt appears only when a credit exists. With no credits, the method just
				// refreshes.
				NoMoney.Show();
			}

            // Both refreshes are needed: after removing the credit, the sliders and loan buttons
            // become active again.
            RefreshText();
            RefreshButtons();
        }
    }
}
