/*
 * Limits each vehicle to one attached car jack and refuses jacks that are still raised. IsEmpty
 * scans every CarJackHolder under the same vehicle. It uses BaseIsEmpty for the per-holder check,
 * so the scan doesn't rerun this override on each sibling.
 */
using UnityEngine;
using VehiclePhysics;

namespace GoldDigger
{
	public class CarJackHolder : Holder
	{
		public CheckAndRepair Wheel;
		public VPWheelCollider WheelCollider;
		public float JackHeight = 0.415f;
		
		public override void AttachObject (GameObject obj)
		{
			if (IsEmpty ())
			{
				var carjack = obj.GetComponent<CarJack> ();
				
				if (carjack.InterpolateProgress < 0.1f)
					base.AttachObject (obj);
				else
					Singleton<HUD>.Instance.ShowHint ("UI_LIFT_DOWN_CAR_JACK", 5);
			}
		}
		
		public override bool IsEmpty ()
		{
			var veh = GetComponentInParent<VehicleBase> ();
			foreach (var car in veh.GetComponentsInChildren<CarJackHolder>())
			{
				if (!car.BaseIsEmpty ())
				{
					return false;
				}
			}
			return base.IsEmpty ();
		}
		
		public bool BaseIsEmpty ()
		{
			return base.IsEmpty ();
		}
	}
}
