/*
 * Runs the shop checkout window. A cart maps sellable objects to quantities, and Show turns the
 * cart into rows. BuyObjects prices the cart and spawns the bought items in a row along a
 * box-shaped spawn area, while trailers go to two fixed slots. Overlap queries on the two check
 * boxes find what already stands in each area, and their results feed both the purchase checks and
 * the free-slot counts that rows use to cap their quantities. Back copies row counts into the cart
 * and destroys the rows, and a successful purchase calls Back before clearing the cart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GoldDigger;
using SaveSystem;

public class CashRegisterGUI : ShopGUI, ISerializableComponent
{
    public GameObject ItemPrefab;
    public Transform ContentTransform;
    public BoxCollider CollisionCheck, TrailerCollisionCheck;
    public Transform TrailerSlot1, TrailerSlot2;
    /// <summary>
    /// Running offset along the spawn box's x axis. BuyObjects resets it, and each delayed spawn
    /// keeps advancing it, so all placements in one purchase share this value.
    /// </summary>
    float currentPos;
    /// <summary>
    /// Cart contents, mapping each item to a quantity. Rows write their counts straight into this
    /// dictionary.
    /// </summary>
    public Dictionary<SellableObject, int> ObjectsToBuy = new Dictionary<SellableObject, int>();

    public Button BuyButton;
    public Text IsNotEmptyText, NotHaveMoney, TotalPrice, UsedSlots, ItemsInCart;
    public List<CashRegisterItem> Items = new List<CashRegisterItem>();
    public PromptGUI ObjectInTrailerSlot, NoMoneyPrompt;
    /// <summary>
    /// LockBuy starts true, so Submit does nothing until Show has run. The two trailer flags record
    /// which trailer slots the current purchase has filled.
    /// </summary>
    bool LockBuy = true, TrailerSlot1Used, TrailerSlot2Used;

	/// <summary>
	/// Returns false at the first collider in the spawn box that carries a SellableObject on
	/// itself, a child or a parent, trigger colliders included. OverlapBox takes half extents,
	/// hence size times 0.5.
	/// </summary>
	public bool IsEmpty()
    {
        Collider[] cols = Physics.OverlapBox(CollisionCheck.transform.position, CollisionCheck.size * 0.5f, CollisionCheck.transform.rotation);
        foreach (Collider col in cols)
        {
            if (col.GetComponent<SellableObject>() || col.GetComponentInChildren<SellableObject>() || col.GetComponentInParent<SellableObject>())
            {
                Debug.Log(col.gameObject.name);
                return false;
            }
        }
        return true;
    }

    public bool MachineInSpawnPlace()
    {
        return GetObjectsInSpawnPlace().Exists(p => p.IsBigMachine());
    }

    public bool MachineInTrailerSpawnPlace()
    {
        return GetObjectsInTrailerSpawnPlace().Exists(p => p.IsBigMachine());

    }

    /// <summary>
    /// Unlike IsEmpty, this skips trigger colliders. Each collider contributes its own
    /// SellableObject, else one in its children, else one in its parents. The Exists checks keep an
    /// object that has several colliders to a single entry.
    /// </summary>
    public List<SellableObject> GetObjectsInSpawnPlace()
    {
        List<SellableObject> OutObjects = new List<SellableObject>();

        Collider[] cols = Physics.OverlapBox(CollisionCheck.transform.position, CollisionCheck.size * 0.5f, CollisionCheck.transform.rotation);
        foreach (Collider col in cols)
        {
            if (!col.isTrigger)
            {
                if (col.GetComponent<SellableObject>() && !OutObjects.Exists(p => p == col.GetComponent<SellableObject>()))
                {
                    OutObjects.Add(col.GetComponent<SellableObject>());
                }
                else if (col.GetComponentInChildren<SellableObject>() && !OutObjects.Exists(p => p == col.GetComponentInChildren<SellableObject>()))
                {
                    OutObjects.Add(col.GetComponentInChildren<SellableObject>());
                }
                else if (col.GetComponentInParent<SellableObject>() && !OutObjects.Exists(p => p == col.GetComponentInParent<SellableObject>()))
                {
                    OutObjects.Add(col.GetComponentInParent<SellableObject>());
                }
            }
        }
        return OutObjects;
    }

    /// <summary>
    /// Runs the same search over the trailer check box, but here trigger colliders are counted.
    /// </summary>
    public List<SellableObject> GetObjectsInTrailerSpawnPlace()
    {
        List<SellableObject> OutObjects = new List<SellableObject>();

        Collider[] cols = Physics.OverlapBox(TrailerCollisionCheck.transform.position, TrailerCollisionCheck.size * 0.5f, TrailerCollisionCheck.transform.rotation);
        foreach (Collider col in cols)
        { 
            if (col.GetComponent<SellableObject>() && !OutObjects.Exists(p => p == col.GetComponent<SellableObject>()))
            {
                OutObjects.Add(col.GetComponent<SellableObject>());
            }
            else if (col.GetComponentInChildren<SellableObject>() && !OutObjects.Exists(p => p == col.GetComponentInChildren<SellableObject>()))
            {
                OutObjects.Add(col.GetComponentInChildren<SellableObject>());
            }
            else if (col.GetComponentInParent<SellableObject>() && !OutObjects.Exists(p => p == col.GetComponentInParent<SellableObject>()))
            {
                OutObjects.Add(col.GetComponentInParent<SellableObject>());
            }

        }
            return OutObjects;
    }

    /// <summary>
    /// Builds one row for each cart entry with a positive count, numbered from 1, and sizes the
    /// scroll content at 112 units per row. For counts 2, 0 and 1, this gives two rows labelled
    /// "1." and "2." and a height of 224.
    /// </summary>
    public override void Show()
    {
        base.Show();
        float y = 0;
        int i = 1;
        LockBuy = false;
        foreach (var p in ObjectsToBuy)
        {
            if (p.Value > 0)
            {
                GameObject item = (GameObject)Instantiate(ItemPrefab);
                item.SetActive(true);
                item.GetComponent<CashRegisterItem>().MyRegister = this;
                item.GetComponent<CashRegisterItem>().MySellObject = p.Key;
                // The row's Start reloads count from ObjectsToBuy, so the dictionary holds the
                // value that counts.
                item.GetComponent<CashRegisterItem>().count = p.Value;
                item.GetComponent<CashRegisterItem>().Number.text = i.ToString() + ".";
                item.transform.SetParent(ContentTransform);
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = Vector3.zero;
                item.transform.localRotation = Quaternion.identity;
                Items.Add(item.GetComponent<CashRegisterItem>());
                y += 112;
                i++;
            }
        }
        ContentTransform.GetComponent<RectTransform>().sizeDelta = new Vector3(ContentTransform.GetComponent<RectTransform>().sizeDelta.x, y);
        RefreshPriceAndSlots();
    }

    public override void Submit()
    {
        if (!LockBuy)
        {
            BuyObjects();
        }
    }

    /// <summary>
    /// Copies each row's count back into the cart before destroying the row, so edits survive
    /// closing the window. Stepping i back after RemoveAt keeps the loop at index 0 until the list
    /// is empty.
    /// </summary>
    public override void Back()
    {
        for (int i = 0; i < Items.Count; i++)
        {
            ObjectsToBuy[Items[i].MySellObject] = Items[i].count;
            Destroy(Items[i].gameObject);
            Items.RemoveAt(i); 
            i--;
        }
        base.Back();
    }

    public void AddObjects(SellableObject obj, int count)
    {
        if (ObjectsToBuy.ContainsKey(obj))
        {
            ObjectsToBuy[obj] += count;
        }
        else
        {
            ObjectsToBuy.Add(obj, count);
        }
    }

    public void BuyObjects()
    {
        // If a big machine stands in the spawn box, the purchase is refused with no prompt.
        if (MachineInSpawnPlace())
        {
            return;
        }
        // Trailer slots are assigned from scratch on every purchase, slot 1 first.
        TrailerSlot1Used = false;
        TrailerSlot2Used = false;

        List<SellableObject> SpawnObjects = new List<SellableObject>();
        foreach (var p in ObjectsToBuy)
        {
            for (int i = 0; i < p.Value; i++)
            {
                SpawnObjects.Add(p.Key);
            }
        }
        // Expands the cart into one entry per unit, so a cart {A:2, B:1} becomes three entries. It
        // then sorts them largest bounds first, so big items start the row.
        SpawnObjects = new List<SellableObject>(SpawnObjects.OrderByDescending(o => o.MyBounds.extents.magnitude));
        if (SpawnObjects.Exists(p => p.IsTrailer()))
        {
            // A purchase that contains a trailer is refused while anything at all stands in the
            // trailer area.
            if (GetObjectsInTrailerSpawnPlace().Count > 0 || MachineInTrailerSpawnPlace())
            {
                ObjectInTrailerSlot.Show();
                return;
            }
        }

        float price = 0;
        foreach (SellableObject p in SpawnObjects)
        {
            price += p.MyDescriptor.Price;
        }

        if (price <= GameStateManager.Instance.Cash)
        {
            base.Submit();
            // Back runs after SpawnObjects is built, so the counts it writes back do not change
            // what spawns. It also leaves the cart's keys in place for the Count check below.
            Back();
            GameStateManager.Instance.Cash -= price;
            currentPos = 0;
            Vector3 SpawnPointBounds = CollisionCheck.size;
            float delay = 0;
            List<SellableObject> ObjectsInShopsSpawnPlace = new List<SellableObject>(GetObjectsInSpawnPlace());
            List<SellableObject> ObjectsInTrailerSpawnPlace = new List<SellableObject>(GetObjectsInTrailerSpawnPlace());
            foreach (SellableObject obj in ObjectsInShopsSpawnPlace)
            {
                if (!obj.IsTrailer())
                {
                    Bounds objBounds = obj.MyBounds;
                    // Objects already in the box are laid out first from offset 0 and lifted 3
                    // units, so new items continue the same row. Each item takes UsedSlots/4 units
                    // of width, with half added before placing and half after. For 4 slots, the
                    // offset advances 0.5, the item is placed, then it advances 0.5 more.
                    currentPos += ((obj.UsedSlots() / 4f) * 0.5f);
                    obj.transform.position = CollisionCheck.transform.TransformPoint(new Vector3(currentPos - SpawnPointBounds.x * 0.5f, 0, 0) - objBounds.extents) + Vector3.up * 3f;
                    obj.transform.rotation = Quaternion.Euler(90, 90, 30);
                    currentPos += ((obj.UsedSlots() / 4f) * 0.5f);
                }
            }
            foreach (SellableObject p in SpawnObjects)
            {
                delay += 0.1f;
                if (!p.IsTrailer())
                {
                    // Each non-trailer unit spawns 0.1 s after the one before (0.1, 0.2, 0.3 and
                    // so on). The coroutine runs on Player.Instance rather than on this component.
                    Player.Instance.StartCoroutine(BuyDelayed(p, delay));
                }
                else
                {
                    SpawnTrailer(p, true);
                }
            }
			// ShowToggle removes itself from OnClosed, so the shop hint appears once after the
			// window closes.
			if (ObjectsToBuy.Count > 0)
			    OnClosed += ShowToggle;
            // The cart is emptied only after a successful purchase. When cash is short, it stays
            // as it was.
            ObjectsToBuy.Clear();
        }
        else
        {
            NoMoneyPrompt.Show();
        }
    }

    public void ShowToggle( )
    {
        OnClosed -= ShowToggle;
        TogglablePanel.Instance.ShowTogglablePanel("TOGGLE_WINDOW_SHOP_HEADER", "TOGGLE_WINDOW_SHOP_BODY", TogglablePanel.WindowType.ShopItemsInOutDoor);
    }

    /// <summary>
    /// With buy false, the given trailer object itself is moved instead of a new copy of its
    /// prefab.
    /// </summary>
    public void SpawnTrailer(SellableObject trailer, bool buy)
    {
        GameObject SpawnObject = trailer.gameObject;
        if (buy)
        {
            SpawnObject = (GameObject)Instantiate(trailer.MyDescriptor.ItemPrefab);
        }
        if (!TrailerSlot1Used)
        {
            SpawnObject.transform.position = TrailerSlot1.position;
            SpawnObject.transform.rotation = TrailerSlot1.rotation;
            TrailerSlot1Used = true;
        }
        else if (!TrailerSlot2Used)
        {
            SpawnObject.transform.position = TrailerSlot2.position;
            SpawnObject.transform.rotation = TrailerSlot2.rotation;
            TrailerSlot2Used = true;
        }

    }

    public void ReSpawnThingsInTrailerSpawnPlace(List<SellableObject> ObjectInTrailerPlace, float delay)
    {
        foreach (SellableObject obj in ObjectInTrailerPlace)
        {
            if (!obj.IsTrailer())
            {
                obj.transform.position = obj.transform.position + Vector3.up*5f;
            }
        }
    }

    /// <summary>
    /// Reads currentPos when the delay expires, not when the coroutine starts, so the row order
    /// follows the order in which delays run out.
    /// </summary>
    public IEnumerator BuyDelayed(SellableObject p, float delay)
    {
        yield return new WaitForSeconds(delay);
        Vector3 SpawnPointBounds = CollisionCheck.size;
        Bounds MyBounds = p.MyBounds;
        currentPos += ( (p.UsedSlots() / 4f) * 0.5f);
        GameObject gm = (GameObject)Instantiate(p.MyDescriptor.ItemPrefab);
        gm.transform.position = CollisionCheck.transform.TransformPoint(new Vector3(currentPos -SpawnPointBounds.x * 0.5f, 0, 0) - MyBounds.extents) + Vector3.up * 3f;
        gm.transform.rotation = Quaternion.Euler(90, 90, 30);
        currentPos += ((p.UsedSlots() / 4f) * 0.5f);
    }

    /// <summary>
    /// For a trailer, returns 2 minus the trailers standing in the trailer area and in the cart,
    /// floored at 0. Otherwise returns four slots per x unit of the spawn box, minus the slots used
    /// by what stands there and by non-trailer cart units, floored at 0. A box 5 wide with 8 slots
    /// in use gives 12. A null argument takes the second branch.
    /// </summary>
    public int GetPlaceCount(SellableObject b)
    {
        if (b != null && b.GetComponent<Trailer>())
        {
            List<SellableObject> Obj = new List<SellableObject>();
            Obj.AddRange(GetObjectsInTrailerSpawnPlace().Where(p => p.IsTrailer()));
            foreach (var p in ObjectsToBuy)
            {
                if (p.Key.IsTrailer())
                for (int i = 0; i < p.Value; i++)
                {
                    Obj.Add(p.Key);
                }
            }
            int count2 = 2- Obj.Count;
            return count2 < 0 ? 0 : count2 ;
        }
        else
        {
            List<SellableObject> Obj = new List<SellableObject>();
            Obj.AddRange(GetObjectsInSpawnPlace());
            foreach (var p in ObjectsToBuy)
            {
                if (!p.Key.IsTrailer())
                    for (int i = 0; i < p.Value; i++)
                    {
                        Obj.Add(p.Key);
                    }
            }
            float usedspace = 0;
            Vector3 SpawnPointBounds = CollisionCheck.size;

            foreach (SellableObject obj in Obj)
            {
                usedspace += ((obj.UsedSlots()));
            }

            int count2 = Mathf.FloorToInt((SpawnPointBounds.x * 4) - usedspace);
            return count2 < 0 ? 0 : count2;
        }      
    }

    /// <summary>
    /// Like GetPlaceCount, but leaves out cart entries that share b's prefab. The trailer branch
    /// counts only cart trailers, and the other branch counts every cart entry plus what stands in
    /// the box. b must not be null.
    /// </summary>
    public int GetPlaceCountWithoutIt(SellableObject b)
    {
        if (b.GetComponent<Trailer>())
        {
            List<SellableObject> Obj = new List<SellableObject>();
            foreach (var p in ObjectsToBuy)
            {
                if (p.Key.IsTrailer() && p.Key.MyDescriptor.ItemPrefab != b.MyDescriptor.ItemPrefab)
                    for (int i = 0; i < p.Value; i++)
                    {
                        Obj.Add(p.Key);
                    }
            }
            int count2 = 2 - Obj.Count;
            return count2 < 0 ? 0 : count2;
        }
        else
        {
            List<SellableObject> Obj = new List<SellableObject>();
            Obj.AddRange(GetObjectsInSpawnPlace());
            foreach (var p in ObjectsToBuy)
            {
                for (int i = 0; i < p.Value; i++)
                {
                    if (p.Key.MyDescriptor.ItemPrefab != b.MyDescriptor.ItemPrefab)
                    Obj.Add(p.Key);
                }
            }
            float usedspace = 0;
            Vector3 SpawnPointBounds = CollisionCheck.size;

            foreach (SellableObject obj in Obj)
            {
                usedspace += ((obj.UsedSlots()));
            }

            int count2 = Mathf.FloorToInt((SpawnPointBounds.x* 4) - usedspace);
            return count2 < 0 ? 0 : count2;
        }
    }

    /// <summary>
    /// A spawn box 5 units wide has 20 slots, so with 12 free the slots text reads "8/20".
    /// </summary>
    public void RefreshPriceAndSlots()
    {
        int k = 0;
        foreach (var p in ObjectsToBuy)
        {
            k += (p.Value * p.Key.MyDescriptor.Price);
        }
        TotalPrice.text = k.ToString();
        UsedSlots.text = (Mathf.RoundToInt(CollisionCheck.size.x * 4f) - GetPlaceCount(null)).ToString()+ "/" + (Mathf.RoundToInt((CollisionCheck.size.x * 4f))).ToString();
        ItemsInCart.text = GetItemsCountInCart().ToString();
    }

    public int GetItemsCountInCart()
    {
        int k = 0;
        foreach (var p in ObjectsToBuy)
        {
            k += p.Value;
        }
        return k;
    }

    /// <summary>
    /// Writes the entry count, then, for each live key that has a SaveMe, its save ID and quantity
    /// keyed by cart position. A Dictionary enumerates Keys and Values in matching order, so index
    /// i pairs them.
    /// </summary>
    public List<XmlKey> Serialize()
    {
        List<XmlKey> data = new List<XmlKey>();
        data.Add(new XmlKey("ObjectsToBuyC", ObjectsToBuy.Count));
        SellableObject[] keys = ObjectsToBuy.Keys.ToArray();
        int[] values = ObjectsToBuy.Values.ToArray();
        for (int i = 0; i < ObjectsToBuy.Count; i++)
        {
            if (keys[i])
            {
                SaveMe save = keys[i].GetComponent<SaveMe>();
                if (save)
                {
                    data.Add(new XmlKey("ObjectsToBuySellableObject" + i, save.GetSaveID()));
                    data.Add(new XmlKey("ObjectsToBuyNum" + i, values[i]));
                }
            }
        
        }
        return data;
    }
    public void AfterDeserialize()
    {
    }
}
