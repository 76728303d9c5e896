/*
 * Lists buyable parts taken from one of four LaptopGlobalManager lists, chosen in Awake by
 * WindowType, and lets the player pick a quantity and buy. Each generated menu row gets its
 * sprite, label and a click handler that fills the detail panel and rebinds BuyButton to that
 * row's item. The count buttons adjust Count, which goes back to 1 on every new selection. Buying
 * charges Price times Count against GameStateManager cash, then either gives the player a
 * blueprint or records a transaction, and reports a BuyItem gameplay event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
	public class LaptopRepairParts : LaptopWindowAutoDynamicItems<BuyablePart>
	{
		public BuyableWindowType WindowType;
		public bool CountPanelEnabled = true;
		public GameObject CountPanel;

		[Header("ItemDescription")]
		public Text PartName;
		public Text PartDescriptionCol1;
		public Text PartDescriptionCol2;
		public Text DataTech;
		public Text PriceText;
		public Text CountText;
		public Button BuyButton;

		private int Count = 1;

		public enum BuyableWindowType
		{
			RepairParts,
			Machine,
			Tool,
			Blueprint
		}

		public override void Awake()
		{
			// The base Awake runs first, so the base class is set up before the item list is
			// assigned.
			base.Awake();

			switch (WindowType)
			{
			case BuyableWindowType.RepairParts:
				{
					SetItemList(Singleton<LaptopGlobalManager>.Instance.RepairableParts);
					break;
				}
			case BuyableWindowType.Machine:
				{
					SetItemList(Singleton<LaptopGlobalManager>.Instance.Machines);
					break;
				}
			case BuyableWindowType.Tool:
				{
					SetItemList(Singleton<LaptopGlobalManager>.Instance.Tools);
					break;
				}
			case BuyableWindowType.Blueprint:
				{
					SetItemList(Singleton<LaptopGlobalManager>.Instance.Blueprints);
					break;
				}
			}
			CountPanel.SetActive(CountPanelEnabled);
		}

		protected override void GenerateNextItem(LaptopMenuItem<BuyablePart> menuItem)
		{
			// Only child Images whose GameObject is named "Image" get the part's small sprite, so
			// other images on the row keep theirs.
			foreach (var image in menuItem.MyMenuItem.GetComponentsInChildren<Image>())
			{
				if (image.gameObject.name == "Image")
				{
					image.sprite = menuItem.MyData.SmallImage;
				}
			}

			menuItem.MyMenuItem.GetComponentInChildren<Button>().onClick.AddListener(() =>
				{
					ClickedOnItem(menuItem);
				});

			menuItem.MyMenuItem.GetComponentInChildren<Text>().text = menuItem.MyData.PartName;
		}

		public void ClickedOnItem(LaptopMenuItem<BuyablePart> clickedItem)
		{
			PartName.text = clickedItem.MyData.PartName;
			PartDescriptionCol1.text = clickedItem.MyData.PartDescription;
			PartDescriptionCol2.text = clickedItem.MyData.PartDescription;
			DataTech.text = clickedItem.MyData.PartTechData;
			PriceText.text = clickedItem.MyData.Price.ToString() + "$";
			Count = 1;

			// Clearing before adding leaves a single listener, so a purchase applies only to the
			// most recently clicked item, not to every item clicked before it.
			BuyButton.onClick.RemoveAllListeners();

			BuyButton.onClick.AddListener(() =>
				{
					BuyItem(clickedItem);
				});

			CountText.text = Count.ToString();
		}

		public void ClickedCountUp()
		{
			Count++;
			CountText.text = Count.ToString();
		}

		public void ClickedCountDown()
		{
			// Count never drops below 1; at 1, Max(0, 1) keeps it at 1.
			Count = Mathf.Max(Count - 1, 1);
			CountText.text = Count.ToString();
		}

		public void BuyItem(LaptopMenuItem<BuyablePart> ItemToBuy)
		{
			// Nothing happens without a GameStateManager. The cost is Price times Count; for
			// example, price 50 with count 3 needs at least 150 cash.
			if (Singleton<GameStateManager>.IsInstanced() && Singleton<GameStateManager>.Instance.Cash >= ItemToBuy.MyData.Price * Count)
			{
				if (WindowType == BuyableWindowType.Blueprint)
				{
					Singleton<GameStateManager>.Instance.Cash -= ItemToBuy.MyData.Price * Count;
					Blueprint dataToAdd = ItemToBuy.MyData.PartPrefab.GetComponent<Blueprint>();
					// The blueprint is added when the player has none yet, or when it is not
					// already in the list and the prefab has a Blueprint component, so an owned
					// blueprint is not added twice.
					if (Singleton<Player>.Instance.Blueprints.Count == 0 ||
					    (Singleton<Player>.Instance.Blueprints.LastIndexOf(dataToAdd) == -1 && dataToAdd != null))
					{
						Singleton<Player>.Instance.Blueprints.Add(ItemToBuy.MyData.PartPrefab.GetComponent<Blueprint>());
					}
				}
				else
				{
					Singleton<GameStateManager>.Instance.Cash -= ItemToBuy.MyData.Price * Count;
					// Other purchases spawn nothing here; they are only recorded, inserted at
					// index 0 so the newest transaction comes first.
					Singleton<LaptopGlobalManager>.Instance.LaptopTransactionsHistory.Insert(0, new LaptopTransactionHistory(ItemToBuy.MyData, Count, WindowType));
				}

				// The event fires in both branches and carries the prefab name as its argument.
				Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.BuyItem, gameObject, null, new object[] { ItemToBuy.MyData.PartPrefab.name });
			}
		}
	}
}
