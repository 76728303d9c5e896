/*
 * Selling counter. On show it collects every SellableObject whose non-trigger collider overlaps
 * one of the CollisionCheck boxes, lists them as CashRegisterItem rows and totals PctPrice of each
 * price. Removing a row drops its object from the sale and rebuilds the list. Submitting adds the
 * total to the player's cash, destroys the sold objects and closes. ObjectsToBuy is the shared
 * state read by the rows, the totals and the sale.
 */
using UnityEngine;
using UnityEngine.UI;
using GoldDigger;
using System.Collections.Generic;

public class SellGUI : ShopGUI
{
	public GameObject ItemPrefab;
	public Transform ContentTransform;
	public List<BoxCollider> CollisionCheck;
	public Button SellButton;
	public Text ItemsInCart;
	public Text TotalCost;

	/// <summary>
	/// Each object appears once; AddObjects always stores a count of 1.
	/// </summary>
	public Dictionary<SellableObject, int> ObjectsToBuy = new Dictionary<SellableObject, int>();
	public List<CashRegisterItem> Items = new List<CashRegisterItem>();

	/// <summary>
	/// Fraction of the listed price paid to the player; 0.5 turns a price of 250 into 125.
	/// </summary>
	public float PctPrice = 0.5f;
    public override void Show() {
        base.Show();
		RefreshItems();
		
		GenerateButtons();
    }

	public void RefreshItems() {
		
		ObjectsToBuy.Clear();
		
		var objs = GetObjectsToSell();

		foreach (var obj in objs) {
			Debug.Log(obj.gameObject.name);
			
			AddObjects(obj);
		}

	}

	public void OnRemoveItem(SellableObject sel) {
		ObjectsToBuy.Remove(sel);
		GenerateButtons();
	}

	public void GenerateButtons() {
		var Height = 0f;
		var num = 1;
		// The index stays at zero because each pass removes the first row.
		for (int i = 0; i < Items.Count;) {
			Destroy(Items[i].gameObject);
			Items.RemoveAt(i);
		}

		foreach (var obj in ObjectsToBuy) {
			var it = GameObject.Instantiate(ItemPrefab);
			it.SetActive(true);
			it.GetComponent<CashRegisterItem>().MySellObject = obj.Key;
			it.GetComponent<CashRegisterItem>().Number.text = num.ToString() + ".";
			it.GetComponent<CashRegisterItem>().count = obj.Value;
			it.GetComponent<CashRegisterItem>().PricePct = PctPrice;
			
			it.transform.SetParent(ContentTransform);
			it.transform.localScale = Vector3.one;
			it.transform.localPosition = Vector3.zero;
			it.transform.localRotation = Quaternion.identity;
			Items.Add(it.GetComponent<CashRegisterItem>());
			it.GetComponent<CashRegisterItem>().OnRemove += OnRemoveItem;
			// Each row adds 112 units, so three objects give a content height of 336.
			Height += 112;
			num++;
		}

		ContentTransform.GetComponent<RectTransform>().sizeDelta = new Vector3(ContentTransform.GetComponent<RectTransform>().sizeDelta.x, Height);
		RefreshPrice();
	}

	public override void Submit() {
		SellObjects();
	}

	public override void Back() {

		for (int i = 0; i < Items.Count; i--, i++) {
			Destroy(Items[i].gameObject);
			Items.RemoveAt(i);
		}
		
		base.Back();
	}

	public void SellObjects() {
		// The payout is added before the objects are destroyed and the list is cleared, because
		// the total is read from ObjectsToBuy.
		Singleton<GameStateManager>.Instance.Cash += GetItemsPriceInCart();
		foreach (var obj in ObjectsToBuy) {
			Destroy(obj.Key.gameObject);
		}
		
		ObjectsToBuy.Clear();
		
		base.Back();
	}

	public void AddObjects(SellableObject obj) {
		if (!ObjectsToBuy.ContainsKey(obj)) {
			ObjectsToBuy.Add(obj, 1);
		}
	}

	public List<SellableObject> GetObjectsToSell() {
		var objs = new List<SellableObject>();
		foreach (var col in CollisionCheck) {
			// The half extents are half the collider's size, and the box is centred on the
			// collider's transform position and rotation.
			var cols = Physics.OverlapBox(col.transform.position, col.size * 0.5f, col.transform.rotation);
			foreach (var bcol in cols) {
				if (!bcol.isTrigger) {

					// A hit counts its own SellableObject first, then one in its children, then
					// one in its parents, skipping any that were already collected.
					if (bcol.GetComponent<SellableObject>() &&
					    !objs.Exists(p => p == bcol.GetComponent<SellableObject>())) {
						objs.Add(bcol.GetComponent<SellableObject>());
					}
					else if (bcol.GetComponentInChildren<SellableObject>() &&
					         !objs.Exists(p => p == bcol.GetComponentInChildren<SellableObject>())) {
						objs.Add(bcol.GetComponentInChildren<SellableObject>());
					}
					else if (bcol.GetComponentInParent<SellableObject>() &&
					         !objs.Exists(p => p == bcol.GetComponentInParent<SellableObject>())) {
						objs.Add(bcol.GetComponentInParent<SellableObject>());
					}
				}
			}
		}

		for (int i = 0; i < objs.Count; i++) {
			// Objects whose name contains "Pickup" are removed; the index steps back so the next
			// element is not skipped.
			if (objs[i].gameObject.name.Contains("Pickup")) {
				objs.RemoveAt(i);
				i--;
			}
		}
		
		return objs;
	}

	public int GetItemsPriceInCart() {
		var pct = 0;
		foreach (var obj in ObjectsToBuy) {
			pct += Mathf.RoundToInt(obj.Key.MyDescriptor.Price * PctPrice);
		}
		return pct;
	}

	public void RefreshPrice() {
		if (ItemsInCart) {
			ItemsInCart.text = ObjectsToBuy.Count.ToString();
		}
		if (TotalCost) {
			TotalCost.text = GetItemsPriceInCart().ToString();
		}
		if (ObjectsToBuy.Count == 0) {
			SellButton.GetComponent<BoldTextButton>().SetDisabled();
		}
		else {
			SellButton.GetComponent<BoldTextButton>().SetNormal();
		}
	}
}
