/*
 * Drives a dump truck that steers its front and back wheels in opposite directions. MachineMove
 * turns throttle, brake and steering into steering joint speeds and limits, a centre of mass that
 * shifts with the load, a sideways correction of the body, and integer values written into the
 * vehicle controller's input channel, optionally passed on to a back vehicle. Update tilts the bed
 * trunk to follow the bed and shows a fill indicator while nobody controls the truck. Control
 * schemes for the "MoxyRide" map are built per device and rebuilt when the controller or player
 * state changes; after loading, the dirt restores itself.
 */
using static EnterVehicleController;
using System.Collections.Generic;
using Rewired;
using Settings;
using UnityEngine;
using VehiclePhysics;

namespace GoldDigger
{
	public class DumpTruck : Ladowarka
	{
		public DumpTruckDirt Dirt;

		public Transform BedTrunk;

		public Transform Bed;

		public Indicator DirtPlane;

		public override void Update()
		{
			base.Update();
			// The trunk takes the bed's x angle, offset by -90 degrees on z.
			BedTrunk.localRotation = Quaternion.Euler(0f, -90f, -90f + Bed.localRotation.eulerAngles.x);
			if (!IsControlled() && (bool)DirtPlane)
			{
				DirtPlane.gameObject.SetActive(true);
				DirtPlane.SetState(Indicator.State.Green);
				// The fill shown is the current shovel volume over the maximum, so 6 of 12 shows
				// 0.5.
				DirtPlane.SetPerc(Digging._currShovelTotalVolume / Digging._maxShovelVolume);
			}
			else if ((bool)DirtPlane)
			{
				DirtPlane.gameObject.SetActive(false);
			}
		}

		public override void Awake()
		{
			if (Type == MachineType.None)
			{
				Type = MachineType.Moxy;
			}
			base.Awake();
		}

