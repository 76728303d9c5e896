/*
 * Describes a buyable item: its transport cost, spawn offset, measured bounds and DLC
 * availability. It also decides which depot the item belongs in and how many storage slots it
 * uses, with machines and trailers detected from sibling components and from name matches against
 * the laptop's catalogue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GoldDigger;
using SaveSystem;
using UnityEngine;
using System.Xml.Serialization;
using GoldDiggerS;

[BalanceSheet]
public class SellableObject : MonoBehaviour
{
    [BalanceSheetPropertyDrawerKey] [XmlIgnore] public string TransportCostPropertyDrawerKey;

    [Serializable]
    public class DLC
    {
        public uint AppId;

        public bool UserHasDLC()
        {
            GoldDiggerS.SaveManager.CheckDLC();
            return false;
        }
    }

    public string OrginalPrefabName;

    public ItemDescriptor MyDescriptor;

	[BalanceSheet]
    public int TransportCost = 1000;

    public Vector3 SpawnOffset;
    public Quaternion SpawnOffsetRotation;
    public Bounds MyBounds;
    public int AvailableSeason = 1;

    MachineController MyMachineC;
    Trailer MyTrailer;
    public List<DLC> AvailableInDLC;

    void Awake()
    {
        MyMachineC = GetComponent<MachineController>();
        MyTrailer = GetComponent<Trailer>();
    }
    public void SavePos()
    {
        SpawnOffset = transform.localPosition;
        SpawnOffsetRotation = transform.localRotation;
    }

    /// <summary>
    /// Matches when this item's prefab name contains the prefab name of any laptop machine.
    /// </summary>
    public bool IsBigMachine()
    {
        if (Singleton<LaptopGlobalManager>.Instance.Machines.Any((BuyablePart p) => MyDescriptor.ItemPrefab.gameObject.name.Contains(p.PartPrefab.gameObject.name)))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Machines, trailers and big machines go to the machine depot. Other items are matched by name
    /// against the laptop's tools and sized by their renderers: an extents magnitude below 1.05
    /// gives AllItems, anything larger gives BigItems. Any exception, including a tool with no
    /// match, falls back to AllItems.
    /// </summary>
    public DepotPlace.DepotType GetDepotType()
    {
        if (MyMachineC || MyTrailer || IsBigMachine())
        {
            return DepotPlace.DepotType.AllMachines;
        }

        try
        {
            GameObject itemPrefab = Singleton<LaptopGlobalManager>.Instance.Tools.FirstOrDefault((BuyablePart p) => MyDescriptor.ItemPrefab.gameObject.name.Contains(p.PartPrefab.gameObject.name)).PartPrefab;
            Bounds itemPrefabBounds = new Bounds(itemPrefab.transform.position, Vector3.zero);
            foreach (var meshR in itemPrefab.GetComponentsInChildren<MeshRenderer>())
            {
                itemPrefabBounds.Encapsulate(meshR.bounds);
            }

            if (itemPrefabBounds.extents.magnitude < 1.05f)
            {
                return DepotPlace.DepotType.AllItems;
            }
            return DepotPlace.DepotType.BigItems;
        }
        catch (System.Exception)
        {
            return DepotPlace.DepotType.AllItems;
        }
    }

    public void GenerateBounds()
    {
        MyBounds = GetBounds(MyDescriptor.ItemPrefab ? MyDescriptor.ItemPrefab : gameObject);
    }

    /// <summary>
    /// Starts from a zero-size box at the object's position, so the pivot is always inside; with no
    /// renderers the result is just that point.
    /// </summary>
    public Bounds GetBounds(GameObject obj)
    {
        Bounds result = new Bounds(obj.transform.position, Vector3.zero);

        foreach (var meshR in obj.GetComponentsInChildren<MeshRenderer>())
        {
            result.Encapsulate(meshR.bounds);
        }
        return result;
    }

    /// <summary>
    /// A trailer takes one slot; other items take one slot per started 0.25 of their largest
    /// dimension, e.g. 1.1 gives 5. Reads MyBounds, so GenerateBounds must have run first.
    /// </summary>
    public int UsedSlots()
    {
        return IsTrailer() ? 1 : Mathf.CeilToInt(Mathf.Max(MyBounds.size.x, MyBounds.size.y, MyBounds.size.z) / 0.25f);
    }

    public bool IsTrailer()
    {
        return GetComponent<Trailer>() != null;
    }

    /// <summary>
    /// True when no DLC is listed, or when any listed DLC reports ownership.
    /// </summary>
    public bool IsAvailableDLC()
    {
        if(AvailableInDLC.Count > 0)
        {
            if(AvailableInDLC.Exists(p => p.UserHasDLC()))
            {
                return true;
            } 
        }
        if(AvailableInDLC.Count == 0)
        {
            return true;
        }
        return false;
    }
}
