using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
    /// <summary>
    /// Called BlacksmithCraftGUI. Menu where player can convert gold ore to gold bars.
    /// </summary>
    public class BlacksmithCraftGUI : TabWindowGUI
    {
        /// <summary>
        /// Image with fill option that gets more fill later in accordance with amount of chosen gold.
        /// </summary>
        public Image AmountOfGoldWheel;

        /// <summary>
        /// Image with fill option that gets more fill later in accordance with cost of crafting.
        /// </summary>
        public Image CostWheel;

        /// <summary>
        /// Image with fill option that gets more fill later in accordance with time of crafting.
        /// </summary>
        public Image TimeWheel;

        /// <summary>
        /// Image with fill option that gets more fill later in accordance with gold loses of crafting.
        /// </summary>
        public Image GoldLosses;

        /// <summary>
        /// Text that displays the amount of gold ore chosen to process.
        /// </summary>
        public Text AmountOfGoldText;

        /// <summary>
        /// Text that displays the cost of crafting.
        /// </summary>
        public Text CostText;

        /// <summary>
        /// Text that displays the time needed for crafting.
        /// </summary>
        public Text TimeText;

        /// <summary>
        /// Text that displays the amount of gold that will actually be lost.
        /// </summary>
        public Text GoldLosesText;

        /// <summary>
        /// Button that increases the amount of gold ore chosen.
        /// </summary>
        public BoldTextButton MoreButton;

        /// <summary>
        /// Button that decreases the amount of gold ore cshosen.
        /// </summary>
        public BoldTextButton LessButton;

        /// <summary>
        /// Button that starts crafting.
        /// </summary>
        public BoldTextButton SubmitButton;

        /// <summary>
        /// Amount of gold ore chosen.
        /// </summary>
        public float AmountOfGold;

        /// <summary>
        /// Gold Bar Prefab.
        /// </summary>
        public GameObject GoldBarPrefab;

        /// <summary>
        /// Text that displays the amount of mined gold ore.
        /// </summary>
        public Text MinedGoldOreText;

        /// <summary>
        /// Maximum gold ore to process.
        /// </summary>
        private float MaxGold;

        /// <summary>
        /// Prompt that is being activated when player has not enough money.
        /// </summary>
        public PromptGUI NoMoney;

        /// <summary>
        /// Text with "oz" that is being changed to "g" when playr select "METRIC" choice in options menu
        /// </summary>
        public Text Oz;

        /// <summary>
        /// Text with "oz" that is being changed to "g" when playr select "METRIC" choice in options menu
        /// </summary>
        public Text Oz2;

        /// <summary>
        /// Text with "oz" that is being changed to "g" when playr select "METRIC" choice in options menu
        /// </summary>
        public Text Oz3;

        /// <summary>
        /// Mouse and controller update.
        /// </summary>
        public void Update()
        {
            // Same hold-to-repeat rule as the other sliders: one button acts per frame while the
            // mouse is held.
            if (InputManager.GetButton("LeftMouseButton") && MoreButton.IsHightlight)
            {
                MorePressed();
            }
            else if (InputManager.GetButton("LeftMouseButton") && LessButton.IsHightlight)
            {
                LessPressed();
            }
        }

        /// <summary>
        /// Show Blacksmith Craft GUI.
        /// </summary>
        public override void Show()
        {
            base.Show();

            // The slider works in ounces, so stored gold is converted with gram2oz. The chosen
            // amount starts at zero on every open.
            MaxGold = Singleton<GameStateManager>.Instance.Gold * GameStateManager.gram2oz;
            AmountOfGold = 0f;
            
            RefreshText();
            // Opening this window counts as a gameplay event for missions, separate from the one
            // raised on a successful craft.
            Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.KnockBlacksmith);
        }

        /// <summary>
        /// GUI can be submitted in this method.
        /// </summary>
        public override void Submit()
        {
            // GetCost is re-evaluated at each use. AmountOfGold does not change in between, so the
            // check and the charge use the same cost.
            if (Singleton<GameStateManager>.Instance.Cash >= GetCost())
            {
                base.Submit();

                Singleton<GameStateManager>.Instance.Cash -= GetCost();
                // The ounce amount is divided by gram2oz to return to stored units. The amount
                // removed from Gold is added to SumOfMeltedGold, which raises the bank's loan cap.
                Singleton<GameStateManager>.Instance.Gold -= AmountOfGold/GameStateManager.gram2oz;
                Singleton<GameStateManager>.Instance.SumOfMeltedGold += AmountOfGold / GameStateManager.gram2oz;

                GameObject goldBarObject = GameObject.Instantiate(GoldBarPrefab);
                goldBarObject.transform.position = Singleton<Player>.Instance.transform.position;

                // The bar holds the chosen amount minus the 9% loss: 10 oz becomes a 9.1 oz bar.
                goldBarObject.GetComponent<GoldBar>().SetGoldVolume(AmountOfGold - GetGoldLosses());

                Singleton<GravityGun>.Instance.PickObject(goldBarObject);

                // The submit button stays disabled until RefreshText runs again, which re-enables
                // it while AmountOfGold is above 0.1.
                SubmitButton.SetDisabled();
                Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.Blacksmith);
            }
            else
            {
				NoMoney.Show();
            }
        }

        /// <summary>
        /// GUI can be closed in this method.
        /// </summary>
        public override void Close()
        {
            base.Close();
        }

        /// <summary>
        /// Increases amount of gold ore chosen.
        /// </summary>
        public void MorePressed()
        {
            // Holding sweeps the range in about two seconds. The upper bound is the smaller of the
            // gold on hand and 999.9.
            AmountOfGold += MaxGold * Time.unscaledDeltaTime * 0.5f;
            AmountOfGold = Mathf.Clamp(AmountOfGold, 0, Mathf.Min(MaxGold, 999.9f));
            RefreshText();
        }

        /// <summary>
        /// Decreases amount of gold ore chosen.
        /// </summary>
        public void LessPressed()
        {
            AmountOfGold -= MaxGold * Time.unscaledDeltaTime * 0.5f;
            AmountOfGold = Mathf.Clamp(AmountOfGold, 0, Mathf.Min(MaxGold, 999.9f));
            RefreshText();
        }

        /// <summary>
        /// Text for every object in this GUI will be refreshed in this method.
        /// </summary>
        public void RefreshText()
        {
            float cost = GetCost();
            CostText.text = Mathf.CeilToInt(cost).ToString();

            float time = GetTime();
            // Time is in seconds, shown as mm:ss. For example, 10 oz takes 100 s and shows as
            // "01:40".
            TimeText.text = string.Format("{0:00}", Mathf.FloorToInt(time / 60)) + ":" + string.Format("{0:00}", Mathf.FloorToInt(time % 60));

            float goldLosses = GetGoldLosses();
            
            SaveSystem.SaveData Data = SaveSystem.SaveManager.GetSettingsData();

            // A SETTINGS_UNITS value of 1 shows ounces. Any other value or a missing key divides
            // by gram2oz and shows grams.
            if(Data.HasKey("SETTINGS_UNITS") && Data.GetInt("SETTINGS_UNITS") == 1)
            {

                GoldLosesText.text = string.Format("{0:00.00}", goldLosses);
                AmountOfGoldText.text = string.Format("{0:000.0}", AmountOfGold);
                MinedGoldOreText.text = string.Format("{0:0.00}", Singleton<GameStateManager>.Instance.Gold * GameStateManager.gram2oz);

                Oz.text = "oz";
                Oz2.text = "oz";
                Oz3.text = "oz";
            }
            else
            {
                GoldLosesText.text = string.Format("{0:00.00}", goldLosses/ GameStateManager.gram2oz);
                AmountOfGoldText.text = string.Format("{0:000.0}", AmountOfGold / GameStateManager.gram2oz);
                MinedGoldOreText.text = string.Format("{0:0.00}", Singleton<GameStateManager>.Instance.Gold);

                Oz.text = "g";
                Oz2.text = "g";
                Oz3.text = "g";
            }

            // Without this guard, having no gold would divide by zero.
            if (MaxGold > 0)
            {
                AmountOfGoldWheel.fillAmount = AmountOfGold / MaxGold;
            }
            else
            {
                AmountOfGoldWheel.fillAmount = 0f;
            }
            // Image.fillAmount is clamped to 0..1, so the wheel is full once the cost reaches the
            // player's cash.
            CostWheel.fillAmount = cost / Singleton<GameStateManager>.Instance.Cash;

            // Amounts of 0.1 or less cannot be submitted.
            if (AmountOfGold > .1f)
            {
                SubmitButton.SetNormal();
            }
            else
            {
                SubmitButton.SetDisabled();
            }
        }

        /// <summary>
        /// Returns cost needed to convert chosen gold.
        /// </summary>
        /// <returns>Cost of conversion.</returns>
        public float GetCost()
        {
            SaveSystem.SaveData Data = SaveSystem.SaveManager.GetSettingsData();

            if(Data.HasKey("OPTIONS_ONE_PROMO") && Data.GetInt("OPTIONS_ONE_PROMO") == 1)
            {
                // With OPTIONS_ONE_PROMO at 1, a craft costs 0.01 whatever the amount.
                return 0.01f;
            }
            else
            {
                // Ten per ounce: 12.5 oz costs 125, and the display rounds up.
                return AmountOfGold * 10f;
            }
        }

        /// <summary>
        /// Returns time needed to crafting chosen gold.
        /// </summary>
        /// <returns>Time for crafting.</returns>
        public float GetTime()
        {
            // Ten seconds per ounce; RefreshText shows the result as mm:ss.
            return AmountOfGold * 10f;
        }

        /// <summary>
        /// Returns the amount of gold which is lost during conversion.
        /// </summary>
        /// <returns>Amount of lost gold.</returns>
        public float GetGoldLosses()
        {
            // A flat 9% loss: 10 oz loses 0.9 oz.
            return AmountOfGold * 0.09f;
        }
    }
}
