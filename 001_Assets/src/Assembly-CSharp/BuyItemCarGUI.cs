/*
 * A purchase dialog that puts a chosen count of one sellable item into the car cash register's
 * cart. Show resets the count to 1, the plus and minus handlers change it and refresh the total,
 * and Submit passes item and count to CashCar, then goes back.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyItemCarGUI : BuyItemGUI
{
	public CashRegisterCarGUI CashCar;

	public GoldDigger.Depot MyDepot;

	public override void Show()
	{
		count = 1;
		Name.text = new LocalizationKey(MySell.MyDescriptor.ItemName).GetLocalized();
		Price.text = MySell.MyDescriptor.Price.ToString();
		base.Show();
		// Buy is disabled whenever MyDepot.FindObject finds this item; UpdateTexts repeats the
		// same check.
		bool flag = MyDepot.FindObject(MySell);
		Buy.interactable = !flag;
		if ((bool)Count)
		{
			Count.text = count.ToString();
		}
		if ((bool)CashCar)
		{
			ShopCartNum.text = CashCar.GetItemsCountInCart().ToString();
		}
	}

	public override void Submit()
	{
		CashCar.AddObjects(MySell, count);
		Back();
	}

	public override void Back()
	{
		base.Back();
	}

	public override void SetObject(SellableObject obj)
	{
		MySell = obj;
	}

	public override void IncreaseCount()
	{
		count++;
		Count.text = count.ToString();
		UpdateTexts();
	}

	public override void DecreaseCount()
	{
		count--;
		// Keeps the count between 0 and 10000; at 0, UpdateTexts disables Buy.
		count = Mathf.RoundToInt(Mathf.Clamp(count, 0, 10000));
		UpdateTexts();
	}

	public override void UpdateTexts()
	{
		if ((bool)Plus)
		{
			Plus.interactable = true;
		}
		if ((bool)Minus)
		{
			Minus.interactable = true;
		}
		Buy.interactable = count > 0 && !(bool)MyDepot.FindObject(MySell);
		// Total is count times unit price, e.g. 3 × 250 gives 750.
		TotalCost.text = (count * MySell.MyDescriptor.Price).ToString() + "<size=\"40\">$</size>";
		if ((bool)Count)
		{
			Count.text = count.ToString();
		}
	}
}
