/*
 * Drives a tracked dozer that carries a drill. Awake registers the drill as a sub-controller and
 * picks a default machine type before the base setup runs. While the machine is driven, Update
 * turns the cabin joysticks and pedals to match live input. Saving appends the drill's data to the
 * base machine's, and loading passes the same list to both. Control schemes list the bindings of
 * the "DozerDrillRide" input map for keyboard or pad; the instance caches one and rebuilds it
 * whenever the used controller changes.
 */
using System.Collections.Generic;
using GoldDigger;
using Rewired;
using SaveSystem;
using Settings;
using UnityEngine;
using VehiclePhysics;

public class Doozer_D6H_Drill : TrackMachineController, ISerializableComponent
{
	[Header("DOOZER")]
	public DrillController Drill;

	public Transform TracksLeft;

	public Transform TracksRight;

	public Transform Wheels;

	private Transform _transform;

	private ControlScheme MyControlScheme;

	private SteeringMode _oldSteeringMode;

	[Header("INTERIOR")]
	public Transform LeftJoystick;

	public Transform RightJoystick;

	public Transform LeftPedal;

	public Transform RightPedal;

	public float JoyAngle = 15f;

	public float PedalsAngle = 15f;

	public override void Awake()
	{
		_transform = base.transform;
		// The drill is added before base.Awake, so it is already registered when the base setup
		// runs. The type falls back to DozerDrilling only when none was set, so a preset type is
		// kept.
		AddController(Drill);
		if (Type == MachineType.None)
		{
			Type = MachineType.DozerDrilling;
		}
		base.Awake();
		// This is assigned after base.Awake, so it replaces any value the base setup put here.
		EngineStartEvent = GameplayEvent.DozerEngineStarted;
	}

	private void TrackSetup()
	{
		if (TracksLeft == null)
		{
			TracksLeft = _transform.Find("Caterpillar_D6H_Drill_Geometry/Tracks_L");
			if (TracksLeft == null)
			{
				return;
			}
		}
		int childCount = TracksLeft.childCount;
		TracksL = new Transform[childCount];
		for (int i = 0; i < childCount; i++)
		{
			TracksL[i] = TracksLeft.GetChild(i);
		}
		if (TracksRight == null)
		{
			TracksRight = _transform.Find("Caterpillar_D6H_Drill_Geometry/Tracks_R");
			if (TracksRight == null)
			{
				return;
			}
		}
		childCount = TracksRight.childCount;
		TracksR = new Transform[childCount];
		for (int j = 0; j < childCount; j++)
		{
			TracksR[j] = TracksRight.GetChild(j);
		}
		if (Wheels == null)
		{
			Wheels = _transform.Find("Geometry/Caterpillar_D6H/Chassis");
			if (Wheels == null)
			{
				return;
			}
		}
		childCount = Wheels.childCount;
		int halfCount = Wheels.childCount / 2;
		WheelsL = new Transform[halfCount];
		WheelsR = new Transform[halfCount];
		int leftIndex = 0;
		int rightIndex = 0;
		for (int k = 0; k < childCount; k++)
		{
			Transform child = Wheels.GetChild(k);
			string name = child.name;
			if (name.Contains("_L"))
			{
				WheelsL[leftIndex] = child;
				leftIndex++;
			}
			if (name.Contains("_R"))
			{
				WheelsR[rightIndex] = child;
				rightIndex++;
			}
		}
	}

	public override void Start()
	{
		base.Start();
		// The steering mode is forced to Driver after the base start. The subscription rebuilds
		// the cached scheme each time the input device changes.
		MySteeringMode = SteeringMode.Driver;
		InputManager.Instance.onUsedControllerChange += Instance_onUsedControllerChange;
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();
	}

	public override void Update()
	{
		base.Update();
		// The cabin parts only follow input while someone drives; otherwise they keep their last
		// pose.
		if (IsDriven)
		{
			MoveCabinParts();
		}
	}

	private void Instance_onUsedControllerChange(ControllerType controllerType)
	{
		PrepareControlScheme();
	}

	private void PrepareControlScheme()
	{
		// The argument is true when the keyboard is not in use, so a pad gets the pad layout.
		MyControlScheme = StaticGetAllControlSchemes(!InputManager.IsKeyboard());
	}

	public override ControlScheme GetControlScheme()
	{
		if (MyControlScheme == null)
		{
			// The scheme is built lazily on first request if no controller change has built it
			// yet.
			MyControlScheme = StaticGetAllControlSchemes(!InputManager.IsKeyboard());
		}
		return MyControlScheme;
	}