		protected override void MachineMove(float accelerate, float steer)
		{
			// Channel 0 holds the input values written below, and channel 1 holds the state.
			// state[0] is speed in thousandths, so 12500 reads as 12.5.
			int[] input = MyVehicleController.data.Get(0);
			int[] state = MyVehicleController.data.Get(1);
			float speed = (float)state[0] / 1000f;
			float steerSpeed = 0f;
			float maxReturnSpeed = SteerSpeed * SteeringToSpeed.Evaluate(Mathf.Abs(speed) / 5f);
			if (!HandbrakeOn)
			{
				// With steering input, the joint turns at SteerSpeed × steer. Without input while
				// moving, it is driven back toward centre at a clamped speed: an angle of 10 with
				// a maximum of 3 gives -3. With the handbrake on, the steering freezes.
				if (steer != 0f)
				{
					steerSpeed = SteerSpeed * steer;
				}
				else if (Mathf.Abs(speed) > 0f)
				{
					steerSpeed = Mathf.Clamp(0f - SteeringJoint.Angle, 0f - maxReturnSpeed, maxReturnSpeed);
				}
			}
			else
			{
				steerSpeed = 0f;
			}
			Debug1 = speed;
			// Wheel positions are recorded before the body shift so that their translation
			// velocity can be computed afterwards.
			for (int i = 0; i < _oldWheelPos.Length; i++)
			{
				_oldWheelPos[i] = MyVehicleController.wheelState[i].wheelCol.transform.position;
			}
			// The steering range shrinks with speed: a curve value of 0.4 limits both joints to
			// ±0.6 × DefaultMaxSteerAngle.
			float steerFactor = 1f - SteeringToSpeed.Evaluate(Mathf.Abs(speed) / 50f);
			SteeringJoint.Min = (0f - DefaultMaxSteerAngle) * steerFactor;
			SteeringJoint.Max = DefaultMaxSteerAngle * steerFactor;
			SteeringJoint.TargetSpeed = steerSpeed;
			WheelAxle.localRotation = Quaternion.Euler(0f, SteeringJoint.Angle, 0f);
			BackSteeringJoint.Min = (0f - DefaultMaxSteerAngle) * steerFactor;
			BackSteeringJoint.Max = DefaultMaxSteerAngle * steerFactor;
			// The back joint gets the opposite speed, so the rear wheels counter-steer.
			BackSteeringJoint.TargetSpeed = 0f - steerSpeed;
			BackWheelAxle.localRotation = Quaternion.Euler(0f, BackSteeringJoint.Angle, 0f);
			// The back axle's weight grows with the load. At volume 0 the centre is the midpoint;
			// at volume 2 it is (F + 2B) / 3, two thirds of the way toward the back.
			Vector3 position = (FrontAxlePivot.position * 1f + BackAxlePivot.position * (1f + Dirt.Volume * 0.5f)) / (2f + Dirt.Volume * 0.5f);
			MyVehicleController.centerOfMass.position = position;
			float frontOffset = Mathf.Sin(SteeringJoint.Angle * ((float)System.Math.PI / 180f)) * _frontMag;
			float backOffset = Mathf.Sin((0f - BackSteeringJoint.Angle) * ((float)System.Math.PI / 180f)) * _backMag;
			float offset = (frontOffset + backOffset) / 2f;
			// Only the change since the last call moves the body. For example, an offset rising
			// from 0.1 to 0.15 shifts the body 0.05 along -right, and _oldDist keeps the new
			// value.
			float d = offset - _oldDist;
			MyRigidbody.MovePosition(MyRigidbody.position - MyRigidbody.transform.right * d);
			_oldDist = offset;
			for (int j = 0; j < _oldWheelPos.Length; j++)
			{
				MyVehicleController.wheelState[j].wheelVelocityFromTranslation = (MyVehicleController.wheelState[j].wheelCol.transform.position - _oldWheelPos[j]) / Time.fixedDeltaTime;
			}
			Vector3 targetAngularVelocity = new Vector3(0f, steer * SteerSpeed, 0f);
			if ((bool)CSteeringJoint)
			{
				CSteeringJoint.targetAngularVelocity = targetAngularVelocity;
			}
			// With manual gears, throttle above 0.1 while rolling backward faster than 0.5 (with
			// state[11] ≥ 0) becomes braking. With auto gears near standstill, the brake sets
			// input[5] to -1 and acts as throttle, while throttle sets input[5] to 1.
			if (!AutoGears)
			{
				if (Accelerate > 0.1f && speed < -0.5f && state[11] >= 0)
				{
					Brake = Mathf.Max(Accelerate, Brake);
					Accelerate = 0f;
				}
			}
			else if (Accelerate > 0f && speed < -0.5f)
			{
				Brake = Mathf.Max(Accelerate, Brake);
				Accelerate = 0f;
			}
			else if (speed < 0.5f)
			{
				if (Brake > 0f)
				{
					if (input[5] > -1)
					{
						input[5] = -1;
					}
					Accelerate = Mathf.Max(Accelerate, Brake);
					Brake = 0f;
				}
				else if (Accelerate > 0f && input[5] < 1)
				{
					input[5] = 1;
				}
			}
			if (Accelerate == 0f && SmallBrakeOnIdle && Brake == 0f)
			{
				// With no pedal pressed, a light 0.1 brake holds the truck when SmallBrakeOnIdle
				// is set.
				Brake = 0.1f;
			}
			// Yaw above 180 is mapped to a negative angle. For example, 350 becomes -10, and with
			// a limit of 30 that gives InverseLerp = 1/3, so Steer is -1/3.
			Steer = Mathf.InverseLerp(0f - DefaultMaxSteerAngle, DefaultMaxSteerAngle, (WheelAxle.localRotation.eulerAngles.y > 180f) ? (WheelAxle.localRotation.eulerAngles.y - 360f) : WheelAxle.localRotation.eulerAngles.y) * 2f - 1f;
			// The pedals are scaled to integers from 0 to 10000, and the handbrake is either 0 or
			// 10000.
			input[1] = (int)(Accelerate * 10000f);
			input[2] = (int)(Brake * 10000f);
			input[3] = (int)((HandbrakeOn ? 1 : 0) * 10000);
			if ((bool)VehicleBack)
			{
				int[] backInput = VehicleBack.data.Get(0);
				// When the raw accelerate is negative and there is no brake, the back vehicle
				// receives a full copy of the input. Otherwise its throttle, brake and input[5]
				// are zeroed.
				if (accelerate < 0f && Brake == 0f)
				{
					System.Array.Copy(input, backInput, input.Length);
					return;
				}
				backInput[2] = 0;
				backInput[1] = 0;
				backInput[5] = 0;
			}
		}

