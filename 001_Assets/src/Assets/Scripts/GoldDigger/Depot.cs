/*
 * Keeps a list of drop-off places and finds a free one of the wanted type when an object is
 * teleported into the depot. SetDepots fills the list, and SetArea then passes the streamed area
 * to each listed place, so SetArea must come after SetDepots. During the search, the area's
 * gameplay objects are activated so the places' overlap checks can see them. They are hidden again
 * if the area isn't loaded.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
	public class Depot : MonoBehaviour
	{
		protected AreaStreamer _area;
		
		public List<DepotPlace> DepotPlaces = new List<DepotPlace>();
		/// <summary>
		/// Shared by all depots, so generated names depend on the order in which SetDepots runs.
		/// </summary>
		public static int depotId = 0;
		public string DepotName = string.Empty;
		
	    public virtual void SetDepots()
	    {
			if (string.IsNullOrEmpty(DepotName) || DepotName.Length == 0)
			{
				DepotName = "magazyn_" + depotId;
				depotId++;
			}
			DepotPlaces.Clear();
			// Inactive children are searched, but only those whose own object is active are kept.
			DepotPlaces.AddRange(GetComponentsInChildren<DepotPlace>(true).Where(d => d.gameObject.activeSelf));
	    }

	    public virtual DepotPlace GetFirstPlace(DepotPlace.DepotType type, bool setobjectactive = false)
	    {
			if (_area)
			{
				_area.GameplayObjects.gameObject.SetActive(true);
			}
			foreach (var place in DepotPlaces)
			{
				if (place.Type == type && place.GetIsEmpty(setobjectactive))
				{
					if (_area && !_area.loaded)
					{
						_area.GameplayObjects.gameObject.SetActive(false);
					}
                    return place;
				}
			}
			if (_area && !_area.loaded)
			{
				_area.GameplayObjects.gameObject.SetActive(false);
			}
			// For machines and wash plants with no free place, the first place of that type that
			// holds no object of its own type is returned. Its occupants are first teleported
			// elsewhere.
			if (type == DepotPlace.DepotType.AllMachines || type == DepotPlace.DepotType.Washplant)
			{
				foreach (var place in DepotPlaces)
				{
					if (place.Type == type)
					{
						var objects = place.GetObjectsInDepotPlace();
						var found = false;
						foreach (var o in objects)
						{
							if (o.GetDepotType() == place.Type)
							{
								found = true;
								break;
							}
						}
						if (found) continue;
						foreach (var o in objects)
						{
							Teleport(o);
						}
						
						return place;
					}
				}
			}
            return null;
	    }

	    internal void SetArea(AreaStreamer area)
	    {
	        if (area.GameplayObjects == null)
	            return;

	        _area = area;
            foreach (var t in DepotPlaces)
		    {
                t.Area = area;
		    }
	    }

	    public virtual bool Teleport(SellableObject obj, bool setActive = false)
	    {
			var place = GetFirstPlace(obj.GetDepotType(), setActive);
			if (place)
			{
                place.TransportGameObject (obj.gameObject, obj.SpawnOffsetRotation, obj.SpawnOffset, setActive);
				return true;
			}
			return false;
	    }
	
	    public virtual void ClearPlace ()
	    {
			
	    }
	    
	    public virtual bool FindObject (SellableObject sel)
	    {
			foreach (var d in DepotPlaces)
			{
				// Matches by descriptor item name, so any object with the same name counts, not
				// only this instance.
				if (d.GetObjectsInDepotPlace ().Exists(p => p.MyDescriptor.ItemName == sel.MyDescriptor.ItemName))
					return true;
			}
			return false;
	    }
	}
}
