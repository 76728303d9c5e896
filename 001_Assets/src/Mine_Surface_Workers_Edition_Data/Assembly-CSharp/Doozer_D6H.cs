using System.Collections.Generic;
using GoldDigger;
using Rewired;
using SaveSystem;
using UnityEngine;

// Caterpillar D6H bulldozer: blade (ControledJoints.Arms[0]) and ripper (Arms[1]), pushing dirt with the blade.
// Sibling of Doozer_D6H_Drill; the joints are saved like the excavator's (XmlKoparka).
public class Doozer_D6H : TrackMachineController
{
	[Header("DOZER")]
	public JointsController ControledJoints;
	public DiggingShovelController PushingDirt;

	public Transform TracksLeft;
	public Transform TracksRight;
	public Transform Wheels;

	private ControlScheme MyControlScheme;

	public override void Awake()
	{
		TrackSetup();
		AddController(ControledJoints);
		if (PushingDirt != null && PushingDirt.Enabled)
		{
			AddController(PushingDirt);
		}
		base.Awake();
		EngineStartEvent = GameplayEvent.DozerEngineStarted;
	}

	private void TrackSetup()
	{
		TracksL = Children(TracksLeft);
		TracksR = Children(TracksRight);
		if (Wheels == null)
		{
			return;
		}
		List<Transform> left = new List<Transform>();
		List<Transform> right = new List<Transform>();
		foreach (Transform child in Children(Wheels))
		{
			if (child.name.Contains("_L"))
			{
				left.Add(child);
			}
			if (child.name.Contains("_R"))
			{
				right.Add(child);
			}
		}
		WheelsL = left.ToArray();
		WheelsR = right.ToArray();
	}

	private static Transform[] Children(Transform parent)
	{
		if (parent == null)
		{
			return new Transform[0];
		}
		Transform[] children = new Transform[parent.childCount];
		for (int i = 0; i < children.Length; i++)
		{
			children[i] = parent.GetChild(i);
		}
		return children;
	}

	public override void Start()
	{
		base.Start();
		MySteeringMode = SteeringMode.Driver;
		InputManager.Instance.onUsedControllerChange += Instance_onUsedControllerChange;
	}

	private void Instance_onUsedControllerChange(ControllerType controllerType)
	{
		MyControlScheme = StaticGetAllControlSchemes(!InputManager.IsKeyboard());
	}

	public override ControlScheme GetControlScheme()
	{
		if (MyControlScheme == null)
		{
			MyControlScheme = StaticGetAllControlSchemes(!InputManager.IsKeyboard());
		}
		return MyControlScheme;
	}

	public static List<ControlScheme> GetAllControlSchemes(bool keyboard = true)
	{
		List<ControlScheme> schemes = keyboard ? MyControlSchemesStaticKeyboard : MyControlSchemesStaticPad;
		schemes.Clear();
		schemes.Add(StaticGetAllControlSchemes(!keyboard));
		InputManager.Instance.CurrentMapName = string.Empty;
		return schemes;
	}

	public static ControlScheme StaticGetAllControlSchemes(bool isPad = false)
	{
		ControlScheme controlScheme = new ControlScheme(null);
		InputManager.Instance.CurrentMapName = "DozerRide";
		controlScheme.AddEntry("CONTROLS_DOZER_BLADE_UP", "Machine Axis 1", Pole.Positive);
		controlScheme.AddEntry("CONTROLS_DOZER_BLADE_DOWN", "Machine Axis 1", Pole.Negative);
		controlScheme.AddEntry("CONTROLS_DOZER_RIPPER_UP", "Machine Axis 2", Pole.Positive);
		controlScheme.AddEntry("CONTROLS_DOZER_RIPPER_DOWN", "Machine Axis 2", Pole.Negative);
		controlScheme.AddLine();
		controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA", "Camera");
		if (!isPad)
		{
			controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_CABIN", "Camera Cabin");
			controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_DRIVE", "Camera Drive");
			controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_ORBIT", "Camera Orbit 1");
		}
		else
		{
			controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_X_POS", "Mouse X", Pole.Positive);
			controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_Y_POS", "Mouse Y", Pole.Positive);
			controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_X_NEG", "Mouse X", Pole.Negative);
			controlScheme.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_Y_NEG", "Mouse Y", Pole.Negative);
		}
		controlScheme.AddLine();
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
		controlScheme.Title = "MACHINE_DOZER";
		return controlScheme;
	}

	public override DisplayParameters GetDisplayParameters()
	{
		if (MyDisplayParameters == null)
		{
			MyDisplayParameters = new DisplayParameters(new LocalizationKey("MACHINE_DOZER").GetLocalized());
		}
		return MyDisplayParameters;
	}

	public override List<XmlKey> Serialize()
	{
		List<XmlKey> keys = base.Serialize();
		XmlKoparka joints = new XmlKoparka();
		joints.ControledJoints = ControledJoints;
		keys.Add(new XmlKey("DoozerData", joints));
		return keys;
	}

	public override void Deserialize(List<XmlKey> data)
	{
		base.Deserialize(data);
		XmlKey key = data.GetXmlKey("DoozerData");
		XmlKoparka joints = (key != null) ? JsonUtility.FromJson(key.GetString(), typeof(XmlKoparka)) as XmlKoparka : null;
		if (joints != null && joints.ControledJoints != null)
		{
			joints.ControledJoints.ClearIgnores();
			ControledJoints.GetXMLCopyOf(joints.ControledJoints);
		}
	}
}
