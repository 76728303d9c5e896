/*
 * Wheel repair part that lets attach and detach go through only while the holder's wheel collider
 * is not grounded; otherwise it shows the matching no-car-jack hint and changes nothing.
 */
using UnityEngine;

namespace GoldDigger
{
	public class RepairHoldablePickupWheel : RepairHoldable
	{
		public override void Detach()
		{
			if ((Object)(object)MyHolder == (Object)null)
			{
				return;
			}
			// Holder and wheel lookups run before the grounded test; MyHolder must carry a
			// RepairPickupWheelHolder.
			Component component = ((Component)MyHolder).GetComponent<RepairPickupWheelHolder>().WheelCollider;
			component = component.GetComponent<WheelCollider>();
			if (!((WheelCollider)component).isGrounded)
			{
				base.Detach();
			}
			else
			{
				Singleton<HUD>.Instance.ShowHint("UI_REPAIR_PICKUP_WHEEL_DETACH_NO_CAR_JACK", 5f, string.Empty);
			}
		}

		public override void Attach(GameObject obj)
		{
			// Here MyHolder must already be set, and its object must carry a
			// RepairPickupWheelHolder.
			Component component = ((Component)MyHolder).GetComponent<RepairPickupWheelHolder>().WheelCollider;
			component = component.GetComponent<WheelCollider>();
			if (!((WheelCollider)component).isGrounded)
			{
				base.Attach(obj);
			}
			else
			{
				Singleton<HUD>.Instance.ShowHint("UI_REPAIR_PICKUP_WHEEL_ATACH_NO_CAR_JACK", 5f, string.Empty);
			}
		}
	}
}
