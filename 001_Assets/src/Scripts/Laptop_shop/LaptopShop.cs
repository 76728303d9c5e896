/*
 * Shop window that lists the ItemDescriptor entries from LaptopManager.ItemsList for the current
 * category and buys the selected one. Awake links the quantity field and slider, then builds the
 * list. CategoryTabClick switches the category and rebuilds the list, which also clears the
 * selection and hides the count buttons for machines. OnItemClick stores the chosen descriptor in
 * _currentItem. BuyItem then picks a spawn point, refuses a machine when the spot is occupied,
 * charges Price times quantity, and spawns one item, several items over time, or adds a blueprint.
 * Without a GameStateManager the item spawns at no cost.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace GoldDigger
{
	public class LaptopShop : LaptopWindow
	{
		private List<ItemDescriptor> SubItemList;
		ItemDescriptor.EItemCategory _currentCategory = ItemDescriptor.EItemCategory.MACHINE;

		public RectTransform ItemsContent;
		public Scrollbar ItemsScrollbar;
		public GameObject MenuItemPrefab;

		public InputField QuantityField;
		public Slider QuantitySlider;

		int _selectedItem;
		public Text Price;
		public Text Description;
		public Transform SpawningPoint;

		public GameObject CountButtons;

		ItemDescriptor _currentItem;

		public override void Awake()
		{
			base.Awake();

			if (QuantityField)
			{
				// The field and slider keep each other in step: the slider writes the field text,
				// and a valid field value sets the slider.
				QuantityField.onValueChanged.AddListener(OnQuantityFieldChanged);
			}
			
			if (QuantitySlider)
			{
				QuantitySlider.onValueChanged.AddListener(OnQuantitySliderChanged);
			}

			CreateItemList();
		}



		void OnQuantitySliderChanged(float value)
		{
			// Fractional slider values are truncated; 3.7 shows as 3.
			QuantityField.text = ((int)value).ToString();
		}

		void OnQuantityFieldChanged(string text)
		{
			// Empty text is left alone, so the user can clear the field while typing.
			if (QuantityField.text == string.Empty)
			{
				return;
			}

			int result;
			if (int.TryParse(QuantityField.text, out result))
			{
				// Values above 10 are rewritten as "10" and values below 1 as "1"; text that is
				// not a number is cleared.
				if (result > 10)
				{
					QuantityField.text = "10";
				}
				if (result < 1)
				{
					QuantityField.text = "1";
				}
				QuantitySlider.value = result;
			}
			else
			{
				QuantityField.text = string.Empty;
			}
		}

		void CreateItemList()
		{
			ClearItemList();

			float rectHeight = MenuItemPrefab.GetComponent<RectTransform>().sizeDelta.y;
			Vector2 sizeDelta;
			int i = 0;

			// The list keeps only descriptors of the current category, in ItemsList order. Row
			// indices passed to OnItemClick point into this list, so it must stay the same between
			// building and clicking.
			SubItemList = (from d in LaptopManager.ItemsList
				where d.ItemCategory == _currentCategory
				select d).ToList();

			Button[] buttonsList = new Button[SubItemList.Count];

			foreach (var current in SubItemList)
			{
				GameObject newRow = Instantiate(MenuItemPrefab);

				ButtonSelected selected = newRow.GetComponentInChildren<ButtonSelected>();
				if (selected)
				{
					selected.id = i;
					selected.count= SubItemList.Count;
					selected.myScroll = ItemsScrollbar;
				}

				buttonsList[i] = newRow.GetComponentInChildren<Button>();
				newRow.SetActive(true);
				RectTransform rectTransform = newRow.GetComponent<RectTransform>();
				rectTransform.SetParent(ItemsContent, false);
				sizeDelta = rectTransform.sizeDelta;
				var offsetMax = rectTransform.offsetMax;
				// Rows are stacked by index times prefab height; with height 40, row 3 starts at
				// -120. sizeDelta is put back because moving offsetMax changes it.
				offsetMax.y = -i * rectHeight;
				rectTransform.offsetMax = offsetMax;
				rectTransform.sizeDelta = sizeDelta;

				Transform name = rectTransform.Find("ItemlName");
				if (name)
				{
					// Names containing "UI_" or "LAPTOP_" are looked up as localization keys; any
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
						// A per-row copy of i, so each button reports its own index rather than
						// the final loop value.
						int helpI = i;
						but.onClick.AddListener(() =>
							{
								OnItemClick(helpI);
							});
					}
				}

				i++;
			}

			LaptopManager.PrepareNavigationForButtons(buttonsList);

			sizeDelta = ItemsContent.sizeDelta;
			// The content height is the row count times the row height, which sizes the scroll
			// area.
			sizeDelta.y = i * rectHeight;
			ItemsContent.sizeDelta = sizeDelta;

			if (CountButtons)
			{
				// Count buttons are hidden for machines, since only the TOOLS category ever reads
				// a quantity.
				if (_currentCategory == ItemDescriptor.EItemCategory.MACHINE)
				{
					CountButtons.SetActive(false);
				}
				else
				{
					CountButtons.SetActive(true);
				}
			}
		}

		void ClearItemList()
		{
			// The selection is cleared, so BuyItem does nothing until a row in the new list is
			// clicked.
			_currentItem = null;
			Price.text = string.Empty;
			Description.text = string.Empty;
			for (int i = 0; i < ItemsContent.childCount; i++)
			{
				var go = ItemsContent.GetChild(i).gameObject;
				if (go.activeSelf)
				{
					Destroy(go);
				}
			}
		}


		public void OnItemClick(int i)
		{
			_currentItem = SubItemList[i];
			if (_currentItem != null)
			{
				Price.text = new LocalizationKey("UI_PRICE").GetLocalizedAppend(": " + _currentItem.Price + "$");
				Description.text = new LocalizationKey(_currentItem.ItemDescription).GetLocalized();
			}
			else
			{
				Price.text = string.Empty;
				Description.text = string.Empty;
			}
		}

		public void BuyItem()
		{
			if (_currentItem == null)
			{
				return;
			}


			// The descriptor's own spawn point takes priority and the window's SpawningPoint is
			// the fallback; with neither, nothing is bought.
			Transform spawner = _currentItem.SpawningPoint;
			if (spawner == null)
			{
				spawner = SpawningPoint;
			}

			if (spawner)
			{
				// For machines, any collider within 0.4 units of the spawn point blocks the
				// purchase and shows a hint.
				if (_currentItem.ItemCategory == ItemDescriptor.EItemCategory.MACHINE && CheckArea(spawner))
				{
					Singleton<HUD>.Instance.ShowHint("LAPTOP_NOT_ENOUGH_PLACE", 5, string.Empty);
					return;
				}

				int count = 1;

				// Only tools read the quantity; empty or unparsable text falls back to 1.
				if (_currentItem.ItemCategory == ItemDescriptor.EItemCategory.TOOLS && QuantityField != null)
				{
					if (!int.TryParse(QuantityField.text, out count))
					{
						count = 1;
					}
				}

				if (Singleton<GameStateManager>.IsInstanced())
				{
					// The total cost is Price times count; for example, price 20 with count 4
					// needs 80 cash.
					if (Singleton<GameStateManager>.Instance.Cash >= _currentItem.Price * count)
					{
						Singleton<GameStateManager>.Instance.Cash -= _currentItem.Price * count;
						// More than one unit spawns through the coroutine; blueprints never spawn
						// an object.
						if (count > 1 && _currentItem.ItemCategory != ItemDescriptor.EItemCategory.BLUEPRINT)
						{
							StartCoroutine(BuyMultipleItems(count, spawner));
						}
						else if (_currentItem.ItemCategory != ItemDescriptor.EItemCategory.BLUEPRINT)
						{
							var go = Instantiate(_currentItem.ItemPrefab, spawner.position, spawner.rotation);

							// When the debug collider drawer exists, it is given each spawned
							// object.
							if (SaveSystem.Singleton<DebugPlugin.ColliderCheatDraw>.Instance != null)
								SaveSystem.Singleton<DebugPlugin.ColliderCheatDraw>.Instance.AddGameObject(go);

							if (_currentItem.ItemCategory == ItemDescriptor.EItemCategory.MACHINE)
							{
								// Only machines get a SellableObject that carries this descriptor,
								// and that descriptor's Price is what LaptopSell later pays out.
								var sellable = go.AddComponent<SellableObject>();
								sellable.MyDescriptor = _currentItem;
							}

						}
						else
						{
							Blueprint dataToAdd = _currentItem.ItemPrefab.GetComponent<Blueprint>();
							// The blueprint is added when the player has none, or when it is
							// absent and the prefab has a Blueprint component, so it is never
							// listed twice.
							if (Singleton<Player>.Instance.Blueprints.Count == 0 ||
							    (Singleton<Player>.Instance.Blueprints.LastIndexOf(dataToAdd) == -1 && dataToAdd != null))
							{
								Singleton<Player>.Instance.Blueprints.Add(_currentItem.ItemPrefab.GetComponent<Blueprint>());
							}
						}
	
						Singleton<HUD>.Instance.ShowHint("LAPTOP_TRANSACTION_GOOD", 5, string.Empty);
						Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.BuyItem, null, null, new object[] { _currentItem.ItemPrefab.name });
					}
					else
					{
						Singleton<HUD>.Instance.ShowHint("LAPTOP_NOT_ENOUGH_CASH", 5, string.Empty);
					}
				}
				else
				{
					// Without a GameStateManager the prefab spawns with no charge, hint or mission
					// event, whatever its category.
					Instantiate(_currentItem.ItemPrefab, spawner.position, spawner.rotation);
				}
			}
		}

		public void CategoryTabClick(int i)
		{
			// The tab index is cast directly to the category enum, so the tab order must match the
			// enum values.
			_currentCategory = (ItemDescriptor.EItemCategory)i;
			CreateItemList();
		}

		IEnumerator BuyMultipleItems(int itemCount, Transform spawningPoint)
		{
			// The descriptor is captured at the start, so changing the selection during spawning
			// does not change what is spawned.
			ItemDescriptor item = _currentItem;
			for (int i = 0; i < itemCount; i++)
			{
				GameObject newObject = Instantiate(item.ItemPrefab, spawningPoint.position, spawningPoint.rotation);

				if (SaveSystem.Singleton<DebugPlugin.ColliderCheatDraw>.Instance != null)
					SaveSystem.Singleton<DebugPlugin.ColliderCheatDraw>.Instance.AddGameObject(newObject);
				
				// Spawns are half a second apart; 4 items finish about 1.5 seconds after the first
				// one.
				yield return new WaitForSeconds(0.5f);
			}
		}

		private bool CheckArea(Transform spawningPoint)
		{
			// True when any collider overlaps a sphere of radius 0.4 at the spawn point.
			return Physics.CheckSphere(spawningPoint.position, 0.4f);
		}
	}
}
