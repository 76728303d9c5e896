/*
 * Repair part whose installed state is simply whether its GameObject is active. Attach activates
 * it, copies the durability of the loose part being inserted, destroys that loose object and turns
 * the collider into a trigger. Detach reverses this through the holder and deactivates the part.
 * Serialize saves the active flag and both collider flags.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
	public class RepairHoldable : Holdable
	{
		private ObjectsGroupToRepair _repairParent;

		private Rigidbody _myRigidbody;

		private Collider _myCol;

		private CheckAndRepair _myCheckAndRepair;

		private void Awake()
		{
			_myCol = GetComponent<Collider>();
			_myCheckAndRepair = GetComponent<CheckAndRepair>();
		}

		public override void Attach(GameObject obj)
		{
			// Ignored when the part is already installed or when the inserted Holdable has a
			// different Type. obj must carry a Holdable.
			if (!IsAttached() && !(obj.GetComponent<Holdable>().Type != Type))
			{
				((Component)this).gameObject.SetActive(true);
				// The object is dropped from the gravity gun before it is destroyed below.
				Singleton<GravityGun>.Instance.DropObject(false);
				if ((bool)(Object)_myCheckAndRepair)
				{
					CheckAndRepair component = obj.GetComponent<CheckAndRepair>();
					if ((bool)(Object)component)
					{
						_myCheckAndRepair.Durability = component.Durability;
					}
					else
					{
						Debug.LogWarning("otherCheck missing.");
					}
				}
				Object.Destroy((Object)obj);
				_myCol.isTrigger = true;
				((Component)this).gameObject.SendMessage("OnAttachEnd", SendMessageOptions.DontRequireReceiver);
			}
		}

		public override bool IsAttached()
		{
			return ((Component)this).gameObject.activeSelf;
		}

		public override void Droped()
		{
			_myCol.enabled = true;
		}

		public override void Picked()
		{
			_myCol.enabled = false;
		}

		public override void Detach()
		{
			// Nothing happens without a holder, because the holder's DetachObject does the removal
			// work.
			if (!((Object)(object)MyHolder == (Object)null))
			{
				_myCol.isTrigger = false;
				MyHolder.DetachObject();
				((Component)this).gameObject.SendMessage("OnDetachEnd");
				((Component)this).gameObject.SetActive(false);
			}
		}

		public override List<SaveSystem.XmlKey> Serialize()
		{
			List<SaveSystem.XmlKey> list = new List<SaveSystem.XmlKey>();
			// The active flag is the installed state that IsAttached reports.
			list.Add(new SaveSystem.XmlKey("activeSelf", ((Component)this).gameObject.activeSelf));
			if ((Object)_myCol != (Object)null)
			{
				list.Add(new SaveSystem.XmlKey("_myCol.enabled", _myCol.enabled));
				list.Add(new SaveSystem.XmlKey("_myCol.isTrigger", _myCol.isTrigger));
			}
			return list;
		}
	}
}
