/*
 * Excavator controller on top of a track machine. Awake registers the joint, digging and
 * dirt-pushing sub-controllers and fills the track and wheel arrays from the scene hierarchy. Each
 * frame it tilts the cab joysticks, joystick buttons and pedals to match the input axes while
 * driven. It also wears the left or right hose on Machine Axis 2 and locks arm 1 once either hose
 * is destroyed. Control scheme listings for the drive and dig modes are built statically, and
 * building one leaves the input manager's current map name switched. Save data keeps the joints
 * and digging state under "KoparkaData" and copies them back into the live controllers on load.
 */
using static EnterVehicleController;
using UnityEngine;
using System.Collections.Generic;
using Rewired;
using SaveSystem;
using System.Linq;
using UnityEngine.UI;
using static GoldDigger.CircleMenu;

/// <summary>
///  PC_Koparka - Hitachi_EX400LC
/// </summary>
public class Koparka : TrackMachineController {
    [Header("EXCAVATOR")]
    public JointsController ControledJoints;
    public DiggingController Digging;
    public DiggingShovelController PushingDirt;
	/// <summary>
	/// Roots for tracks and wheels; any left empty in the inspector are looked up by fixed child
	/// paths in TrackSetup.
	/// </summary>
	public Transform TracksLeft, TracksRight;
	public Transform WheelsLeft, WheelsRight;
    /// <summary>
    /// Cached at the start of Awake because TrackSetup searches under it.
    /// </summary>
    private Transform _transform;
    public PickBodyController PickBody;

    [Header("INTERIOR")]
    public Transform LeftJoystick;
    public Transform RightJoystick;
	public Transform LeftPedal;
	public Transform RightPedal;
    public ToggleShifter LeftJoystickButton, RightJoystickButton;

    /// <summary>
    /// Degrees of joystick tilt per unit of axis input; with the default, an axis at full 1 tilts a
    /// joystick 15 degrees away from its rest angle.
    /// </summary>
    public float JoyAngle = 15;
    /// <summary>
    /// Degrees of pedal tilt per unit of the Vertical and Horizontal axes.
    /// </summary>
    public float PedalsAngle = 5;

    /// <summary>
    /// Cached scheme, rebuilt when the player state changes, when the controller type changes, and
    /// in GetControlScheme when the steering mode has changed.
    /// </summary>
    public ControlScheme MyControlScheme { get; private set; }
    /// <summary>
    /// Steering mode seen at the last GetControlScheme call; a mismatch forces a rebuild.
    /// </summary>
    private SteeringMode _oldSteeringMode;
    /// <summary>
    /// Hoses are optional: Update tests each with Unity's object-to-bool check before using it.
    /// </summary>
    public CheckAndRepair LeftHose;
    public CheckAndRepair RightHose;

    public override void Awake()
    {
        // Must be set before TrackSetup, which calls Find on it.
        _transform = transform;

        TrackSetup();

        if (PickBody.Enabled) AddController(PickBody);
        AddController(ControledJoints);
        if (Digging.Enabled)
        {
            AddController(Digging);
            // Digging watches arm entries 1 and 3 of the joint controller.
            Digging.JointToCheck = new Backhoe[]
            {
                ControledJoints.Arms[1],
                ControledJoints.Arms[3]
            };
        }
        if (PushingDirt.Enabled)
        {
            AddController(PushingDirt);
            // The digging reference is handed over whether or not Digging itself was registered.
            PushingDirt.DiggingControllerReference = Digging;
        }
        // Fills in a default only; a type chosen in the inspector is kept.
        if (Type == MachineType.None)
            Type = MachineType.Excavator;

        base.Awake();

        // Assigned after base.Awake, so these are the values that remain whatever the base set.
        EngineStartEvent = GameplayEvent.ExcavatorEngineStarted;
        EnterEvent = GameplayEvent.EnterExcavator;
        ExitEvent = GameplayEvent.ExitExcavator;
    }

