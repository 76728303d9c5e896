/*
 * Drives a dump truck's dashboard: a row of load lights and a percentage from the truck's dirt
 * volumes, the shared engine gauges, and a bed tilt gauge. Init locates the DumpTruck once, and
 * UpdateOrbit reads it on each call.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace GoldDigger {
	public class DumpTruckOrbit : LoaderOrbit {
		public DumpTruck Truck;

		public OrbitComponents.Pointer Bed;

		public Text LoadText;
		public List<Image> LoadPoints;
		public override void UpdateOrbit(MachineController myController) {
			float currLoadNormalized = Truck.Digging._currDirtVolume / Truck.Digging._maxShovelVolume;

			// Point i lights when the load fraction exceeds i/Count. With 4 points and a 0.6 load,
			// the thresholds 0, 0.25 and 0.5 light the first three; an empty load lights none.
			for (int i = 0; i < LoadPoints.Count; i++) {
				if (currLoadNormalized > (float)i / LoadPoints.Count) {
					LoadPoints[i].gameObject.SetActive(true);
				} else {
					LoadPoints[i].gameObject.SetActive(false);
				}
			}

			// The percentage uses the total volume clamped to 0..100%, while the points use the
			// current volume unclamped.
			LoadText.text = Mathf.RoundToInt(Mathf.Clamp01(Truck.Digging._currShovelTotalVolume / Truck.Digging._maxShovelVolume) * 100).ToString() + "%";
			if (!myController.IsEngineStarted || myController.EngineStartedTime + myController.TimeToStartEngine > Time.realtimeSinceStartup) {
				Speed.SetSpeed(0f);
				RPM.SetProgress(0f);
				GearBox.UpdateGear(0);
				Handbrake.Set(myController.HandbrakeOn);
				Hydraulic.Set(true);
				Lights.Set(myController.Lights);
				CheckEngine.Set((myController.EngineStartedTime + myController.TimeToStartEngine > Time.realtimeSinceStartup) ? 2 : 1);
				Fuel.UpdateFuelState(-1);
				Fuel.SetValue(-1);
				Bed.SetProgress(0);
			} else {
				Speed.SetSpeed(myController.GetVelocity());
				// RPM is scaled against 6000 for this machine.
				RPM.SetProgress(myController.GetEngineRPM() / 6000f);
				GearBox.Update(myController);
				Handbrake.Set(myController.HandbrakeOn);
				Hydraulic.Set(myController.DifferentialOn);
				Lights.Set(myController.Lights);
				CheckEngine.Set(myController.Repair.EngineStopDestroyed ? 1 : 0);
				Fuel.SetValue(myController.Fuel);
				float angle = Truck.Bed.transform.localEulerAngles.x;
				// localEulerAngles lies in 0..360, so tilts past 180 become negative: 330 becomes
				// -30, which is about 0.55 of the 0 to -55 range.
				if (angle > 180) {
					angle %= 360;
					angle -= 360;
				}
				Bed.SetProgress(Mathf.InverseLerp(0, -55, angle));
			}
		}

		public override void Init(MachineController myController) {
			// Calls BaseInit rather than the inherited Init, then finds the truck that the update
			// reads.
			base.BaseInit(myController);
			Truck = myController.GetComponent<DumpTruck>();
		}
	}

}
