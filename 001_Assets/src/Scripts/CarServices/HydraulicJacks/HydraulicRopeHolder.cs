/*
 * Rope holder that, when an object is attached while it is empty, hides itself, activates and
 * turns the screw component, and, if the rope check passes and the object belongs to a Hook_Rope,
 * copies that hook's lifetime onto the repair rope, destroys the loose hook and regenerates the
 * rope.
 */
using UnityEngine;

namespace GoldDigger
{
	public class HydraulicRopeHolder : ShovelRopeHolder
	{
		public RopeWrenchScrewComponent Screw;

		public RopeDestroyableRepairParent Rope;

		public CheckAndRepair RepairObject;

		public override void AttachObject(GameObject obj)
		{
			// When the holder is already occupied, a second attach is only logged and has no other
			// effect.
			if ((Object)ObjectInHolder != (Object)null)
			{
				Debug.Log("wtf?");
			}
			else
			{
				base.AttachObject(obj);
				((Component)Screw).gameObject.SetActive(true);
				((Component)this).gameObject.SetActive(false);
				Screw.Screw();
				if (Rope.CheckRope() && (Object)obj.GetComponentInParent<Hook_Rope>() != (Object)null)
				{
					Hook_Rope componentInParent = obj.GetComponentInParent<Hook_Rope>();
					CheckAndRepair component = componentInParent.FixedHoldable.GetComponent<CheckAndRepair>();
					if ((Object)component != (Object)null)
					{
						((Component)Rope.Rope).GetComponent<CheckAndRepair>().SetCurrLifetime(component.CurrLifetime);
						Debug.Log("wszystko ok... :)");
					}
					else
					{
						Debug.LogError("dupa!" + ((Object)obj).name + " " + obj.transform.parent);
					}
					Object.Destroy((Object)((Component)obj.GetComponentInParent<Hook_Rope>()).gameObject);
					((Component)Rope).GetComponentInChildren<UltimateRope>().Regenerate(true);
				}
			}
		}

		/// <summary>
		/// Only clears the reference and does not call the base DetachObject, so the screw and
		/// holder activation stay as they were.
		/// </summary>
		public override void DetachObject()
		{
			ObjectInHolder = null;
		}
	}
}