    /// <summary>
    /// Copies the direct children of each root, in order, into TracksL, TracksR, WheelsL and
    /// WheelsR; for example a Tracks_Left with 12 children gives a TracksL of length 12. Each stage
    /// returns early if its root can't be found. A missing left tracks root therefore leaves all
    /// four arrays unset, while a missing right wheels root still leaves the first three filled.
    /// </summary>
    private void TrackSetup()
    {
        if (TracksLeft == null)
        {
            TracksLeft = _transform.Find("Geometry/Hitachi_EX400LC/Tracks_Left");
            if (TracksLeft == null)
                return;
        }
        int i = TracksLeft.childCount;
        TracksL = new Transform[i];
        for (int j = 0; j < i; j++)
        {
            TracksL[j] = TracksLeft.GetChild(j);
        }
        if (TracksRight == null)
        {
            TracksRight = _transform.Find("Geometry/Hitachi_EX400LC/Tracks_Right");
            if (TracksRight == null)
                return;
        }
        i = TracksRight.childCount;
        TracksR = new Transform[i];
        for (int j = 0; j < i; j++)
        {
            TracksR[j] = TracksRight.GetChild(j);
        }
        if (WheelsLeft == null)
        {
            WheelsLeft = _transform.Find("Geometry/Hitachi_EX400LC/Wheels_Left");
            if (WheelsLeft == null)
                return;
        }
        i = WheelsLeft.childCount;
        WheelsL = new Transform[i];
        for (int j = 0; j < i; j++)
        {
            WheelsL[j] = WheelsLeft.GetChild(j);
        }
        if (WheelsRight == null)
        {
            WheelsRight = _transform.Find("Geometry/Hitachi_EX400LC/Wheels_Right");
            if (WheelsRight == null)
                return;
        }
        i = WheelsRight.childCount;
        WheelsR = new Transform[i];
        for (int j = 0; j < i; j++)
        {
            WheelsR[j] = WheelsRight.GetChild(j);
        }
    }

	public override void Start()
	{
		base.Start();
        // Steering mode starts as Driver on every Start, before the event subscriptions.
        MySteeringMode = SteeringMode.Driver;

        EnterVehicle.OnPlayerStateChange += UpdateControlsScheme;
        // Both handlers rebuild MyControlScheme; this one reacts to a switch between keyboard and
        // other controllers.
        InputManager.Instance.onUsedControllerChange+= Instance_onUsedControllerChange;
	}

    private void Instance_onUsedControllerChange(ControllerType controllerType)
    {
        // The player state is refreshed before the scheme is rebuilt, so the scheme reflects the
        // controller now in use.
        InputManager.UpdatePlayerState();
        MyControlScheme = StaticGetAllControlSchemes(MySteeringMode == SteeringMode.Operator, InputManager.IsKeyboard());
    }

    public void UpdateControlsScheme(PlayerState s)
    {
        // The state argument is not read; the scheme depends only on the steering mode and the
        // keyboard flag.
        MyControlScheme = StaticGetAllControlSchemes(MySteeringMode == SteeringMode.Operator, InputManager.IsKeyboard());
    }


	/// <summary>
	///  Update is called once per frame
	/// </summary>
    public override void Update() {
        base.Update();
        // Update Transforms:
        if (IsDriven)
            MoveCabinParts();
        // Hose wear runs only while the machine is controlled and Machine Axis 2 is off centre.
        // Negative input wears the left hose and positive the right, by the axis magnitude times
        // frame time. For example, an axis of -0.5 over a 0.02 s frame passes 0.01 to the left
        // hose with ArmMoving conditions.
        if (InputManager.GetAxis("Machine Axis 2") != 0 && IsControlled())
        {
            if (InputManager.GetAxis("Machine Axis 2") < 0 && LeftHose)
                LeftHose.UpdateDurability(Mathf.Abs(InputManager.GetAxis("Machine Axis 2")) * Time.deltaTime, CheckAndRepair.EWearConditions.ArmMoving);
            if (InputManager.GetAxis("Machine Axis 2") > 0 && RightHose)
                RightHose.UpdateDurability(Mathf.Abs(InputManager.GetAxis("Machine Axis 2")) * Time.deltaTime, CheckAndRepair.EWearConditions.ArmMoving);

            // Either hose destroyed locks arm 1; nothing in this class clears the lock again.
            if ((LeftHose && LeftHose.IsDestroyed) || (RightHose && RightHose.IsDestroyed))
                ControledJoints.Arms[1].Lock = true;
        }
    }

    /// <summary>
    /// Empty overrides, so shovel trigger enter and exit have no effect on this machine.
    /// </summary>
    internal override void OnTriggerEnterShovel(Collider collider) {

    }

    internal override void OnTriggerExitShovel(Collider collider) {
        
    }

