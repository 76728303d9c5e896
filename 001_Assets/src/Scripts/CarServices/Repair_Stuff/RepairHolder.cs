/*
 * Slot that owns a permanently placed repair part (ObjectInHolder) and counts as filled while that
 * part's GameObject is active. Attaching hides the slot's own renderer, moves it to the Default
 * layer and forwards the call to the part. Detaching returns the slot to the Usable layer, spawns
 * a loose copy from HoldablePrefab that carries the part's wear, and hands it to the gravity gun.
 * Serialize stores the layer, trigger and renderer state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
	public class RepairHolder : Holder
	{
		protected Renderer _myRenderer;

		public GameObject MyRepairParent;

		public GameObject HoldablePrefab;

		public bool DeactivateTrigger = true;

		private IRepairParent _myRepairParent;

		public override void Awake()
		{
			base.Awake();
			_myRenderer = ((Component)this).GetComponent<Renderer>();
			if ((Object)_myRenderer == (Object)null)
			{
				// Falls back to the outlined mesh's renderer, so a slot without its own Renderer
				// must have OutlineData.
				_myRenderer = ((Component)this).GetComponent<OutlineData>().OutlinedMesh.GetComponent<Renderer>();
			}
			if ((bool)(Object)MyRepairParent)
			{
				_myRepairParent = MyRepairParent.GetComponent<IRepairParent>();
			}
		}

		public override void AttachObject(GameObject obj)
		{
			if (DeactivateTrigger)
			{
				MyTrigger.enabled = false;
			}
			((Component)this).gameObject.layer = LayerMask.NameToLayer("Default");
			_myRenderer.enabled = false;
			ExecuteOnAttach();
			// The part's Attach does the actual installing; RepairHoldable ignores it if the part
			// is already active or the types differ.
			ObjectInHolder.Attach(obj);
			PlayAttachSound();
		}

		public override bool IsEmpty()
		{
			return !((Component)ObjectInHolder).gameObject.activeSelf;
		}

		public override void DetachObject()
		{
			if (DeactivateTrigger)
			{
				MyTrigger.enabled = false;
			}
			((Component)this).gameObject.layer = LayerMask.NameToLayer("Usable");
			GameObject val = Object.Instantiate<GameObject>(HoldablePrefab, ((Component)ObjectInHolder).transform.position, ((Component)ObjectInHolder).transform.rotation);
			Collider component = val.GetComponent<Collider>();
			// The spawned copy starts with its collider disabled and goes straight into the
			// gravity gun.
			component.enabled = false;
			CheckAndRepair component2 = val.GetComponent<CheckAndRepair>();
			CheckAndRepair component3 = ((Component)ObjectInHolder).GetComponent<CheckAndRepair>();
			if ((Object)component3 != (Object)null && (Object)component2 != (Object)null)
			{
				// Durability and the scheduled destruction point move to the loose copy, so wear
				// survives removal; the copy is skipped if either object lacks CheckAndRepair.
				component2.Durability = component3.Durability;
				component2.RandomDestructionAt = component3.RandomDestructionAt;
			}
			Singleton<GravityGun>.Instance.PickObject(val);
			PlayDetachSound();
		}

		public override List<SaveSystem.XmlKey> Serialize()
		{
			List<SaveSystem.XmlKey> list = new List<SaveSystem.XmlKey>();
			list.Add(new SaveSystem.XmlKey("layer", ((Component)this).gameObject.layer));
			if ((Object)MyTrigger != (Object)null)
			{
				list.Add(new SaveSystem.XmlKey("MyTrigger.enabled", MyTrigger.enabled));
			}
			if ((Object)_myRenderer != (Object)null)
			{
				list.Add(new SaveSystem.XmlKey("_myRenderer.enabled", _myRenderer.enabled));
			}
			return list;
		}
	}
}