	/// <summary>
	/// The keyboard flag is inverted into the isPad argument, so true builds the keyboard layout.
	/// The static lists are cleared and refilled on each call, so callers get a shared one-entry
	/// list that the next call overwrites. The map name is reset to empty afterwards.
	/// </summary>
	public static List<ControlScheme> GetAllControlSchemes(bool keyboard = true)
	{
		if (keyboard)
		{
			MyControlSchemesStaticKeyboard.Clear();
			InputManager.Instance.CurrentMapName = "DozerDrillRide";
			MyControlSchemesStaticKeyboard.Add(StaticGetAllControlSchemes(false));
			InputManager.Instance.CurrentMapName = string.Empty;
			return MyControlSchemesStaticKeyboard;
		}
		MyControlSchemesStaticPad.Clear();
		InputManager.Instance.CurrentMapName = "DozerDrillRide";
		MyControlSchemesStaticPad.Add(StaticGetAllControlSchemes(true));
		InputManager.Instance.CurrentMapName = string.Empty;
		return MyControlSchemesStaticPad;
	}

	public static ControlScheme StaticGetAllControlSchemes(bool isPad = false)
	{
		// Each entry pairs a localization key with an input action name and, for axes, the pole
		// that triggers it. AddLine separates the groups, and only the camera group differs
		// between pad and keyboard.
		ControlScheme controlScheme = new ControlScheme(null);
		InputManager.Instance.CurrentMapName = "DozerDrillRide";
		controlScheme.AddEntry("CONTROLS_DOZER_DRILL_UP", "Machine Axis 1", Pole.Positive);
		controlScheme.AddEntry("CONTROLS_DOZER_DRILL_DOWN", "Machine Axis 1", Pole.Negative);
		controlScheme.AddLine();
		if (!isPad)
		{
			controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA", "Camera");
			controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_CABIN", "Camera Cabin");
			controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_DRIVE", "Camera Drive");
			controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_ORBIT", "Camera Orbit 1");
			controlScheme.AddLine();
		}
		else
		{
			controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA", "Camera");
			controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_X_POS", "Mouse X", Pole.Positive);
			controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_Y_POS", "Mouse Y", Pole.Positive);
			controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_X_NEG", "Mouse X", Pole.Negative);
			controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_Y_NEG", "Mouse Y", Pole.Negative);
			controlScheme.AddLine();
		}
		controlScheme.AddEntry("CONTROLS_MACHINE_THROTTLE", "Vertical", Pole.Positive);
		controlScheme.AddEntry("CONTROLS_MACHINE_BRAKE", "Vertical", Pole.Negative);
		controlScheme.AddEntry("CONTROLS_MACHINE_TURN_LEFT", "Horizontal", Pole.Negative);
		controlScheme.AddEntry("CONTROLS_MACHINE_TURN_RIGHT", "Horizontal", Pole.Positive);
		controlScheme.AddLine();
		controlScheme.AddEntry("CONTROLS_TELEPORT_NEXT", "TeleportNext");
		controlScheme.AddEntry("CONTROLS_TELEPORT_PREV", "TeleportPrev");
		controlScheme.AddEntry("CONTROLS_MACHINE_EXIT", "Action");
		controlScheme.AddEntry("CONTROLS_MACHINE_HEADLIGHTS", "Lights");
		controlScheme.AddEntry("CONTROLS_MACHINE_HANDBRAKE", "Handbrake");
		controlScheme.AddEntry("CONTROLS_MACHINE_ENGINE", "Engine");
		controlScheme.Title = "MACHINE_DOZER_DRILL";
		return controlScheme;
	}

	public override DisplayParameters GetDisplayParameters()
	{
		// The localized name is fetched once and cached; later calls return the same object.
		if (MyDisplayParameters == null)
		{
			MyDisplayParameters = new DisplayParameters(new LocalizationKey("MACHINE_DOZER").GetLocalized());
		}
		return MyDisplayParameters;
	}

	public override List<XmlKey> Serialize()
	{
		List<XmlKey> list = base.Serialize();
		// The drill's keys follow the base keys in one list.
		list.AddRange(Drill.Serialize());
		return list;
	}

	public override void Deserialize(List<XmlKey> data)
	{
		base.Deserialize(data);
		Drill.Deserialize(data);
	}

	/// <summary>
	/// Example with JoyAngle and PedalsAngle at 15: "Machine Axis 1" at 0.5 gives the left joystick
	/// z = 187.5. Vertical at 1 and Horizontal at 0 give a throttle of -1, which puts both pedals
	/// at -105. Horizontal at 1 with no throttle gives -75 on the left pedal and -105 on the right,
	/// so steering tilts the pedals in opposite directions.
	/// </summary>
	private void MoveCabinParts()
	{
		LeftJoystick.localEulerAngles = new Vector3(0f, 90f, 180f + InputManager.GetAxis("Machine Axis 1") * JoyAngle);
		RightJoystick.localEulerAngles = new Vector3(InputManager.GetAxis("Machine Axis 2") * JoyAngle, 0f, 0f);
		float throttle = 0f - InputManager.GetAxis("Vertical");
		float axis = InputManager.GetAxis("Horizontal");
		LeftPedal.localEulerAngles = new Vector3(0f, -90f, -90f + PedalsAngle * throttle + PedalsAngle * axis);
		RightPedal.localEulerAngles = new Vector3(0f, -90f, -90f + PedalsAngle * throttle - PedalsAngle * axis);
	}
}
