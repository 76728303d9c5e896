/*
 * Runs a tracked machine with two movable parts, each driven by a progress value from 0 to 1: one
 * part rotates up to Part1MaxAngle and the other slides along local Y up to Part2MaxPosition.
 * FixedUpdate reads the operator axes and advances the progress values, which are saved with the
 * machine and reapplied after loading. Contact forwarders raise lock flags that stop outward
 * motion while a non-trigger collider touches a part, and FixedUpdate clears those flags at its
 * end, so contacts must report again for a lock to hold. Moving the sliding part rebuilds the
 * child belt's path, and axis 4 toggles that belt, which makes the body kinematic while nobody
 * controls the machine. Control schemes for the driving and operating modes are built per input
 * device, and building one also sets the input manager's current map name.
 */
using static EnterVehicleController;
using System.Collections.Generic;
using FMODUnity;
using Rewired;
using UnityEngine;

namespace GoldDigger
{
    public class FrankensteinExcavator : TrackMachineController
	{
		/// <summary>
		/// Registered as a controller in Awake and copied into the save record by Serialize.
		/// </summary>
		public JointsController ControledJoints;
		/// <summary>
		/// Steering mode seen at the last scheme rebuild; GetControlScheme rebuilds the cached
		/// scheme when the current mode differs from it.
		/// </summary>
		private SteeringMode _oldSteeringMode;

		/// <summary>
		/// Degrees reached at full progress; the rotation is negated about local Z, so with the
		/// default of 35, full progress gives -35 degrees.
		/// </summary>
		public float Part1MaxAngle = 35f;
		public Transform Part1;
		public float Part2MaxPosition = 15f;
		public Transform Part2;

		public ContactForwarder Part1Contact;
		public ContactForwarder Part2Contact;

		/// <summary>
		/// Clamp01 keeps both values between 0 and 1; Serialize saves them and AfterDeserialize
		/// reapplies them.
		/// </summary>
		public float Part1Progress;
		public float Part2Progress;

		/// <summary>
		/// Set by contact forwarders; they block only positive axis input, so a locked part can
		/// still be retracted.
		/// </summary>
		public bool Part1OutLocked;
		public bool Part2OutLocked;

		public StudioEventEmitter SoundPart1;
		public StudioEventEmitter SoundPart2;

		/// <summary>
		/// True once a part's sound has been started and not yet released, so Play is called once
		/// per movement rather than every step.
		/// </summary>
		public bool SoundPart1Played;
		public bool SoundPart2Played;

		[HideInInspector]
		public FrankensteinBelt MyBelt;

		public ControlScheme MyControlScheme { get; private set; }

		/// <summary>
		/// Adds both progress values and a record that holds only the joint controller; its Digging
		/// field is left unset.
		/// </summary>
		public override List<SaveSystem.XmlKey> Serialize()
		{
			List<SaveSystem.XmlKey> xmlKeys = base.Serialize();

			xmlKeys.Add(new SaveSystem.XmlKey("Part1Progress", Part1Progress));
			xmlKeys.Add(new SaveSystem.XmlKey("Part2Progress", Part2Progress));

			var r = new XmlKoparka();

			r.ControledJoints = ControledJoints;

			xmlKeys.Add(new SaveSystem.XmlKey("DoozerData", (SaveSystem.XmlBase)r));

			return xmlKeys;
		}

		/// <summary>
		/// An axis of 0 adds nothing to progress but reapplies the loaded values to the part
		/// transforms and the belt path, and it starts each sound whose played flag is false.
		/// </summary>
		public override void AfterDeserialize()
		{
			base.AfterDeserialize();

			Part1Update(0);
			Part2Update(0);
		}

		public override void Awake()
		{
			// The type is only defaulted when it is unset, so a type assigned elsewhere is kept.
			if (Type == MachineType.None)
			{
				Type = MachineType.FrankensteinExcavartor;
			}
			// Joint controler
			AddController(ControledJoints);

			// Find linked machine components
			MyBelt = GetComponentInChildren<FrankensteinBelt>(true);

			// The joint controller and the belt are set up before base.Awake runs; Update uses
			// MyBelt without a null check, so a child belt must exist.
			base.Awake();
		}

