/*
 * Lists every lot in LaptopGlobalManager.LotList as a button and shows the chosen lot's name,
 * area, price and ownership mark. Buying checks and deducts cash through GameStateManager when one
 * exists, while renting only sets IsRented. Both report a gameplay event to MissionManager when
 * one is present and then redraw the panel. Buy and rent buttons are rebound on every redraw, so a
 * lot's state decides which handlers exist.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
    public class LotWindow : LaptopWindowDynamicItems<LotDescriptor>
    {
        public Transform Content;
        public GameObject DescriptionPanel;
        public GameObject LotButtonPrefab;

        /// <summary>
        /// The first lot button ever generated; it stays set across later Show calls and is the lot
        /// displayed when the window opens.
        /// </summary>
        public LaptopMenuItem<LotDescriptor> FirstItem;
        [Header("LotInfo")]
        public Text LotName;
        public Text LotInfo1;
        public Text LotInfo2;
        public Text LotInfo3;
        public Text LotDescription;
        public Text LotArea;
        public Text LotPrice;

        public Text LotRentPct_1;

        public Text LotRentDownLim_1;

        public Text LotRentUpLim_1;

        public Text LotRentPct_2;

        public Text LotRentDownLim_2;

        public Text LotRentUpLim_2;

        public Text LotRentPct_3;

        public Text LotRentDownLim_3;

        public Text LotRentUpLim_3;



        public Image LotImage;
        public Image LotIsBuy;
        public Image LotIsRent_1;
        public Image LotIsRent_2;
        public Image LotIsRent_3;

        public Button BuyButton;
        public Button RentButton_1;
        public Button RentButton_2;
        public Button RentButton_3;

        public override void Show()
        {
            base.Show();
            // base.Show has already generated the items, so FirstItem is filled before it is
            // shown.
            ShowLotInfo(FirstItem);
        }

        protected override void GenerateItems()
        {
            foreach (LotDescriptor p in Singleton<LaptopGlobalManager>.Instance.LotList)
            {
                LaptopMenuItem<LotDescriptor> item = new LaptopMenuItem<LotDescriptor>();
                if (FirstItem == null)
                {
                    FirstItem = item;
                }
                item.MyData = p;
                item.MyMenuItem = Instantiate(LotButtonPrefab);
                Transform tr = item.MyMenuItem.transform;
                tr.SetParent(Content);
                tr.localPosition = Vector3.zero;
                tr.localScale = Vector3.one;
                tr.localRotation = Quaternion.identity;
                item.MyMenuItem.GetComponentInChildren<Text>().text = item.MyData.LotName;
                item.MyMenuItem.GetComponentInChildren<Button>().onClick.AddListener(() =>
                {
                    ShowLotInfo(item);
                });
                MyItems.Add(item);


            }
        }

        public void ShowLotInfo(LaptopMenuItem<LotDescriptor> item)
        {
            LotName.text = item.MyData.LotName;
            LotArea.text = item.MyData.LotArea.ToString();
            LotPrice.text = item.MyData.Price + "$";
            LotIsBuy.enabled = item.MyData.IsOwner;
            // Handlers are removed first so repeated redraws never stack calls. An owned lot gets
            // no buy or rent handler, and an unowned but rented lot keeps only buy.
            RentButton_1.onClick.RemoveAllListeners();
            RentButton_2.onClick.RemoveAllListeners();
            RentButton_3.onClick.RemoveAllListeners();
            BuyButton.onClick.RemoveAllListeners();

            if (!item.MyData.IsOwner)
            {
                BuyButton.onClick.AddListener(() => BuyClicked(item));
                if (!item.MyData.IsRented)
                {
                    RentButton_1.onClick.AddListener(() => RentClicked(item,0));
                    RentButton_2.onClick.AddListener(() => RentClicked(item,1));
                    RentButton_3.onClick.AddListener(() => RentClicked(item,2));
                }
            }
            
        }

        public void BuyClicked(LaptopMenuItem<LotDescriptor> item)
        {
            if (Singleton<GameStateManager>.IsInstanced())
            {
                // Example: cash 1000 and price 800 leave 200 and mark the lot owned; a price of
                // 1200 shows the not-enough-cash hint and changes nothing.
                if (Singleton<GameStateManager>.Instance.Cash >= item.MyData.Price)
                {
                    Singleton<GameStateManager>.Instance.Cash -= item.MyData.Price;
                    item.MyData.IsOwner = true;
					if (Singleton<MissionManager>.IsInstanced ()) {
						Singleton<MissionManager>.Instance.OnGameplayEvent (GameplayEvent.BuyTerrain);
					}
                    ShowLotInfo(item);
                }
                else
                {
                    Singleton<HUD>.Instance.ShowHint("LAPTOP_NOT_ENOUGH_CASH", 5, string.Empty);
                }

            }
            else
            {
                // Without a GameStateManager the lot is granted with no cash check.
                item.MyData.IsOwner = true;
                ShowLotInfo(item);
            }

        }

        public void RentClicked(LaptopMenuItem<LotDescriptor> item, int rentOptions)
        {
			item.MyData.IsRented = true;
            // Redrawing after IsRented is set drops the rent handlers, so this panel cannot rent
            // the same lot again.
            ShowLotInfo(item);
			if (Singleton<MissionManager>.IsInstanced ()) {
				Singleton<MissionManager>.Instance.OnGameplayEvent (GameplayEvent.RentTerrain);
			}
        }
    }	
}
