/*
 * Shows one cart row that edits a single item's quantity and displays its name, price and slot
 * use. The row belongs to a CashRegisterGUI or a CashRegisterCarGUI, checked in that order. It
 * writes every change straight into that owner's ObjectsToBuy and then asks the owner to refresh
 * its totals.
 */
using GoldDigger;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class CashRegisterItem : MonoBehaviour
{
    public CashRegisterGUI MyRegister;
    public CashRegisterCarGUI MyRegisterCar;
    public Text Count, Name, Price, PriceAll, Slots, Number;
    public Button Plus, Minus, Delete;
    public SellableObject MySellObject;
    public float PricePct = 1f;
    public int count = 1;
    public Action<SellableObject> OnRemove;

    public void Start()
    {
        if (Plus)
            Plus.onClick.AddListener(() => { IncreaseCount(); });
        if (Minus)
            Minus.onClick.AddListener(() => { DecreaseCount(); });
        if (Delete)
            Delete.onClick.AddListener(() => { Remove(); });
        // Takes the quantity from the owner's cart. The entry must exist, or the dictionary lookup
        // throws.
        if (MyRegister) count = MyRegister.ObjectsToBuy[MySellObject];
        else if (MyRegisterCar) count = MyRegisterCar.ObjectsToBuy[MySellObject];
        RefreshPrice();
    }
    public void IncreaseCount()
    {
        if (MyRegister)
        {
            // For the shop register, the cap is the free slots without this item's entries,
            // integer-divided by the item's slot size. With 12 free slots and 4 slots per unit,
            // the count is held to at most 3.
            int placeCount = MyRegister != null ? MyRegister.GetPlaceCountWithoutIt(MySellObject) / MySellObject.UsedSlots() : 100000;
            count++;
            count = Mathf.RoundToInt(Mathf.Clamp(count, 0, placeCount));
            Count.text = count.ToString();
            MyRegister.ObjectsToBuy[MySellObject] = count;
        }
        else if (MyRegisterCar)
        {

            // On the car register path, increasing has no upper cap.
            count++;
            MyRegisterCar.ObjectsToBuy[MySellObject] = count;
        }
        RefreshPrice();
    }

    public void DecreaseCount()
    {
        if (MyRegister)
        {
            int placeCount = MyRegister != null ? MyRegister.GetPlaceCountWithoutIt(MySellObject) / MySellObject.UsedSlots() : 100000;
            count--;
            count = Mathf.RoundToInt(Mathf.Clamp(count, 0, placeCount));
            Count.text = count.ToString();
            MyRegister.ObjectsToBuy[MySellObject] = count;
        }
        else if (MyRegisterCar)
        {

            count--;
            // Floors the count at 0.
            count = Mathf.Clamp(count, 0, 1000000000);
            MyRegisterCar.ObjectsToBuy[MySellObject] = count;
        }
        RefreshPrice();
    }

    /// <summary>
    /// Removes the row from the owner's list and the item from the cart, passes the item to
    /// OnRemove, then destroys the row.
    /// </summary>
    public void Remove()
    {
        if (MyRegister)
        {
            MyRegister.Items.Remove(this);
            MyRegister.ObjectsToBuy.Remove(MySellObject);
        }
        else if (MyRegisterCar)
        {
            MyRegisterCar.ObjectsToBuy.Remove(MySellObject);
            MyRegisterCar.Items.Remove(this);
        }
        if (OnRemove != null)
        {
            OnRemove.Invoke(MySellObject);
        }
        Destroy(gameObject);
    }

    public void RefreshPrice()
    {
        // Line price is unit price times count times PricePct, rounded, so 150 × 3 × 1 gives 450.
        Price.text = Mathf.RoundToInt(MySellObject.MyDescriptor.Price * count  * PricePct).ToString();
        if (Slots)
        {
            Slots.text = (MySellObject.UsedSlots() * count).ToString();
        }
        if (MyRegister)
        {
            MyRegister.RefreshPriceAndSlots();
        }
        else if (MyRegisterCar)
        {
            MyRegisterCar.RefreshPrice();
        }
        if (Count)
        {
            Count.text = count.ToString();
        }
        Name.text = new LocalizationKey(MySellObject.MyDescriptor.ItemName).GetLocalized();
    }



}
