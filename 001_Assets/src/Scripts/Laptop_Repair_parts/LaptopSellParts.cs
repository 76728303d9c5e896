/*
 * Builds a sell list from objects in the scene and sells them at half the catalog price. Show
 * clears old rows, picks the catalog list by WindowType, and gathers sellables: every
 * SellableObject for Machine, and the contents of every SellContainer for Tool. RepairParts and
 * Blueprint gather none, so their list is empty. Each sellable whose OrginalPrefabName matches a
 * catalog prefab name becomes a new BuyablePart that points at the scene object. Clicking a row
 * fills the detail panel and binds BuyButton to sell that row, which adds the price to cash and
 * destroys both the object and the row.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace GoldDigger
{
	public class LaptopSellParts : LaptopWindowAutoDynamicItems<BuyablePart>
	{
		public BuyableWindowType WindowType;

		public enum BuyableWindowType
		{
			RepairParts,
			Machine,
			Tool,
			Blueprint
		}

		[Header("ItemDescription")]
		public Text PartName;
		public Text PartDescriptionCol1;
		public Text PartDescriptionCol2;
		public Text DataTech;
		public Text PriceText;
		public Text CountText;
		public Button BuyButton;

		public override void Show()
		{
			gameObject.SetActive(true);
			CleanUp();
			List<BuyablePart> listRef = new List<BuyablePart>();
			// Containers are collected in every case, but they are only read for Tool.
			List<SellContainer> containers = new List<SellContainer>(FindObjectsOfType<SellContainer>());
			List<SellableObject> sellables = new List<SellableObject>();

			switch (WindowType)
			{
			case BuyableWindowType.RepairParts:
				{
					listRef = Singleton<LaptopGlobalManager>.Instance.RepairableParts;
					break;
				}
			case BuyableWindowType.Machine:
				{
					listRef = Singleton<LaptopGlobalManager>.Instance.Machines;
					sellables.AddRange(FindObjectsOfType<SellableObject>());
					break;
				}
			case BuyableWindowType.Tool:
				{
					listRef = Singleton<LaptopGlobalManager>.Instance.Tools;

					foreach (SellContainer container in containers)
					{
						container.RemoveNulls();
						sellables.AddRange(container.SellableObjects);
					}

					break;
				}
			case BuyableWindowType.Blueprint:
				{
					listRef = Singleton<LaptopGlobalManager>.Instance.Blueprints;
					break;
				}
			}


			List<BuyablePart> toSell = new List<BuyablePart>();

			foreach (SellableObject sellable in sellables)
			{
				foreach (BuyablePart data in listRef)
				{
					// Matching is by prefab name. The first catalog entry with that name wins and
					// the inner loop stops, so each sellable yields at most one row.
					if (data.PartPrefab.name == sellable.OrginalPrefabName)
					{
						BuyablePart item = new BuyablePart();
						item.PartDescription = data.PartDescription;
						item.PartName = data.PartName;
						item.PartTechData = data.PartTechData;
						// The sell price is half the catalog price; for example, 100 becomes 50.
						item.Price = data.Price / 2;
						item.SmallImage = data.SmallImage;
						// PartPrefab holds the scene instance here, not the catalog prefab, so
						// selling destroys the actual object.
						item.PartPrefab = sellable.gameObject;
						toSell.Add(item);
						break;
					}
				}
			}

			SetItemList(toSell);
			// Rows are generated from _MyItemsList after SetItemList has replaced it with the sell
			// list.
			GenerateItems(_MyItemsList);
		}

		protected override void GenerateNextItem(LaptopMenuItem<BuyablePart> menuItem)
		{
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

			// Clearing first keeps the button bound only to the last clicked row.
			BuyButton.onClick.RemoveAllListeners();

			BuyButton.onClick.AddListener(() =>
				{
					SellItem(clickedItem);
				});
		}

		public void SellItem(LaptopMenuItem<BuyablePart> ItemToBuy)
		{
			if (Singleton<GameStateManager>.IsInstanced())
			{
				// A row whose scene object already reads as null pays nothing and keeps its row.
				if (ItemToBuy.MyData.PartPrefab == null)
				{
					return;
				}

				// Each sale pays the stored halved price once for one object; this window has no
				// quantity.
				Singleton<GameStateManager>.Instance.Cash += ItemToBuy.MyData.Price;

				Destroy(ItemToBuy.MyData.PartPrefab);
				Destroy(ItemToBuy.MyMenuItem);
			}
		}

		public void SellAll()
		{
			// Each entry in MyItems goes through the same checks and payout as a single sale.
			foreach (var item in MyItems)
			{
				SellItem(item);
			}
		}
	}
}
