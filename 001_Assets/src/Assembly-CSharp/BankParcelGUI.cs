using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
    /// <summary>
    /// Called BankParcelGUI. Menu where player can rent or buy new land for their expedition.
    /// </summary>
    public class BankParcelGUI : TabWindowGUI
    {
        /// <summary>
        /// Button that chooses the next deposit on the list.
        /// </summary>
        public BoldTextButton NextButton;

        /// <summary>
        /// Button that chooses the previous deposit on the list.
        /// </summary>
        public BoldTextButton PrevButton;

        /// <summary>
        /// Text that displays the price of the chosen deposit.
        /// </summary>
        public Text PriceText;

        /// <summary>
        /// Text that displays some basic Information about the chosen deposit.
        /// </summary>
        public Text DataText;

        /// <summary>
        /// Text that displays selected deposit backstory.
        /// </summary>
        public Text StoryText;

        /// <summary>
        /// Text that displays the name of the selected deposit.
        /// </summary>
        public Text CurrentClaimText;

        /// <summary>
        /// Image that displays the selected deposit on the map.
        /// </summary>
        public Image ClaimOnMap;

        /// <summary>
        /// Index fot the cunnrentlly selected deposit.
        /// </summary>
        public int CurrentClaim;

        /// <summary>
        /// Max index for the all deposits.
        /// </summary>
        public int MaxClaim;

        /// <summary>
        /// This Text displays the money the player has at the moment.
        /// </summary>
        public Text Money;

        /// <summary>
        /// GameObject that will be active when player rents selected deposit.
        /// </summary>
        public GameObject Rented;

        /// <summary>
        /// GameObject that will be active when player owns selected deposit.
        /// </summary>
        public GameObject Owned;

        /// <summary>
        /// Button that alows the player to buy the selected deposit.
        /// </summary>
        public BoldTextButton BuyButton;

        /// <summary>
        /// Button that alows the player to rent the selected deposit.
        /// </summary>
        public BoldTextButton RentButton;

        /// <summary>
        /// Prompt when player haven't got enough money
        /// </summary>
        public PromptGUI NoMoney;

        /// <summary>
        /// Transport increase button "Prompt"
        /// </summary>
        public PromptUnlockMachinePlace MyTransportBuyTab;

        /// <summary>
        /// Text that displays information of how many machines player can have on the selected parcel
        /// </summary>
        public Text MachinesOnParcelText;

        /// <summary>
        /// Text that displays price of renting parcel for a week
        /// </summary>
        public Text RentPrice;

        /// <summary>
        /// Button that will be displaying on selected parcel for increasing uni count
        /// </summary>
        public Button BuyNewSlot;

        /// <summary>
        /// Start event.
        /// </summary>
        public void Start()
        {
            // Listeners are added once in Start rather than in Show, so reopening the window does
            // not stack duplicate handlers.
            NextButton.GetComponent<Button>().onClick.AddListener(delegate () {
                ClickedNext();
            });
            PrevButton.GetComponent<Button>().onClick.AddListener(delegate () {
                ClickedPrev();
            });
        }

        /// <summary>
        /// Show Bank Parcel GUI.
        /// </summary>
        public override void Show()
        {
            base.Show();
            
            // MaxClaim is the last valid index. LotList must hold at least one lot, because index
            // 0 is read straight away.
            MaxClaim = Singleton<LaptopGlobalManager>.Instance.LotList.Count - 1;
            CurrentClaim = 0;
            // Season 1 hides the machine-slot controls. LoadClaimToTexts then re-decides
            // BuyNewSlot for each lot, overriding the setting made here.
            if(Singleton<GameStateManager>.Instance.Season == 1)
            {
                BuyNewSlot.gameObject.SetActive(false);
                MachinesOnParcelText.gameObject.SetActive(false);
            }
            else
            {
                BuyNewSlot.gameObject.SetActive(true);
                MachinesOnParcelText.gameObject.SetActive(true);
            }
            LoadClaimToTexts();
        }

        /// <summary>
        /// Sets text when next deposit is chosen.
        /// </summary>
        public void ClickedNext()
        {
            CurrentClaim++;
            // Clamping stops at both ends of the list instead of wrapping around.
            CurrentClaim = Mathf.Clamp(CurrentClaim, 0, MaxClaim);
            LoadClaimToTexts();
        }

        /// <summary>
        /// Sets text when previous deposit is chosen.
        /// </summary>
        public void ClickedPrev()
        {
            CurrentClaim--;
            CurrentClaim = Mathf.Clamp(CurrentClaim, 0, MaxClaim);
            LoadClaimToTexts();
        }

        /// <summary>
        /// Text for every object in this GUI will be refreshed in this method.
        /// </summary>
        public void LoadClaimToTexts()
        {
            LotDescriptor Claim = Singleton<LaptopGlobalManager>.Instance.LotList[CurrentClaim];
            
            // Settings are re-read on every refresh, so a changed option shows up the next time a
            // lot is displayed.
            SaveSystem.SaveData Data = SaveSystem.SaveManager.GetSettingsData();

            // When OPTIONS_ONE_PROMO is 1, the price shown is 1. Buy and Rent apply the same flag,
            // so the display matches the charge.
            if (Data.HasKey("OPTIONS_ONE_PROMO") && Data.GetInt("OPTIONS_ONE_PROMO") == 1)
            {
                PriceText.text = "1";
            }
            else
            {
                PriceText.text = Claim.Price.ToString();
            }

            StoryText.text = new LocalizationKey(Claim.Story).GetLocalized();

            // DataText is built as one line per field in a fixed order: price per area, rent
            // provision (a fraction multiplied by 100 to show a percentage), area, expected gold,
            // dirtiness, water source, owner.
            string StringToAssign = (Claim.Price / Claim.LotArea).ToString() + "$" + System.Environment.NewLine;
            StringToAssign += Claim.ProvisionOfRent*100f + "%" + System.Environment.NewLine;
            StringToAssign += Claim.LotArea + " sq ft" + System.Environment.NewLine;
            StringToAssign += new LocalizationKey(Claim.ExpectedAmountOfGold).GetLocalized() + System.Environment.NewLine;
            StringToAssign += new LocalizationKey(Claim.DirtnessOfTheParcel).GetLocalized() + System.Environment.NewLine;
            StringToAssign += new LocalizationKey(Claim.WaterSource).GetLocalized() + System.Environment.NewLine;
            // Renting also sets IsOwner, so only an owned lot that is not rented counts as the
            // player's own. A rented lot still shows its original owner.
            if(Claim.IsOwner && !Claim.IsRented )
            {
                StringToAssign += new LocalizationKey("CLAIM_OWNER_YOU").GetLocalized() + System.Environment.NewLine;
            }
            else
            {
                StringToAssign += new LocalizationKey(Claim.Owner).GetLocalized() + System.Environment.NewLine;
            }
            
            DataText.text = StringToAssign;
            CurrentClaimText.text = new LocalizationKey(Claim.LotName).GetLocalized();
            ClaimOnMap.sprite = Claim.MapImage;
            Money.text = Mathf.FloorToInt(Singleton<GameStateManager>.Instance.Cash).ToString();

            MachinesOnParcelText.text = new LocalizationKey("BANK_MAX_MACHINES_ON_PARCEL").GetLocalized() + Claim.TransportPlace;

            if (Data.HasKey("OPTIONS_ONE_PROMO") && Data.GetInt("OPTIONS_ONE_PROMO") == 1)
            {
                RentPrice.text = 1.ToString();
            }
            else
            {
                RentPrice.text = Claim.RentPrice.ToString();
            }

            // IsRented is checked before IsOwner because rented lots have both flags set. A rented
            // lot can still be bought but not rented again.
            if(Claim.IsRented)
            {
                Rented.SetActive(true);
                Owned.SetActive(false);
                BuyButton.SetNormal();
                RentButton.SetDisabled();
            }
            else if (Claim.IsOwner)
            {
                Owned.SetActive(true);
                Rented.SetActive(false);
                BuyButton.SetDisabled();
                RentButton.SetDisabled();
            }
            else
            {
                Owned.SetActive(false);
                Rented.SetActive(false);
                BuyButton.SetNormal();
                RentButton.SetNormal();
            }
            // The slot purchase appears only for lots the player holds, with fewer than 18
            // transport places, from season 2 onward.
            if ((Claim.TransportPlace < 18) && (Claim.IsRented || Claim.IsOwner) && (Singleton<GameStateManager>.Instance.Season >= 2))
            {
                BuyNewSlot.gameObject.SetActive(true);
            }
            else
            {
                BuyNewSlot.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Buys selected deposit.
        /// </summary>
        public void Buy()
        {
            // Buying is allowed for rented lots and lots not held at all. An already bought lot is
            // skipped without any prompt.
            if (Singleton<LaptopGlobalManager>.Instance.LotList[CurrentClaim].IsRented || !Singleton<LaptopGlobalManager>.Instance.LotList[CurrentClaim].IsOwner)
            {
                LotDescriptor Parcel = Singleton<LaptopGlobalManager>.Instance.LotList[CurrentClaim];
                int MoneyToPay = 1;

                SaveSystem.SaveData Data = SaveSystem.SaveManager.GetSettingsData();

                // Full price applies when the key is missing or set to 0; any other stored value
                // leaves the charge at 1.
                if (!Data.HasKey("OPTIONS_ONE_PROMO") || (Data.HasKey("OPTIONS_ONE_PROMO") && Data.GetInt("OPTIONS_ONE_PROMO") == 0))
                {
                    MoneyToPay = Parcel.Price;
                }

                if (Singleton<GameStateManager>.Instance.Cash >= MoneyToPay)
                {
                    Singleton<GameStateManager>.Instance.Cash -= MoneyToPay;
                    // Buying clears the rented state, so the lot shows as Owned from now on.
                    Parcel.IsOwner = true;
                    Parcel.IsRented = false;

                    LoadClaimToTexts();
                }
                else
                {
                    NoMoney.Show();
                }
            }
        }

        /// <summary>
        /// Rents selected parcel
        /// </summary>
        public void Rent()
        {
            LotDescriptor Parcel = Singleton<LaptopGlobalManager>.Instance.LotList[CurrentClaim];
            SaveSystem.SaveData Data = SaveSystem.SaveManager.GetSettingsData();
            int CurrentRentPrice = Parcel.RentPrice;
            if (Data.HasKey("OPTIONS_ONE_PROMO") && Data.GetInt("OPTIONS_ONE_PROMO") == 1)
            {
                CurrentRentPrice = 1;
            }
            else
            {
                CurrentRentPrice = Parcel.RentPrice;
            }
            if (Singleton<GameStateManager>.Instance.Cash >= CurrentRentPrice)
            {
                // Renting sets both flags. The owner display and the button states rely on this
                // pairing.
                Parcel.IsOwner = true;
                Parcel.IsRented = true;
                Singleton<GameStateManager>.Instance.Cash -= CurrentRentPrice;
                LoadClaimToTexts();
            }
            else
            {
                NoMoney.Show();
            }
        }

        /// <summary>
        /// Increases transport place on the area.
        /// </summary>
        public void IncreaseTransport()
        {
            // The window passes itself so the prompt can refer back to it.
            MyTransportBuyTab.Show(Singleton<LaptopGlobalManager>.Instance.LotList[CurrentClaim], this);
        }
    }
}
