/*
 * Shop data for one purchasable item: its prefab, name, description, image, category, spawn point
 * and a price that can be tuned on the balance sheet.
 */
using UnityEngine;
using System.Xml.Serialization;
using SaveSystem;

[System.Serializable]
[BalanceSheet]
public class ItemDescriptor {
	[BalanceSheetPropertyDrawerKey]	
	[XmlIgnore]
	public string pricePropertyDrawerKey;

	public GameObject ItemPrefab;
	public string ItemName;
	public string ItemDescription;
	public Sprite image;
	
	[BalanceSheet]
	public int price;
	
	public Transform SpawningPoint;
	public EItemCategory ItemCategory;
	public float WorkerPreformance = 0.1f;

	/// <summary>
	/// When the OPTIONS_ONE_PROMO setting equals 1, every item costs 1. Otherwise the balance-sheet
	/// price field is returned.
	/// </summary>
	public int Price
    {
		get
        {
            var settings = SaveManager.GetSettingsData();
            if(settings.HasKey("OPTIONS_ONE_PROMO") && settings.GetInt("OPTIONS_ONE_PROMO") == 1 )
                return 1;
			return price;
		}
    }	
	
	public enum EItemCategory
	{
		MACHINE = 1,
		TOOLS = 2,		
		BLUEPRINT = 3,
		PARTS = 4,
	}
}
