/*
 * Drives a dozer's dashboard gauges from its MachineController on each update. Init finds either
 * the ripper and shovel joints or the drill on the machine. UpdateOrbit shows resting values while
 * the engine is off or starting, and live values once it runs, including track levers mixed from
 * the drive input.
 */
using UnityEngine;

namespace GoldDigger {
	public class DozerOrbit : MachineOrbit {
		public AnimRipper2 AnimRiper;
		public OrbitComponents.Speed Speed;
		public OrbitComponents.Pointer RPM;
		public OrbitComponents.Icon Handbrake;
		public OrbitComponents.Icon Hydraulic;
		public OrbitComponents.Lights Lights;
		public OrbitComponents.Lights CheckEngine;
		public OrbitComponents.Fuel Fuel;
		public OrbitComponents.Gear GearBox;
		public OrbitComponents.Pointer Shovel;
		public OrbitComponents.Pointer Riper;
		public OrbitComponents.Joystick LeftTrack;

		public OrbitComponents.Joystick RightTrack;

		public OrbitComponents.Joystick Deep;
		public Backhoe ShovelJoint;

		public bool IsDrill;
		private DrillController _drill;

		public override void UpdateOrbit(MachineController myController) {
			// While the engine is off or still within TimeToStartEngine, gauges rest at zero, fuel
			// gets -1, and check engine shows 2 while starting and 1 when off.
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
				Riper.SetProgress(0);
				Shovel.SetProgress(0);
				LeftTrack.SetTransformY(0);
				RightTrack.SetTransformY(0);
			} else {
				Speed.SetSpeed(myController.GetVelocity());
				// RPM is scaled against 3000, so 1500 rpm fills half the gauge.
				RPM.SetProgress(myController.GetEngineRPM() / 3000f);
				GearBox.Update(myController);
				Handbrake.Set(myController.HandbrakeOn);
				Hydraulic.Set(myController.Repair.EngineStopDestroyed);
				Lights.Set(myController.Lights);
				CheckEngine.Set(myController.Repair.EngineStopDestroyed ? 1 : 0);
				Fuel.SetValue(myController.Fuel);
				if (AnimRiper) {
					Riper.SetProgress(1 - AnimRiper.CurrentProgress);
					// A shovel angle of 2 maps to 1 and -15 maps to 0; -6.5 gives 0.5.
					Shovel.SetProgress(1 - Mathf.InverseLerp(2, -15, ShovelJoint._angle));
				}

				// Runs after the ripper block, so on a drill machine the shovel gauge shows the
				// piston offset.
				if (_drill != null) {
					Deep.SetTransformY(_drill.GetNormalizedDrillPos());
					Shovel.SetProgress(1 - _drill._PistonOffset);
				}


				float verFloat = InputManager.GetAxis("Vertical");
				float horFloat = InputManager.GetAxis("Horizontal");
				// Tank-style mix, clamped: vertical 1 with horizontal 0.5 gives left 1 (from 1.5)
				// and right 0.5.
				LeftTrack.SetTransformY(Mathf.Clamp(verFloat + horFloat, -1f, 1f));
				RightTrack.SetTransformY(Mathf.Clamp(verFloat - horFloat, -1f, 1f));
			}
		}


		public override void Init(MachineController myController) {
			base.Init(myController);
			// A D6H uses arm 1 as the ripper and arm 0 as the shovel. Otherwise the drill variant
			// supplies the drill, and with neither only the shared gauges update.
			Doozer_D6H machine = myController.GetComponent<Doozer_D6H>();
			if (machine) {
				AnimRiper = machine.ControledJoints.Arms[1].Arm.GetComponent<AnimRipper2>();
				ShovelJoint = machine.ControledJoints.Arms[0];
			} else {
				Doozer_D6H_Drill drill = myController.GetComponent<Doozer_D6H_Drill>();
				if (drill) {
					_drill = drill.Drill;

				}
			}
		}
	}

}