    /// <summary>
    /// Appends one "KoparkaData" entry, holding the joint and digging controllers, to the base
    /// keys; the key name must match the one Deserialize looks for.
    /// </summary>
    public override List<XmlKey> Serialize()
	{
		var childData = base.Serialize();
		var mySpecial = new XmlKoparka();
		mySpecial.ControledJoints = this.ControledJoints;
        mySpecial.Digging = this.Digging;
		childData.Add(new XmlKey("KoparkaData", mySpecial));
		return childData;
	}
	public override void Deserialize(List<XmlKey> data)
	{
		base.Deserialize(data);
		// With no such key the machine keeps its current joint and digging state; SingleOrDefault
		// throws if the list holds the key more than once.
		var first = data.SingleOrDefault(p => p.Key == "KoparkaData");
		if (first != null)
		{
			var mySpecialKey = first;
			// The value is parsed as JSON; a value that isn't a string yields null from the cast
			// and skips the restore.
			var mySpecial = JsonUtility.FromJson(mySpecialKey.Value as string, typeof(XmlKoparka)) as XmlKoparka;
			if (mySpecial != null)
			{
                // Ignores are cleared on the parsed copies before their state is copied into the
                // live controllers.
                mySpecial.ControledJoints.ClearIgnores();
                mySpecial.Digging.ClearIgnores();

				ControledJoints.GetXMLCopyOf(mySpecial.ControledJoints);
                Digging.GetXMLCopyOf(mySpecial.Digging);

                // Runs after the digging state has been restored, so it works from the loaded
                // values.
                Digging.RefreshDirt();
            }
        }
    }

    public override void Teleport(Vector3 pos, Quaternion rot, GoldDigger.DepotPlace depot = null)
    {
        base.Teleport(pos, rot, depot);
    }

	/// <summary>
	///  Moves interior parts of cab in means of visuals
	/// </summary>
	private void MoveCabinParts() {
        // Settings are read on every call, which is once per frame while driven. The layout key
        // follows the mode: ShovelDigCurrentLayout for Operator, ShovelRideCurrentLayout
        // otherwise. Rest angles around X are 25 for the left joystick and -155 for the right.
        SaveData saveData = SaveManager.GetSettingsData();

        //Joystick 1 & 2
        //Left, Right
        if ((saveData.HasKey("ShovelRideCurrentLayout") && MySteeringMode != SteeringMode.Operator) || 
            (saveData.HasKey("ShovelDigCurrentLayout") && MySteeringMode == SteeringMode.Operator)) //when player is in vehicle set layout as a grounded player - its the same variable used there
        {
            // Default maps Axis 1 to the left joystick and Axis 2 to the right, so Axis 1 at 1
            // gives a left X angle of 15 + 25 = 40. A inverts Axis 1, and B drives the left from
            // Axis 2 and the right from inverted Axis 1. An unknown layout string leaves both
            // joysticks where they were.
            switch (MySteeringMode == SteeringMode.Operator ? saveData.GetString("ShovelDigCurrentLayout") : saveData.GetString("ShovelRideCurrentLayout"))
            {
                case "Default":
                    LeftJoystick.localEulerAngles = new Vector3(InputManager.GetAxis("Machine Axis 1") * JoyAngle + 25, InputManager.GetAxis("Machine Axis 3") * JoyAngle, 0);
                    RightJoystick.localEulerAngles = new Vector3(InputManager.GetAxis("Machine Axis 2") * JoyAngle - 155, InputManager.GetAxis("Machine Axis 4") * JoyAngle, 0);
                    break;
                case "A":
                    LeftJoystick.localEulerAngles = new Vector3(-InputManager.GetAxis("Machine Axis 1") * JoyAngle + 25, InputManager.GetAxis("Machine Axis 3") * JoyAngle, 0);
                    RightJoystick.localEulerAngles = new Vector3(InputManager.GetAxis("Machine Axis 2") * JoyAngle - 155, InputManager.GetAxis("Machine Axis 4") * JoyAngle, 0);
                    break;
                case "B":
                    LeftJoystick.localEulerAngles = new Vector3(InputManager.GetAxis("Machine Axis 2") * JoyAngle + 25, InputManager.GetAxis("Machine Axis 3") * JoyAngle, 0);
                    RightJoystick.localEulerAngles = new Vector3(-InputManager.GetAxis("Machine Axis 1") * JoyAngle - 155, InputManager.GetAxis("Machine Axis 4") * JoyAngle, 0);
                    break;
                default:
                    break;
            }
        }
        else
        {
            // With no layout saved for the mode, the tilt matches layout A except that Axis 4 is
            // also inverted on the right joystick.
            LeftJoystick.localEulerAngles = new Vector3(-InputManager.GetAxis("Machine Axis 1") * JoyAngle + 25, InputManager.GetAxis("Machine Axis 3") * JoyAngle, 0);
            RightJoystick.localEulerAngles = new Vector3(InputManager.GetAxis("Machine Axis 2") * JoyAngle - 155, -InputManager.GetAxis("Machine Axis 4") * JoyAngle, 0);
        }

        // The sign of Axis 5 picks which joystick button shows pressed: positive the left,
        // negative the right, zero neither.
        if (InputManager.GetAxis("Machine Axis 5") > 0)
        {
            LeftJoystickButton.Set(true, this, false);
            RightJoystickButton.Set(false, this, false);
        }
        else if (InputManager.GetAxis("Machine Axis 5") < 0)
        {
            LeftJoystickButton.Set(false, this, false);
            RightJoystickButton.Set(true, this, false);
        }
        else
        {
            LeftJoystickButton.Set(false, this, false);
            RightJoystickButton.Set(false, this, false);
        }

        //Pedals
        float y = InputManager.GetAxis("Vertical");
        // Vertical tilts both pedals the same way and Horizontal tilts them opposite ways. With
        // PedalsAngle 5, y = 1 gives left -20 and right 160, and x = 1 gives left -20 and right
        // 150.
        float x = InputManager.GetAxis("Horizontal");
        LeftPedal.localEulerAngles = new Vector3(-25 + PedalsAngle * y + PedalsAngle * x, 0, 0);
        RightPedal.localEulerAngles = new Vector3(155 + PedalsAngle * y - PedalsAngle * x, 0, 0);
    }

