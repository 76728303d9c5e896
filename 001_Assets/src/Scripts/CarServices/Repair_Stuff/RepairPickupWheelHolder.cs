using VehiclePhysics;
using UnityEngine;

namespace GoldDigger
{
	/// <summary>
	/// Wheel slot that refuses changes while the wheel collider is grounded and shows a hint.
	/// Otherwise it swaps the collider radius: attaching restores WheelRadius, and detaching saves
	/// the current radius into WheelRadius and shrinks it to 0.14.
	/// </summary>
	public class RepairPickupWheelHolder : RepairHolder
	{
		public VPWheelCollider WheelCollider;

		public float WheelRadius;

		private float prevRadius;

		public override void AttachObject(GameObject obj)
		{
			Component component = ((Component)WheelCollider).GetComponent<WheelCollider>();
			if (((WheelCollider)component).isGrounded)
			{
				Singleton<HUD>.Instance.ShowHint("UI_REPAIR_PICKUP_WHEEL_ATACH_NO_CAR_JACK", 5f, string.Empty);
				return;
			}
			// The radius is set only after the base attach has run, so a refused attach leaves the
			// wheel unchanged.
			base.AttachObject(obj);
			WheelCollider.radius = WheelRadius;
			WheelCollider.UpdateWheelCollider(((Component)WheelCollider).GetComponent<WheelCollider>());
		}

		public override void DetachObject()
		{
			Component component = ((Component)WheelCollider).GetComponent<WheelCollider>();
			if (((WheelCollider)component).isGrounded)
			{
				Singleton<HUD>.Instance.ShowHint("UI_REPAIR_PICKUP_WHEEL_DETACH_NO_CAR_JACK", 5f, string.Empty);
				return;
			}
			base.DetachObject();
			// The radius is saved before shrinking, so a later attach restores the same size; for
			// example, 0.4 is saved and 0.14 is applied.
			WheelRadius = WheelCollider.radius;
			WheelCollider.radius = 0.14f;
			WheelCollider.UpdateWheelCollider(((Component)WheelCollider).GetComponent<WheelCollider>());
		}
	}
}
