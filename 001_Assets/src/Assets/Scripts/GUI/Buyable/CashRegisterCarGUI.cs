/*
 * Holds the cart of machines the player has picked and turns it into purchases. ObjectsToBuy maps
 * each SellableObject to a quantity. Show builds one CashRegisterItem row per entry, buying copies
 * the rows' counts back into the dictionary, and Back destroys the rows. BuyObjects charges
 * GameStateManager.Instance.Cash, spawns each unit through MyDepot with a staggered delay and
 * clears the cart. It also queues a one-time info panel for when the window closes. Serialize
 * saves the cart as indexed XmlKey pairs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GoldDigger;
using SaveSystem;
using UnityEngine;
using UnityEngine.UI;

public class CashRegisterCarGUI : ShopGUI, ISerializableComponent
{
	public GameObject ItemPrefab;

	public Transform ContentTransform;

	public Transform SpawnPoint;

	public BoxCollider CollisionCheck;

	public Button BuyButton;

	/// <summary>
	/// Cart contents; AddObjects adds to an existing key's quantity instead of creating a second
	/// entry.
	/// </summary>
	public Dictionary<SellableObject, int> ObjectsToBuy = new Dictionary<SellableObject, int>();

	public List<CashRegisterItem> Items = new List<CashRegisterItem>();

	public List<Bounds> ObjectsBounds = new List<Bounds>();

	public Depot MyDepot;

	public Text ItemsInCart;

	public Text TotalCost;

	public PromptGUI NoMoney;

	public override void Show()
	{
		base.Show();
		// Row numbers start at 1 and each row adds 112 to the content height, so three entries
		// give rows 1. to 3. and a height of 336.
		int num = 1;
		float num2 = 0f;
		foreach (KeyValuePair<SellableObject, int> objectsToBuy in ObjectsToBuy)
		{
			GameObject gameObject = Object.Instantiate(ItemPrefab);
			gameObject.SetActive(value: true);
			gameObject.GetComponent<CashRegisterItem>().MyRegisterCar = this;
			gameObject.GetComponent<CashRegisterItem>().MySellObject = objectsToBuy.Key;
			gameObject.GetComponent<CashRegisterItem>().Number.text = num + ".";
			gameObject.GetComponent<CashRegisterItem>().count = objectsToBuy.Value;
			gameObject.transform.SetParent(ContentTransform);
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.identity;
			Items.Add(gameObject.GetComponent<CashRegisterItem>());
			num2 += 112f;
			num++;
		}
		ContentTransform.GetComponent<RectTransform>().sizeDelta = new Vector3(ContentTransform.GetComponent<RectTransform>().sizeDelta.x, num2);
		RefreshPrice();
	}

	public override void Submit()
	{
		BuyObjects();
	}

	public override void Back()
	{
		// Removing at i and then stepping i back always removes index 0, so the loop empties Items
		// after destroying every row.
		for (int i = 0; i < Items.Count; i++)
		{
			Object.Destroy(Items[i].gameObject);
			Items.RemoveAt(i);
			i--;
		}
		base.Back();
	}

	public void AddObjects(SellableObject obj, int count = 1)
	{
		if (ObjectsToBuy.ContainsKey(obj))
		{
			ObjectsToBuy[obj] += count;
		}
		else
		{
			ObjectsToBuy[obj] = count;
		}
	}

	public void BuyObjects()
	{
		for (int i = 0; i < Items.Count; i++)
		{
			// Row counts overwrite the dictionary quantities before pricing, so the charge follows
			// what the rows hold.
			ObjectsToBuy[Items[i].MySellObject] = Items[i].count;
		}
		float num = 0f;
		foreach (KeyValuePair<SellableObject, int> objectsToBuy in ObjectsToBuy)
		{
			// Entries for which MyDepot.FindObject is true are neither charged nor spawned.
			// GetItemsPriceInCart still counts them, so the shown total can differ from the amount
			// charged.
			if (!MyDepot.FindObject(objectsToBuy.Key))
			{
				for (int j = 0; j < objectsToBuy.Value; j++)
				{
					num += objectsToBuy.Key.MyDescriptor.Price;
				}
			}
		}
		// A total equal to the player's cash is still affordable; otherwise nothing is charged and
		// the NoMoney prompt opens.
		if (num <= GameStateManager.Instance.Cash)
		{
			GameStateManager.Instance.Cash -= num;
			// Back destroys the rows here, after their counts were copied into ObjectsToBuy, so
			// the spawn loop below still sees the quantities.
			Back();
			float num2 = 0f;
			foreach (KeyValuePair<SellableObject, int> objectsToBuy2 in ObjectsToBuy)
			{
				if (MyDepot.FindObject(objectsToBuy2.Key))
				{
					continue;
				}
				for (int k = 0; k < objectsToBuy2.Value; k++)
				{
					// Each unit spawns 0.05 s after the previous one across all entries, so 3
					// units get delays 0, 0.05 and 0.1. The coroutines run on Player.Instance, not
					// on this panel.
					Player.Instance.StartCoroutine(BuyObject(objectsToBuy2.Key, num2));
					num2 += 0.05f;
				}
			}
			if (ObjectsToBuy.Count > 0)
			{
				// ShowToggle unsubscribes itself, so the info panel appears on the next close
				// only.
				OnClosed += ShowToggle;
			}
			// Cleared only after each spawn coroutine has been started with its item already
			// passed in.
			ObjectsToBuy.Clear();
		}
		else
		{
			NoMoney.Show();
		}
	}

	public void ShowToggle()
	{
		OnClosed -= ShowToggle;
		TogglablePanel.Instance.ShowTogglablePanel("TOGGLE_WINDOW_MACHINE_SHOP_HEADER", "TOGGLE_WINDOW_MACHINE_SHOP_BODY", TogglablePanel.WindowType.ShopTransportMachine);
	}

	public IEnumerator BuyObject(SellableObject p, float delay)
	{
		yield return new WaitForSeconds(delay);
		GameObject gameObject = Object.Instantiate(p.MyDescriptor.ItemPrefab);
		MyDepot.Teleport(gameObject.GetComponent<SellableObject>(), false);
		// After teleporting, the new object is added to the claim nearest its position.
		LaptopGlobalManager.Instance.FindClosestClaim(gameObject.transform.position).ObjectsInClaim.Add(gameObject.GetComponent<SellableObject>());
	}

	public int GetItemsCountInCart()
	{
		int num = 0;
		foreach (KeyValuePair<SellableObject, int> objectsToBuy in ObjectsToBuy)
		{
			num += objectsToBuy.Value;
		}
		return num;
	}

	public int GetItemsPriceInCart()
	{
		int num = 0;
		foreach (KeyValuePair<SellableObject, int> objectsToBuy in ObjectsToBuy)
		{
			// Price times quantity, summed as int; entries of 3 × 100 and 1 × 250 give 550.
			num += objectsToBuy.Key.MyDescriptor.Price * objectsToBuy.Value;
		}
		return num;
	}

	public void RefreshPrice()
	{
		ItemsInCart.text = GetItemsCountInCart().ToString();
		TotalCost.text = GetItemsPriceInCart().ToString();
		// A cart whose entries all hold 0 counts as empty and disables the buy button.
		if (GetItemsCountInCart() == 0)
		{
			BuyButton.GetComponent<BoldTextButton>().SetDisabled();
		}
		else
		{
			BuyButton.GetComponent<BoldTextButton>().SetNormal();
		}
	}

	public List<XmlKey> Serialize()
	{
		List<XmlKey> list = new List<XmlKey>();
		list.Add(new XmlKey("ObjectsToBuyC", ObjectsToBuy.Count));
		// Dictionary Keys and Values enumerate in matching order, so array[i] pairs with
		// array2[i].
		SellableObject[] array = ObjectsToBuy.Keys.ToArray();
		int[] array2 = ObjectsToBuy.Values.ToArray();
		for (int i = 0; i < ObjectsToBuy.Count; i++)
		{
			// Entries with a destroyed object or no SaveMe are skipped. This leaves a gap in the
			// index suffixes while ObjectsToBuyC still counts them.
			if ((bool)array[i])
			{
				SaveMe component = array[i].GetComponent<SaveMe>();
				if ((bool)component)
				{
					list.Add(new XmlKey("ObjectsToBuySellableObject" + i, component.GetSaveID()));
					list.Add(new XmlKey("ObjectsToBuyNum" + i, array2[i]));
				}
			}
		}
		return list;
	}

	public void AfterDeserialize()
	{
	}
}