    public override ControlScheme GetControlScheme()
    {
        // Built lazily and rebuilt when the steering mode has changed since the last call; the
        // keyboard flag isn't compared here and is refreshed by the controller-change handler.
        if (MyControlScheme == null || _oldSteeringMode != MySteeringMode)
        {
            _oldSteeringMode = MySteeringMode;
            MyControlScheme = StaticGetAllControlSchemes(MySteeringMode == SteeringMode.Operator, InputManager.IsKeyboard());
        }
        return MyControlScheme;
    }

    /// <summary>
    /// Clears and refills a static list with two entries, the ride scheme at index 0 and the dig
    /// scheme at index 1. The map name is then reset to empty. The same list instance is returned
    /// each time, so the next call clears what an earlier caller holds.
    /// </summary>
    public static List<ControlScheme> GetAllControlSchemes(bool keyboard = true)
    {
        MyControlSchemesStaticKeyboard.Clear();

        InputManager.Instance.CurrentMapName = "ShovelRide";
        MyControlSchemesStaticKeyboard.Add(StaticGetAllControlSchemes(false, keyboard));

        InputManager.Instance.CurrentMapName = "ShovelDig";
        MyControlSchemesStaticKeyboard.Add(StaticGetAllControlSchemes(true, keyboard));

        InputManager.Instance.CurrentMapName = string.Empty;

        return MyControlSchemesStaticKeyboard;
    }