		public override void Start()
		{
			base.Start();

			// The machine always starts in driver mode, which GetControlScheme then uses to choose
			// the ride scheme.
			MySteeringMode = SteeringMode.Driver;
			EnterVehicle.OnPlayerStateChange += UpdateControlsScheme;
			Singleton<InputManager>.Instance.onUsedControllerChange += Instance_onUsedControllerChange;
			Part1Contact.TriggerStayEvent += Part1ContactTriggerStayEvent;
			Part2Contact.TriggerStayEvent += Part2ContactTriggerStayEvent;
		}

		public override void Update()
		{
			// Positive axis 4 enables the belt and negative disables it; a single axis value can
			// satisfy only one of the two checks.
			if (IsControlled() && InputManager.GetPositiveAxis("Machine Axis 4"))
			{
				MyBelt.IsEnabled = true;
			}

			if (IsControlled() && InputManager.GetNegativeAxis("Machine Axis 4"))
			{
				MyBelt.IsEnabled = false;
			}

			// The body is kinematic only while uncontrolled with the belt on; in every other case
			// it is forced back to non-kinematic each frame.
			if (!IsControlled() && MyBelt.IsEnabled)
			{
				MyRigidbody.isKinematic = true;
			}
			else
			{
				MyRigidbody.isKinematic = false;
			}

			base.Update();
		}

		private void Part2ContactTriggerStayEvent(Collider collider)
		{
			// Only solid colliders lock the part; other trigger volumes touching the contact are
			// ignored.
			if (!collider.isTrigger)
			{
				Part2OutLocked = true;
			}
		}

		private void Part1ContactTriggerStayEvent(Collider collider)
		{
			if (!collider.isTrigger)
			{
				Part1OutLocked = true;
			}
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();

			if (IsControlled() && IsEngineStarted)
			{
				float axi = InputManager.GetAxis("Machine Axis 1");

				// Outward motion needs a positive axis and no lock, while retraction is always
				// allowed. An axis of 0.5 on a locked part, or an idle axis of 0, takes the else
				// branch, which releases the sound.
				if ((axi > 0 && !Part1OutLocked) || InputManager.GetAxis("Machine Axis 1") < 0f)
				{
					Part1Update(axi);
				}
				else
				{
					if (SoundPart1Played)
					{
						// Setting Release to 1 lets the playing sound stop once the part stops
						// moving; Part1Update resets it to 0 when motion resumes.
						SoundPart1.SetParameter("Release", 1);
						SoundPart1Played = false;
					}
				}

				axi = InputManager.GetAxis("Machine Axis 2");

				if ((axi > 0 && !Part2OutLocked) || InputManager.GetAxis("Machine Axis 2") < 0f)
				{
					Part2Update(axi);
				}
				else
				{
					if (SoundPart2Played)
					{
						SoundPart2.SetParameter("Release", 1);
						SoundPart2Played = false;
					}
				}
			}

			// Cleared every physics step, even when nobody controls the machine, so a lock lasts
			// only until the contacts report again.
			Part1OutLocked = false;
			Part2OutLocked = false;
		}

		private void Part1Update(float axis)
		{
			// Rate is 0.1 per second at full axis. With a fixedDeltaTime of 0.02 and an axis of 1,
			// progress grows by 0.002 per step and takes 500 steps, or 10 seconds, to go from 0 to
			// 1.
			Part1Progress += axis * Time.fixedDeltaTime * 0.1f;
			Part1Progress = Mathf.Clamp01(Part1Progress);
			// Example: progress 0.5 with an angle of 35 gives -17.5 degrees about Z.
			Part1.localRotation = Quaternion.Euler(0, 0, -Part1Progress * Part1MaxAngle);

			if (!SoundPart1Played)
			{
				SoundPart1.SetParameter("Release", 0);
				SoundPart1.Play();
				SoundPart1Played = true;
			}
		}

