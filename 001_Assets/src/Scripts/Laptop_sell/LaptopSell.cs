/*
 * Lists every SellableObject in the scene as a row and sells the selected one for its descriptor
 * price. Show rebuilds the list: ClearSellList destroys the active rows under SellContent, then
 * CreateSellList instantiates one row per sellable, stacked by row height, and wires each image
 * button to OnSellClick with that row's index. OnSellClick stores the index in _selectedSell and
 * shows the price and localized description. SellItem adds the price to cash, destroys the object
 * and rebuilds the list at the end of the frame. _selectedSell indexes _allSellable, so both must
 * refer to the same build of the list.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GoldDigger
{
	public class LaptopSell : LaptopWindow
	{
		[Header("Sell")]
		public RectTransform SellContent;
		public Scrollbar SellScrollbar;
		public GameObject SellItemPrefab;
		private int _selectedSell = 0;
		public Text SellPrice;
		public Text SellDescription;

		private SellableObject[] _allSellable;

		public override void Show()
		{
			base.Show();
			CreateSellList();
		}

		private void ClearSellList()
		{
			SellPrice.text = string.Empty;
			SellDescription.text = string.Empty;
			for (int i = 0; i < SellContent.childCount; i++)
			{
				var go = SellContent.GetChild(i).gameObject;
				// Only active children are destroyed, so inactive children under the content are
				// kept.
				if (go.activeSelf)
				{
					Destroy(go);
				}
			}
		}

		private BaseEventData wut;

		private void CreateSellList()
		{
			_allSellable = FindObjectsOfType<SellableObject>();
			ClearSellList();

			// With no sellables the cleared list stays empty and the content height is left
			// unchanged.
			if (_allSellable.Length == 0)
			{
				return;
			}

			float rectHeight = SellItemPrefab.GetComponent<RectTransform>().sizeDelta.y;
			Vector2 sizeDelta;
			int i = 0;

			Button[] buttonsList = new Button[_allSellable.Length];

			foreach (SellableObject item in _allSellable)
			{
				var current = item.MyDescriptor;
				GameObject newRow = Instantiate(SellItemPrefab);
				buttonsList[i] = newRow.GetComponentInChildren<Button>();
				newRow.SetActive(true);

				ButtonSelected selected = newRow.GetComponentInChildren<ButtonSelected>();
				if (selected)
				{
					selected.id = i;
					selected.count = _allSellable.Length;
					selected.myScroll = SellScrollbar;
				}


				RectTransform rectTransform = newRow.GetComponent<RectTransform>();
				rectTransform.SetParent(SellContent, false);
				sizeDelta = rectTransform.sizeDelta;
				var offsetMax = rectTransform.offsetMax;
				// Each row's top edge moves down by its index times the prefab height; with height
				// 40, row 2 sits at -80. sizeDelta is restored afterwards because changing
				// offsetMax alters it.
				offsetMax.y = -i * rectHeight;
				rectTransform.offsetMax = offsetMax;
				rectTransform.sizeDelta = sizeDelta;

				Transform name = rectTransform.Find("ItemlName");
				if (name)
				{
					// Names containing "UI_" or "LAPTOP_" are treated as localization keys; any
					// other name is shown as written.
					if (current.ItemName.Contains("UI_") || current.ItemName.Contains("LAPTOP_"))
					{
						name.GetComponent<Text>().text = new LocalizationKey(current.ItemName).GetLocalized();
					}
					else
					{
						name.GetComponent<Text>().text = current.ItemName;
					}
				}

				Transform cost = rectTransform.Find("ItemImage");
				if (cost)
				{
					cost.GetComponent<Image>().sprite = current.image;
					Button but = cost.GetComponent<Button>();
					if (but)
					{
						// Copying i into a local gives each lambda its own index; capturing i
						// directly would give every button the value i has after the loop.
						int helpI = i;
						but.onClick.AddListener(() =>
							{
								OnSellClick(helpI);
							});
					}
				}

				i++;
			}

			LaptopManager.PrepareNavigationForButtons(buttonsList);
			sizeDelta = SellContent.sizeDelta;
			// The content height is the row count times the row height, so scrolling covers every
			// row.
			sizeDelta.y = i * rectHeight;
			SellContent.sizeDelta = sizeDelta;
		}

		public void OnSellClick(int i)
		{
			_selectedSell = i;
			SellPrice.text = new LocalizationKey("UI_PRICE").GetLocalizedAppend(": " + _allSellable[i].MyDescriptor.Price + "$");
			SellDescription.text = new LocalizationKey(_allSellable[i].MyDescriptor.ItemDescription).GetLocalized();
		}

		public void SellItem()
		{
			// This guards against an out-of-range index, including the -1 set after a sale.
			if (_allSellable.Length == 0 || _selectedSell < 0 || _selectedSell >= _allSellable.Length)
			{
				return;
			}

			if (Singleton<GameStateManager>.IsInstanced())
			{
				Singleton<GameStateManager>.Instance.Cash += _allSellable[_selectedSell].MyDescriptor.Price;
				Destroy(_allSellable[_selectedSell].gameObject);
				// Resetting to -1 makes a second sell click do nothing until another row is
				// chosen.
				_selectedSell = -1;
				Singleton<HUD>.Instance.ShowHint("LAPTOP_TRANSACTION_GOOD", 5, string.Empty);
				// The rebuild waits for the end of the frame because Destroy takes effect after
				// the current update, so an immediate FindObjectsOfType would still return the
				// sold object.
				StartCoroutine(RecreateSellList());
			}
		}

		private IEnumerator RecreateSellList()
		{
			yield return new WaitForEndOfFrame();
			CreateSellList();
		}
	}
}
