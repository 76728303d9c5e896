/*
 * Drives an excavator's dashboard on each update: shared engine gauges, two track levers mixed
 * from the drive axes, and two joystick graphics echoing the machine axes. The joystick mapping
 * follows the control layout saved in settings: the dig layout in Operator steering mode and the
 * ride layout otherwise. With the engine off or starting, everything rests at zero, and check
 * engine shows 2 while starting and 1 when off.
 */
using UnityEngine;
using SaveSystem;

namespace GoldDigger {
	public class ExcavatorOrbit : MachineOrbit {
		public OrbitComponents.Speed Speed;
		public OrbitComponents.Pointer RPM;
		public OrbitComponents.Icon Handbrake;
		public OrbitComponents.Icon Hydraulic;
		public OrbitComponents.Lights Lights;
		public OrbitComponents.Lights CheckEngine;
		public OrbitComponents.Fuel Fuel;
		public OrbitComponents.Gear GearBox;
		public OrbitComponents.Joystick Left;
		public OrbitComponents.Joystick Right;

		public OrbitComponents.Joystick AccLeft;
		public OrbitComponents.Joystick AccRight;

		public override void UpdateOrbit(MachineController myController) {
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
				AccLeft.SetTransformY(0);
				AccRight.SetTransformY(0);
				Left.SetTransform(0f, 0f);
				Right.SetTransform(0f, 0f);
			} else {
				Speed.SetSpeed(myController.GetVelocity());
				RPM.SetProgress(myController.GetEngineRPM() / 3000f);
				GearBox.Update(myController);
				Handbrake.Set(myController.HandbrakeOn);
				Hydraulic.Set(myController.Repair.EngineStopDestroyed);
				Lights.Set(myController.Lights);
				CheckEngine.Set(myController.Repair.EngineStopDestroyed ? 1 : 0);
				Fuel.SetValue(myController.Fuel);
				float verFloat = InputManager.GetAxis("Vertical");
				float horFloat = InputManager.GetAxis("Horizontal");

				// The left track gets vertical plus horizontal and the right gets vertical minus
				// horizontal, each clamped to -1..1.
				AccLeft.SetTransformY(Mathf.Clamp(verFloat + horFloat, -1f, 1f));
				AccRight.SetTransformY(Mathf.Clamp(verFloat - horFloat, -1f, 1f));
				// Settings are read on every update, so a layout change shows at once.
				SaveData data = SaveSystem.SaveManager.GetSettingsData();
				// && binds before ||, so the ride key counts only outside Operator mode and the
				// dig key only inside it.
				if (data.HasKey("ShovelRideCurrentLayout") && myController.MySteeringMode != SteeringMode.Operator || data.HasKey("ShovelDigCurrentLayout") && myController.MySteeringMode == SteeringMode.Operator) {
					// Default passes axes 3/1 and 4/2 unchanged, A inverts axis 1 on the left, and
					// B swaps axes 1 and 2 between the sticks with axis 1 inverted.
					switch (myController.MySteeringMode == SteeringMode.Operator ? data.GetString("ShovelDigCurrentLayout") : data.GetString("ShovelRideCurrentLayout")) {
						case "Default":
							Left.SetTransform(InputManager.GetAxis("Machine Axis 3"), InputManager.GetAxis("Machine Axis 1"));
							Right.SetTransform(InputManager.GetAxis("Machine Axis 4"), InputManager.GetAxis("Machine Axis 2"));
							break;
						case "A":
							Left.SetTransform(InputManager.GetAxis("Machine Axis 3"), InputManager.GetAxis("Machine Axis 1") * -1);
							Right.SetTransform(InputManager.GetAxis("Machine Axis 4"), InputManager.GetAxis("Machine Axis 2"));
							break;
						case "B":
							Left.SetTransform(InputManager.GetAxis("Machine Axis 3"), InputManager.GetAxis("Machine Axis 2"));
							Right.SetTransform(InputManager.GetAxis("Machine Axis 4"), InputManager.GetAxis("Machine Axis 1") * -1);
							break;
						// An unrecognised layout name leaves both joystick graphics at their last
						// values.
						default:
							break;
					}
				} else {
					// Without a saved layout, axes 1 and 4 are inverted.
					Left.SetTransform(InputManager.GetAxis("Machine Axis 3"), InputManager.GetAxis("Machine Axis 1") * -1);
					Right.SetTransform(InputManager.GetAxis("Machine Axis 4") * -1, InputManager.GetAxis("Machine Axis 2"));
				}
			}
		}


		public override void Init(MachineController myController) {
			base.Init(myController);
		}
	}

}
