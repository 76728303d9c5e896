/*
 * Opens the pre-buy panel when this object's outline turns on and closes it when it turns off;
 * before opening, both buy panels get the sellable prefab.
 */
using UnityEngine;

public class BuyableObject : MonoBehaviour
{
	public BuyItemGUI BuyItem;
	public PreBuyItemGUI PreBuyItem;
	public SellableObject SellPrefab;
	
	public void Awake ()
	{
		var outline = GetComponent<OutlineData>();
		outline.OnOutlineChange += OutlineChange;
	}
	
	public void OutlineChange (bool changeTo)
	{
		if (changeTo)
			Show ();
		else
			Back ();
	}
	
	public void Show ()
	{
		BuyItem.SetObject (SellPrefab);
		PreBuyItem.SetObject (SellPrefab);
		PreBuyItem.Show ();
	}
	
	public void Back ()
	{
		PreBuyItem.Back ();
	}
}