		/// <summary>
		/// The keyboard flag is inverted into isPad. The shared static lists are cleared and
		/// refilled with one scheme, and the map name is set for the build and then reset.
		/// </summary>
		public static List<ControlScheme> GetAllControlSchemesDumpTruck(bool keyboard = true)
		{
			if (keyboard)
			{
				MyControlSchemesStaticKeyboard.Clear();
				InputManager.Instance.CurrentMapName = "MoxyRide";
				MyControlSchemesStaticKeyboard.Add(StaticGetAllControlSchemesDumpTruck(!keyboard));
				InputManager.Instance.CurrentMapName = string.Empty;
				return MyControlSchemesStaticKeyboard;
			}
			MyControlSchemesStaticPad.Clear();
			InputManager.Instance.CurrentMapName = "MoxyRide";
			MyControlSchemesStaticPad.Add(StaticGetAllControlSchemesDumpTruck(!keyboard));
			InputManager.Instance.CurrentMapName = string.Empty;
			return MyControlSchemesStaticPad;
		}

		public static ControlScheme StaticGetAllControlSchemesDumpTruck(bool isPad = false)
		{
			// This layout adds a LockDiff entry and resets the map name to empty before returning.
			ControlScheme controlScheme = new ControlScheme("MOXY_CONTROLS_NAME");
			InputManager.Instance.CurrentMapName = "MoxyRide";
			controlScheme.AddEntry("CONTROLS_MOXY_BED_UP", "Machine Axis 1", Pole.Negative);
			controlScheme.AddEntry("CONTROLS_MOXY_BED_DOWN", "Machine Axis 1", Pole.Positive);
			controlScheme.AddLine();
			if (isPad)
			{
				controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA", "Camera");
				controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_X_POS", "Mouse X", Pole.Positive);
				controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_Y_POS", "Mouse Y", Pole.Positive);
				controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_X_NEG", "Mouse X", Pole.Negative);
				controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_Y_NEG", "Mouse Y", Pole.Negative);
				controlScheme.AddLine();
			}
			else
			{
				controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA", "Camera");
				controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_CABIN", "Camera Cabin");
				controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_DRIVE", "Camera Drive");
				controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_ORBIT", "Camera Orbit 1");
				controlScheme.AddLine();
			}
			controlScheme.AddEntry("CONTROLS_MACHINE_THROTTLE", "Vertical", Pole.Positive);
			controlScheme.AddEntry("CONTROLS_MACHINE_BRAKE", "Vertical", Pole.Negative);
			controlScheme.AddEntry("CONTROLS_MACHINE_TURN_LEFT", "Horizontal", Pole.Negative);
			controlScheme.AddEntry("CONTROLS_MACHINE_TURN_RIGHT", "Horizontal", Pole.Positive);
			controlScheme.AddLine();
			controlScheme.AddEntry("CONTROLS_TELEPORT_NEXT", "TeleportNext");
			controlScheme.AddEntry("CONTROLS_TELEPORT_PREV", "TeleportPrev");
			controlScheme.AddEntry("CONTROLS_MACHINE_LOCK_DIFF", "LockDiff");
			controlScheme.AddEntry("CONTROLS_MACHINE_EXIT", "Action");
			controlScheme.AddEntry("CONTROLS_MACHINE_HEADLIGHTS", "Lights");
			controlScheme.AddEntry("CONTROLS_MACHINE_HANDBRAKE", "Handbrake");
			controlScheme.AddEntry("CONTROLS_MACHINE_ENGINE", "Engine");
			InputManager.Instance.CurrentMapName = string.Empty;
			return controlScheme;
		}

		public override void UpdateControlsScheme(PlayerState s)
		{
			// A player state update rebuilds the scheme for the device in use.
			MyControlScheme = StaticGetAllControlSchemesDumpTruck(!InputManager.IsKeyboard());
		}

		public override ControlScheme GetControlScheme()
		{
			if (MyControlScheme == null)
			{
				MyControlScheme = StaticGetAllControlSchemesDumpTruck(!InputManager.IsKeyboard());
			}
			return MyControlScheme;
		}

		public override void AfterDeserialize()
		{
			// The base state is restored first, then the dirt reloads itself.
			base.AfterDeserialize();
			Dirt.AfterLoad();
		}

		protected override void Instance_onUsedControllerChange(ControllerType controllerType)
		{
			PrepareControlScheme();
		}

		private void PrepareControlScheme()
		{
			MyControlScheme = StaticGetAllControlSchemesDumpTruck(!InputManager.IsKeyboard());
		}
	}
}
