using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
    /// <summary>
    /// Called OreSaleGUI. Menu where player can sell gold ore.
    /// </summary>
    public class OreSaleGUI : TabWindowGUI
    {
        /// <summary>
        /// Text that displays the price of amount of gold chosen.
        /// </summary>
        public Text SaleText;

        /// <summary>
        /// Text that displays the gold price on the market.
        /// </summary>
        public Text MarketPriceText;

        /// <summary>
        /// Text that displays the amount of gold ore chosen.
        /// </summary>
        public Text GoldToSellText;

        /// <summary>
        /// Image with fill option that gets more fill later.
        /// </summary>
        public Image GoldToSellWheel;

        /// <summary>
        /// Gold ore chosen.
        /// </summary>
        public float GoldToSale;

        /// <summary>
        /// Gold ore price.
        /// </summary>
        public float OrePrice = 0.8f;

        /// <summary>
        /// Maximum amount of gold t sale.
        /// </summary>
        public float MaxGold;

        /// <summary>
        /// Bytton that decreases the amount gold ore to sell.
        /// </summary>
        public BoldTextButton LessButton;

        /// <summary>
        /// Button that increases the amount gold ore to sell.
        /// </summary>
        public BoldTextButton MoreButton;

        /// <summary>
        /// UI text for switching oz to g
        /// </summary>
        public Text Oz;

        /// <summary>
        /// UI text for switching oz to g
        /// </summary>
        public Text Oz2;

        /// <summary>
        /// Mouse and controller update.
        /// </summary>
        public void Update()
        {
            // Same hold-to-repeat rule as the other sliders: one button acts per frame while the
            // mouse is held.
            if (InputManager.GetButton("LeftMouseButton") && MoreButton.IsHightlight)
            {
                MoreClicked();
            }
            else if (InputManager.GetButton("LeftMouseButton") && LessButton.IsHightlight)
            {
                LessClicked();
            }
        }

        /// <summary>
        /// Show Ore Sell GUI.
        /// </summary>
        public override void Show()
        {
            base.Show();

            GoldToSale = 0;
            // GoldToSale and MaxGold are in ounces, converted from stored gold with gram2oz.
            MaxGold = Singleton<GameStateManager>.Instance.Gold * GameStateManager.gram2oz;

            UpdateTexts();
        }

        /// <summary>
        /// GUI can be submitted in this method.
        /// </summary>
        public override void Submit()
        {
            // Nothing is validated here; a GoldToSale of zero sells nothing and adds nothing.
            base.Submit();

            // Earnings are ounces times the market price times OrePrice. For example, 10 oz at 50
            // with the default 0.8 gives 400.
            Singleton<GameStateManager>.Instance.Cash += GoldToSale * Singleton<Finance>.Instance.GetGoldPrice() * OrePrice;
            // Dividing by gram2oz converts the sold ounces back to the units Gold is stored in.
            Singleton<GameStateManager>.Instance.Gold -= GoldToSale / GameStateManager.gram2oz;
            // The statistics repeat the same formula as the cash credit, so both must change
            // together.
            Singleton<GameStatistics>.Instance.EarnMoney += GoldToSale * Singleton<Finance>.Instance.GetGoldPrice() * OrePrice;
        }

        /// <summary>
        /// Increses amount of gold to sell.
        /// </summary>
        public void MoreClicked()
        {
            GoldToSale += MaxGold * Time.unscaledDeltaTime * 0.5f;
            GoldToSale = Mathf.Clamp(GoldToSale, 0, Mathf.Min(MaxGold, 999.9f));

            UpdateTexts();
        }

        /// <summary>
        /// Decreases amount of goldto sell.
        /// </summary>
        public void LessClicked()
        {
            GoldToSale -= MaxGold * Time.unscaledDeltaTime * 0.5f;
            GoldToSale = Mathf.Clamp(GoldToSale, 0, Mathf.Min(MaxGold, 999.9f));

            UpdateTexts();
        }

        /// <summary>
        /// Text for every object in this GUI will be refreshed in this method.
        /// </summary>
        public void UpdateTexts()
        {
            SaveSystem.SaveData Data = SaveSystem.SaveManager.GetSettingsData();
            
            // The sale total is the same in both branches because GoldToSale is always in ounces.
            // Only the labels and the unit price switch.
            if(Data.HasKey("SETTINGS_UNITS") && Data.GetInt("SETTINGS_UNITS") == 1)
            {
                SaleText.text = string.Format("{0:0.00}", GoldToSale * Singleton<Finance>.Instance.GetGoldPrice() * OrePrice) + "<size=\"60\">$</size>";
                MarketPriceText.text = string.Format("{0:0.00}", Singleton<Finance>.Instance.GetGoldPrice()) + "<size=\"60\">$</size>";
                GoldToSellText.text = string.Format("{0:000.0}", GoldToSale);
                Oz.text = new LocalizationKey("BLACKSMITH_INFO_PRICE_PER_OZ").GetLocalized();
                Oz2.text = "oz";
            }
            else
            {
                SaleText.text = string.Format("{0:0.00}", GoldToSale * Singleton<Finance>.Instance.GetGoldPrice() * OrePrice) + "<size=\"60\">$</size>";
                // The per-gram price is the per-ounce price times gram2oz, the same factor used to
                // convert stored gold to ounces.
                MarketPriceText.text = string.Format("{0:0.00}", (Singleton<Finance>.Instance.GetGoldPrice() * GameStateManager.gram2oz)) + "<size=\"60\">$</size>";
                GoldToSellText.text = string.Format("{0:000.0}", GoldToSale / GameStateManager.gram2oz);
                Oz.text = new LocalizationKey("BLACKSMITH_INFO_PRICE_PER_G").GetLocalized();
                Oz2.text = "g";
            }

            // Without this guard, having no gold would divide by zero.
            if (MaxGold > 0)
            {
                GoldToSellWheel.fillAmount = GoldToSale / MaxGold;
            }
            else
            {
                GoldToSellWheel.fillAmount = 0;
            }
        }
    }
}