    /// <summary>
    /// Every branch replaces the initial scheme and sets CurrentMapName to ShovelRide or ShovelDig
    /// before adding entries. The name is left set on return. Keyboard schemes list fixed camera
    /// presets, six for drive and five for dig. Other controllers get mouse camera axes instead,
    /// with the dig controls before the camera block and the driving controls after it. Every
    /// variant ends with the same teleport, exit, lights, handbrake and engine entries.
    /// </summary>
    public static ControlScheme StaticGetAllControlSchemes(bool op = false, bool keyboard = true)
    {
        ControlScheme ret = new ControlScheme("MACHINE_EXCAVATOR");

        if (keyboard)
        {
            if (!op)
            {
                InputManager.Instance.CurrentMapName = "ShovelRide";
                ret = new ControlScheme("MACHINE_EXCAVATOR_DRIVE");
                ret.AddEntry("CONTROLS_MACHINE_MODE_OPERATOR", "Machine Mode");
                ret.AddLine();

                ret.AddEntry("CONTROLS_MACHINE_CAMERA", "Camera");
                ret.AddEntry("CONTROLS_MACHINE_CAMERA_CABIN", "Camera Cabin");
                ret.AddEntry("CONTROLS_MACHINE_CAMERA_DRIVE", "Camera Drive");
                ret.AddEntry("CONTROLS_MACHINE_CAMERA_ORBIT", "Camera Orbit 1");
                ret.AddEntry("CONTROLS_MACHINE_BUCKET_CAMERA", "Camera Orbit 2");
                ret.AddEntry("CONTROLS_LAST_EXCAVATOR_CAMERA", "Camera Orbit 3");
                ret.AddLine();

                ret.AddEntry("CONTROLS_MACHINE_THROTTLE", "Vertical", Pole.Positive);
                ret.AddEntry("CONTROLS_MACHINE_BRAKE", "Vertical", Pole.Negative);
                ret.AddEntry("CONTROLS_MACHINE_TURN_LEFT", "Horizontal", Pole.Negative);
                ret.AddEntry("CONTROLS_MACHINE_TURN_RIGHT", "Horizontal", Pole.Positive);

                ret.AddLine();
                ret.AddEntry("CONTROLS_TELEPORT_NEXT", "TeleportNext");
                ret.AddEntry("CONTROLS_TELEPORT_PREV", "TeleportPrev");
                ret.AddEntry("CONTROLS_MACHINE_EXIT", "Action");
                ret.AddEntry("CONTROLS_MACHINE_HEADLIGHTS", "Lights");
                ret.AddEntry("CONTROLS_MACHINE_HANDBRAKE", "Handbrake");
                ret.AddEntry("CONTROLS_MACHINE_ENGINE", "Engine");
            }
            else
            {
                ret = new ControlScheme("MACHINE_EXCAVATOR_DIGGING");
                InputManager.Instance.CurrentMapName = "ShovelDig";
                ret.AddEntry("CONTROLS_MACHINE_MODE_DRIVER", "Machine Mode");
                ret.AddLine();

                ret.AddEntry("CONTROLS_EXCAVATOR_BUCKET_UP", "Machine Axis 4", Pole.Positive);
                ret.AddEntry("CONTROLS_EXCAVATOR_BUCKET_DOWN", "Machine Axis 4", Pole.Negative);
                ret.AddEntry("CONTROLS_EXCAVATOR_BUCKET_CLOSE", "Machine Axis 5", Pole.Negative);
                ret.AddEntry("CONTROLS_EXCAVATOR_BUCKET_OPEN", "Machine Axis 5", Pole.Positive);
                ret.AddLine();

                ret.AddEntry("CONTROLS_EXCAVATOR_ARM_UP", "Machine Axis 1", Pole.Positive);
                ret.AddEntry("CONTROLS_EXCAVATOR_ARM_DOWN", "Machine Axis 1", Pole.Negative);
                ret.AddEntry("CONTROLS_EXCAVATOR_ARM2_UP", "Machine Axis 2", Pole.Positive);
                ret.AddEntry("CONTROLS_EXCAVATOR_ARM2_DOWN", "Machine Axis 2", Pole.Negative);
                ret.AddLine();

                ret.AddEntry("CONTROLS_MACHINE_CAMERA", "Camera");
                ret.AddEntry("CONTROLS_MACHINE_CAMERA_CABIN", "Camera Cabin");
                ret.AddEntry("CONTROLS_MACHINE_CAMERA_DRIVE", "Camera Drive");
                ret.AddEntry("CONTROLS_MACHINE_CAMERA_ORBIT", "Camera Orbit 1");
                ret.AddEntry("CONTROLS_MACHINE_BUCKET_CAMERA", "Camera Orbit 2");
                ret.AddLine();

                ret.AddEntry("CONTROLS_MACHINE_ROTATE_LEFT", "Machine Axis 3", Pole.Negative);
                ret.AddEntry("CONTROLS_MACHINE_ROTATE_RIGHT", "Machine Axis 3", Pole.Positive);
                ret.AddLine();

                ret.AddEntry("CONTROLS_TELEPORT_NEXT", "TeleportNext");
                ret.AddEntry("CONTROLS_TELEPORT_PREV", "TeleportPrev");
                ret.AddEntry("CONTROLS_MACHINE_EXIT", "Action");
                ret.AddEntry("CONTROLS_MACHINE_HEADLIGHTS", "Lights");
                ret.AddEntry("CONTROLS_MACHINE_HANDBRAKE", "Handbrake");
                ret.AddEntry("CONTROLS_MACHINE_ENGINE", "Engine");
            }
        }
        else
        {
            if (!op)
            {
                ret = new ControlScheme("MACHINE_EXCAVATOR_DRIVE");
                InputManager.Instance.CurrentMapName = "ShovelRide";
                ret.AddEntry("CONTROLS_MACHINE_MODE_OPERATOR", "Machine Mode");
            }
            else
            {
                ret = new ControlScheme("MACHINE_EXCAVATOR_DIGGING");
                InputManager.Instance.CurrentMapName = "ShovelDig";
                ret.AddEntry("CONTROLS_MACHINE_MODE_DRIVER", "Machine Mode");
            }
            // Operator-only block: bucket, both arms and rotation, which the drive scheme omits.
            if (op)
            {
                ret.AddLine();
                ret.AddEntry("CONTROLS_EXCAVATOR_BUCKET_UP", "Machine Axis 4", Pole.Positive);
                ret.AddEntry("CONTROLS_EXCAVATOR_BUCKET_DOWN", "Machine Axis 4", Pole.Negative);
                ret.AddEntry("CONTROLS_EXCAVATOR_BUCKET_OPEN", "Machine Axis 5", Pole.Positive);
                ret.AddEntry("CONTROLS_EXCAVATOR_BUCKET_CLOSE", "Machine Axis 5", Pole.Negative);
                ret.AddLine();
                ret.AddEntry("CONTROLS_EXCAVATOR_ARM_UP", "Machine Axis 1", Pole.Positive);
                ret.AddEntry("CONTROLS_EXCAVATOR_ARM_DOWN", "Machine Axis 1", Pole.Negative);
                ret.AddEntry("CONTROLS_EXCAVATOR_ARM2_UP", "Machine Axis 2", Pole.Positive);
                ret.AddEntry("CONTROLS_EXCAVATOR_ARM2_DOWN", "Machine Axis 2", Pole.Negative);
                ret.AddLine();
                ret.AddEntry("CONTROLS_MACHINE_ROTATE_LEFT", "Machine Axis 3", Pole.Negative);
                ret.AddEntry("CONTROLS_MACHINE_ROTATE_RIGHT", "Machine Axis 3", Pole.Positive);
            }
            ret.AddLine();

            ret.AddEntry("CONTROLS_MACHINE_CAMERA", "Camera");
            ret.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_X_POS", "Mouse X", Pole.Positive);
            ret.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_Y_POS", "Mouse Y", Pole.Positive);
            ret.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_X_NEG", "Mouse X", Pole.Negative);
            ret.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_Y_NEG", "Mouse Y", Pole.Negative);

            // Driving axes appear only in the drive scheme, after the camera block.
            if (!op)
            {
                ret.AddLine();
                ret.AddEntry("CONTROLS_MACHINE_THROTTLE", "Vertical", Pole.Positive);
                ret.AddEntry("CONTROLS_MACHINE_BRAKE", "Vertical", Pole.Negative);
                ret.AddEntry("CONTROLS_MACHINE_TURN_LEFT", "Horizontal", Pole.Negative);
                ret.AddEntry("CONTROLS_MACHINE_TURN_RIGHT", "Horizontal", Pole.Positive);
            }
            ret.AddLine();
            ret.AddEntry("CONTROLS_TELEPORT_NEXT", "TeleportNext");
            ret.AddEntry("CONTROLS_TELEPORT_PREV", "TeleportPrev");
            ret.AddEntry("CONTROLS_MACHINE_EXIT", "Action");
            ret.AddEntry("CONTROLS_MACHINE_HEADLIGHTS", "Lights");
            ret.AddEntry("CONTROLS_MACHINE_HANDBRAKE", "Handbrake");
            ret.AddEntry("CONTROLS_MACHINE_ENGINE", "Engine");
        }

        return ret;
    }

    public override DisplayParameters GetDisplayParameters()
    {
        // Created once, so the localized name is fetched on the first call only.
        if (MyDisplayParameters == null)
        {
            MyDisplayParameters = new DisplayParameters(new LocalizationKey("MACHINE_EXCAVATOR").GetLocalized());
        }
        return MyDisplayParameters;
    }


    public override CircleMenuSetup GetCircleSetup()
    {
        // A new setup on each call: lights up, exit left, engine right and nothing down.
        return new CircleMenuSetup { Up = Icons.IconType.Lights, Down = Icons.IconType.None, Left = Icons.IconType.ExitMachine, Right = Icons.IconType.Engine };
    }
}