		private void Part2Update(float axis)
		{
			Part2Progress += axis * Time.fixedDeltaTime * 0.1f;
			Part2Progress = Mathf.Clamp01(Part2Progress);
			// Overwrites the whole local position, with X and Z set to zero; progress 0.4 with the
			// default 15 gives Y = 6.
			Part2.localPosition = new Vector3(0, Part2MaxPosition * Part2Progress, 0);

			// The belt path follows the sliding part, so it is rebuilt on each move, including the
			// reapply after loading.
			MyBelt.UpdatePath();

			if (!SoundPart2Played)
			{
				SoundPart2.SetParameter("Release", 0);
				SoundPart2.Play();
				SoundPart2Played = true;
			}
		}

		private void Instance_onUsedControllerChange(ControllerType controllerType)
		{
			// Player state is refreshed before the scheme is rebuilt for the current mode and the
			// new device type.
			InputManager.UpdatePlayerState();

			MyControlScheme = FrankensteinExcavator.StaticGetAllControlSchemes(MySteeringMode == SteeringMode.Operator, InputManager.IsKeyboard());
		}

		public void UpdateControlsScheme(PlayerState s)
		{
			// Rebuilds the scheme when a player enters or leaves the vehicle, so the shown
			// controls match the current mode and device.
			MyControlScheme = FrankensteinExcavator.StaticGetAllControlSchemes(MySteeringMode == SteeringMode.Operator, InputManager.IsKeyboard());
		}

		public override ControlScheme GetControlScheme()
		{
			// Lazy cache: rebuilt when it is missing or the steering mode has changed. Device
			// changes are handled by the event handlers instead.
			if (MyControlScheme == null || _oldSteeringMode != MySteeringMode)
			{
				_oldSteeringMode = MySteeringMode;
				MyControlScheme = FrankensteinExcavator.StaticGetAllControlSchemes(MySteeringMode == SteeringMode.Operator, InputManager.IsKeyboard());
			}

			return MyControlScheme;
		}
	

		public static List<ControlScheme> GetAllControlSchemes(bool keyboard = true)
		{
			// The static list is shared and cleared first, so repeated calls do not pile up
			// entries; every call returns the same list object.
			MyControlSchemesStaticKeyboard.Clear();

			Singleton<InputManager>.Instance.CurrentMapName = "FrankensteinRide";
			// The ride scheme is added first and the dig scheme second. Each map name is set
			// before its scheme is built, and the name is left empty at the end.
			MyControlSchemesStaticKeyboard.Add(StaticGetAllControlSchemes(false, keyboard));
			Singleton<InputManager>.Instance.CurrentMapName = "FrankensteinDig";
			MyControlSchemesStaticKeyboard.Add(StaticGetAllControlSchemes(true, keyboard));

			Singleton<InputManager>.Instance.CurrentMapName = string.Empty;

			return MyControlSchemesStaticKeyboard;
		}

		/// <summary>
		/// op selects the operator scheme and keyboard selects the layout; as a side effect, the
		/// input manager's current map name is left set to the chosen mode's map.
		/// </summary>
		public static ControlScheme StaticGetAllControlSchemes(bool op = false, bool keyboard = true)
		{
			var xcs = new ControlScheme("MACHINE_EXCAVATOR");

			if (keyboard)
			{
				if (!op)
				{
					Singleton<InputManager>.Instance.CurrentMapName = "FrankensteinRide";

					xcs = new ControlScheme("MACHINE_EXCAVATOR_FRANK_DRIVE");
					xcs.AddEntry("CONTROLS_MACHINE_MODE_OPERATOR", "Machine Mode");
					xcs.AddLine();
					xcs.AddEntry("CONTROLS_MACHINE_CAMERA", "Camera");
					xcs.AddEntry("CONTROLS_MACHINE_CAMERA_CABIN", "Camera Cabin");
					xcs.AddEntry("CONTROLS_MACHINE_CAMERA_DRIVE", "Camera Drive");
					xcs.AddEntry("CONTROLS_MACHINE_CAMERA_ORBIT", "Camera Orbit 1");
					xcs.AddEntry("CONTROLS_MACHINE_BUCKET_CAMERA", "Camera Orbit 2");
					xcs.AddLine();
					xcs.AddEntry("CONTROLS_MACHINE_THROTTLE", "Vertical", Pole.Positive);
					xcs.AddEntry("CONTROLS_MACHINE_BRAKE", "Vertical", Pole.Negative);
					xcs.AddEntry("CONTROLS_MACHINE_TURN_LEFT", "Horizontal", Pole.Negative);
					xcs.AddEntry("CONTROLS_MACHINE_TURN_RIGHT", "Horizontal", Pole.Positive);
					xcs.AddLine();
					xcs.AddEntry("CONTROLS_TELEPORT_NEXT", "TeleportNext");
					xcs.AddEntry("CONTROLS_TELEPORT_PREV", "TeleportPrev");
					xcs.AddEntry("CONTROLS_MACHINE_EXIT", "Action");
					xcs.AddEntry("CONTROLS_MACHINE_HEADLIGHTS", "Lights");
					xcs.AddEntry("CONTROLS_MACHINE_HANDBRAKE", "Handbrake");
					xcs.AddEntry("CONTROLS_MACHINE_ENGINE", "Engine");
				}
				else
				{
					xcs = new ControlScheme("MACHINE_EXCAVATOR_FRANK_ARMS_MOVING");

					Singleton<InputManager>.Instance.CurrentMapName = "FrankensteinDig";

					xcs.AddEntry("CONTROLS_MACHINE_MODE_DRIVER", "Machine Mode");
					xcs.AddLine();
					xcs.AddEntry("CONTROLS_EXCAVATOR_FRANK_ARM_UP", "Machine Axis 1", Pole.Positive);
					xcs.AddEntry("CONTROLS_EXCAVATOR_FRANK_ARM_DOWN", "Machine Axis 1", Pole.Negative);
					xcs.AddEntry("CONTROLS_EXCAVATOR_FRANK_ARM2_FORWARD", "Machine Axis 2", Pole.Positive);
					xcs.AddEntry("CONTROLS_EXCAVATOR_FRANK_ARM2_BACKWARD", "Machine Axis 2", Pole.Negative);
					xcs.AddEntry("CONTROLS_EXCAVATOR_FRANK_ENABLE_BELT", "Machine Axis 4", Pole.Positive);
					xcs.AddEntry("CONTROLS_EXCAVATOR_FRANK_DISABLE_BELT", "Machine Axis 4", Pole.Negative);
					xcs.AddLine();
					xcs.AddEntry("CONTROLS_MACHINE_CAMERA", "Camera");
					xcs.AddEntry("CONTROLS_MACHINE_CAMERA_CABIN", "Camera Cabin");
					xcs.AddEntry("CONTROLS_MACHINE_CAMERA_DRIVE", "Camera Drive");
					xcs.AddEntry("CONTROLS_MACHINE_CAMERA_ORBIT", "Camera Orbit 1");
					xcs.AddEntry("CONTROLS_MACHINE_BUCKET_CAMERA", "Camera Orbit 2");
					xcs.AddLine();
					xcs.AddEntry("CONTROLS_MACHINE_ROTATE_LEFT", "Machine Axis 3", Pole.Negative);
					xcs.AddEntry("CONTROLS_MACHINE_ROTATE_RIGHT", "Machine Axis 3", Pole.Positive);
					xcs.AddLine();
					xcs.AddEntry("CONTROLS_TELEPORT_NEXT", "TeleportNext");
					xcs.AddEntry("CONTROLS_TELEPORT_PREV", "TeleportPrev");
					xcs.AddEntry("CONTROLS_MACHINE_EXIT", "Action");
					xcs.AddEntry("CONTROLS_MACHINE_HEADLIGHTS", "Lights");
					xcs.AddEntry("CONTROLS_MACHINE_HANDBRAKE", "Handbrake");
					xcs.AddEntry("CONTROLS_MACHINE_ENGINE", "Engine");
				}
			}
			else
			{
				// The non-keyboard layout sets its header per mode first, then adds shared
				// sections, with arm, belt and rotate entries only for the operator and drive axes
				// only for the driver.
				if (!op)
				{
					xcs = new ControlScheme("MACHINE_EXCAVATOR_FRANK_DRIVE");
					Singleton<InputManager>.Instance.CurrentMapName = "FrankensteinRide";

					xcs.AddEntry("CONTROLS_MACHINE_MODE_OPERATOR", "Machine Mode");
				}
				else
				{
					xcs = new ControlScheme("MACHINE_EXCAVATOR_FRANK_ARMS_MOVING");

					Singleton<InputManager>.Instance.CurrentMapName = "FrankensteinDig";

					xcs.AddEntry("CONTROLS_MACHINE_MODE_DRIVER", "Machine Mode");
				}

				if (op)
				{
					xcs.AddLine();
					xcs.AddEntry("CONTROLS_EXCAVATOR_FRANK_ARM_UP", "Machine Axis 1", Pole.Positive);
					xcs.AddEntry("CONTROLS_EXCAVATOR_FRANK_ARM_DOWN", "Machine Axis 1", Pole.Negative);
					xcs.AddEntry("CONTROLS_EXCAVATOR_FRANK_ARM2_FORWARD", "Machine Axis 2", Pole.Positive);
					xcs.AddEntry("CONTROLS_EXCAVATOR_FRANK_ARM2_BACKWARD", "Machine Axis 2", Pole.Negative);
					xcs.AddEntry("CONTROLS_EXCAVATOR_FRANK_ENABLE_BELT", "Machine Axis 4", Pole.Positive);
					xcs.AddEntry("CONTROLS_EXCAVATOR_FRANK_DISABLE_BELT", "Machine Axis 4", Pole.Negative);
					xcs.AddLine();
					xcs.AddEntry("CONTROLS_MACHINE_ROTATE_LEFT", "Machine Axis 3", Pole.Negative);
					xcs.AddEntry("CONTROLS_MACHINE_ROTATE_RIGHT", "Machine Axis 3", Pole.Positive);
				}

				xcs.AddLine();
				xcs.AddEntry("CONTROLS_MACHINE_CAMERA", "Camera");
				// In this layout the camera entries map to mouse axes instead of the camera switch
				// buttons used by the keyboard layout.
				xcs.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_X_POS", "Mouse X", Pole.Positive);
				xcs.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_Y_POS", "Mouse Y", Pole.Positive);
				xcs.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_X_NEG", "Mouse X", Pole.Negative);
				xcs.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_Y_NEG", "Mouse Y", Pole.Negative);

				if (!op)
				{
					xcs.AddLine();
					xcs.AddEntry("CONTROLS_MACHINE_THROTTLE", "Vertical", Pole.Positive);
					xcs.AddEntry("CONTROLS_MACHINE_BRAKE", "Vertical", Pole.Negative);
					xcs.AddEntry("CONTROLS_MACHINE_TURN_LEFT", "Horizontal", Pole.Negative);
					xcs.AddEntry("CONTROLS_MACHINE_TURN_RIGHT", "Horizontal", Pole.Positive);
				}

				xcs.AddLine();
				xcs.AddEntry("CONTROLS_TELEPORT_NEXT", "TeleportNext");
				xcs.AddEntry("CONTROLS_TELEPORT_PREV", "TeleportPrev");
				xcs.AddEntry("CONTROLS_MACHINE_EXIT", "Action");
				xcs.AddEntry("CONTROLS_MACHINE_HEADLIGHTS", "Lights");
				xcs.AddEntry("CONTROLS_MACHINE_HANDBRAKE", "Handbrake");
				xcs.AddEntry("CONTROLS_MACHINE_ENGINE", "Engine");
			}

			return xcs;
		}
	}
}

/// <summary>
/// Save record for the machine; Serialize fills only ControledJoints.
/// </summary>
public class XmlKoparka : SaveSystem.XmlBase
{
	public JointsController ControledJoints;
	public DiggingController Digging;
}
