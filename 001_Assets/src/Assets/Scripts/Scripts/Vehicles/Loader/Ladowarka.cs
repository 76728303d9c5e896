/*
 * Drives a wheel loader that steers with two axle joints turned in opposite directions. Awake
 * registers the enabled arm, digging and pushing sub-controllers with the base MachineController.
 * Start caches the centre of mass, sizes the wheel-position buffer and subscribes to input-device
 * and player-state events. On each call, MachineMove turns steering input into joint speeds and
 * slides the body sideways to match the axles' lateral offset. It also remaps throttle and brake
 * into the vehicle's input channel and mirrors that channel to an optional rear body. Update
 * handles mode toggles and visuals, and the static methods build the control schemes while the
 * "LoaderRide" map is active.
 */
using static EnterVehicleController;
using System.Collections.Generic;
using Rewired;
using SaveSystem;
using UnityEngine;
using VehiclePhysics;

public class Ladowarka : MachineController, ISerializableComponent
{
	[Header("LOADER")] public Mesh BrokenWheelMesh;
	[Header("LOADER")] public Mesh FixedWheelMesh;
	public bool SmallBrakeOnIdle;
	public DiggingController Digging;
	public DiggingShovelController PushingDirt;
	public AnimatedJoint SteeringJoint;
	public AnimatedJoint BackSteeringJoint;
	public Transform FrontAxlePivot;
	public Transform BackAxlePivot;
	public HingeJoint HSteeringJoint;
	public HingeJoint HBackSteeringJoint;
	public Transform WheelAxle;
	public Transform BackWheelAxle;
	public float SteerSpeed;
	public AnimationCurve SteeringToSpeed;
	public VPWheelCollider LeftFrontWheel;
	public Transform LeftFrontWheelMesh;
	public VPWheelCollider RFrontWheel;
	public Transform RFrontWheelMesh;
	public float DefaultMaxSteerAngle = 15;
	public JointsController ControledJoints;
	Vector3 _startComPos;
	protected ControlScheme MyControlScheme;
	SteeringMode _oldSteeringMode;
	public bool ManuveringMode;
	public Transform FrontAxleGeom;
	public Transform BackAxleGeom;
	public ConfigurableJoint CSteeringJoint;

	[Header("CABIN")] public InterpolatedShifter LeftKnob;
	public InterpolatedShifter RightKnob;
	public VehicleBase VehicleBack;

	/// <summary>
	/// Sub-controllers are added before base.Awake runs. PushingDirt is given the Digging instance
	/// even when Digging itself is disabled, and Digging only digs while accelerating.
	/// </summary>
	public override void Awake()
	{
		if (ControledJoints.Enabled) AddController(ControledJoints);
		if (Digging.Enabled)
		{
			Digging.DigOnlyWhenAccelerating = true;
			AddController(Digging);
		}

		if (PushingDirt.Enabled)
		{
			AddController(PushingDirt);
			PushingDirt.DiggingControllerReference = Digging;
		}

		// Only fills in a type when none was configured, so a type set on the component wins.
		if (Type == MachineType.None) Type = MachineType.Loader;
		base.Awake();
		Steer = 0;
		// These pivot distances from the parent origin are the arm lengths MachineMove multiplies
		// by the sine of each joint angle. Start later assigns a different EngineStartEvent.
		_frontMag = FrontAxlePivot.localPosition.magnitude;
		_backMag = BackAxlePivot.localPosition.magnitude;
		EngineStartEvent = GameplayEvent.ShovelEngineStarted;
	}

	/// <summary>
	/// The wheel-position buffer is allocated here with one slot per wheel state, so MachineMove
	/// and its loops need Start to have run first.
	/// </summary>
	public override void Start()
	{
		ControledJoints.SetupVirtual();
		base.Start();
		MySteeringMode = SteeringMode.Driver;

		_startComPos = MyVehicleController.centerOfMass.localPosition;
		EngineStartEvent = GameplayEvent.LoaderEngineStarted;
		EnterEvent = GameplayEvent.EnterLoader;
		ExitEvent = GameplayEvent.ExitLoader;
		InputManager.Instance.onUsedControllerChange += Instance_onUsedControllerChange;
		_oldWheelPos = new Vector3[MyVehicleController.wheelState.Length];
		EnterVehicle.OnPlayerStateChange += UpdateControlsScheme;
	}

	/// <summary>
	/// The player state passed in is ignored; the scheme is always rebuilt for the current input
	/// device.
	/// </summary>
	public virtual void UpdateControlsScheme(PlayerState s)
	{
		MyControlScheme = StaticGetAllControlSchemes(!InputManager.IsKeyboard());
	}

	protected virtual void Instance_onUsedControllerChange(ControllerType controllerType)
	{
		PrepareControlScheme();
	}

	protected override void MachineMove(float accelerate, float steer)
	{
		var data = MyVehicleController.data.Get(Channel.Input);
		var wheelData = MyVehicleController.data.Get(Channel.Vehicle);
		// The raw channel value is in thousandths, so 2500 becomes 2.5 m/s.
		float speed = wheelData[0] / 1000.0f; // m/s
		float desiredSteer = 0;
		// The curve is sampled at speed over 5, so 2.5 m/s evaluates it at 0.5. The result caps
		// only the self-centring speed, not speed from direct input.
		float maxAngle = SteerSpeed * SteeringToSpeed.Evaluate(Mathf.Abs(speed) / 5.0f);
		if (HandbrakeOn == false)
		{
			// With input, the joint speed is proportional to the input. With no input while
			// moving, the speed points back toward zero angle: at 10° with maxAngle 6 it is -6.
			// When stopped, or with the handbrake on, the speed is 0 and the joint holds.
			if (steer != 0)
				desiredSteer = SteerSpeed * steer;
			else if (Mathf.Abs(speed) > 0.0f)
				desiredSteer = Mathf.Clamp(-SteeringJoint.Angle, -maxAngle, maxAngle);
		}
		else desiredSteer = 0f;

		Debug1 = speed;

		// Wheel positions are recorded before the sideways move so the loop further down can
		// measure how far that move carried each wheel.
		for (int i = 0; i < _oldWheelPos.Length; i++)
		{
			_oldWheelPos[i] = MyVehicleController.wheelState[i].wheelCol.transform.position;
		}

		float steerRatio = 1f;
		SteeringJoint.Min = -DefaultMaxSteerAngle * steerRatio;
		SteeringJoint.Max = DefaultMaxSteerAngle * steerRatio;
		SteeringJoint.TargetSpeed = desiredSteer;
		WheelAxle.localRotation = Quaternion.Euler(0, SteeringJoint.Angle, 0);

		BackSteeringJoint.Min = -DefaultMaxSteerAngle * steerRatio;
		BackSteeringJoint.Max = DefaultMaxSteerAngle * steerRatio;
		// The back joint gets the negated speed, so the two axles turn in opposite directions
		// within the same ±DefaultMaxSteerAngle limits.
		BackSteeringJoint.TargetSpeed = -desiredSteer;
		BackWheelAxle.localRotation = Quaternion.Euler(0, BackSteeringJoint.Angle, 0);

		Vector3 centerPos = (FrontAxlePivot.position + BackAxlePivot.position) / 2;
		MyVehicleController.centerOfMass.position = centerPos;

		// Each axle's lateral offset is sin(angle) times its pivot distance, for example sin 15° ×
		// 2 m ≈ 0.52 m. The two offsets are averaged, and only the change since the previous call
		// is applied along -right, with _oldDist holding the running total.
		var axleDistFront = Mathf.Sin(SteeringJoint.Angle * Mathf.Deg2Rad) * _frontMag;
		var axleDistBack = Mathf.Sin(-BackSteeringJoint.Angle * Mathf.Deg2Rad) * _backMag;
		float elDist = (axleDistFront + axleDistBack) / 2f;
		var relativeElDist = elDist - _oldDist;
		MyRigidbody.MovePosition(MyRigidbody.position - MyRigidbody.transform.right * relativeElDist);
		_oldDist = elDist;

		// The translation velocity is the per-wheel displacement divided by the fixed step, so a
		// 0.01 m shift at a 0.02 s step gives 0.5 m/s.
		for (int i = 0; i < _oldWheelPos.Length; i++)
		{
			MyVehicleController.wheelState[i].wheelVelocityFromTranslation =
				(MyVehicleController.wheelState[i].wheelCol.transform.position - _oldWheelPos[i]) /
				Time.fixedDeltaTime;
		}

		var targetVec = new Vector3(0, steer * SteerSpeed, 0);
		if (CSteeringJoint)
			CSteeringJoint.targetAngularVelocity = targetVec;

		// With manual gears, pressing throttle while rolling backward faster than 0.5 m/s becomes
		// braking, but only when vehicle slot 11 is non-negative.
		if (!AutoGears)
		{
			if (Accelerate > 0.1f && speed < -0.5f && wheelData[11] >= 0)
			{
				Brake = Mathf.Max(Accelerate, Brake);
				Accelerate = 0;
			}
		}
		else
		{
			// With automatic gears, the same reversal applies without the slot-11 check. Below 0.5
			// m/s, the brake instead acts as throttle with input slot 5 forced to -1, and throttle
			// alone forces slot 5 to 1.
			if (Accelerate > 0 && speed < -0.5f)
			{
				Brake = Mathf.Max(Accelerate, Brake);
				Accelerate = 0;
			}
			else if (speed < 0.5f)
			{
				if (Brake > 0)
				{
					if (data[5] > -1)
						data[5] = -1;
					Accelerate = Mathf.Max(Accelerate, Brake);
					Brake = 0;
				}
				else
				{
					if (Accelerate > 0 && data[5] < 1)
						data[5] = 1;
				}
			}
		}

		// A 0.1 holding brake is applied only when both pedals are fully released.
		if (Accelerate == 0 && SmallBrakeOnIdle && Brake == 0)
			Brake = 0.1f;
		// Euler y lies in 0–360, so angles above 180 are shifted negative before being mapped to
		// -1..1. With the default of 15, 345° becomes -15, then 0, then -1; angles beyond the
		// limit clamp.
		Steer = Mathf.InverseLerp(-DefaultMaxSteerAngle, DefaultMaxSteerAngle,
			WheelAxle.localRotation.eulerAngles.y > 180
				? WheelAxle.localRotation.eulerAngles.y - 360
				: WheelAxle.localRotation.eulerAngles.y)*2f - 1f;
		// Pedal values are stored as integers scaled by 10000, so 0.35 becomes 3500.
		data[1] = (int) (Accelerate*10000f);
		data[2] = (int) (Brake*10000f);
		data[3] = (int) ((HandbrakeOn ? 1f : 0f)*10000f);

		// The rear body receives a full copy of the input channel only for negative raw
		// acceleration with no brake. Otherwise its slots 1, 2 and 5 are zeroed. The copy assumes
		// the rear array is at least as long as the front one.
		if (VehicleBack)
		{
			var backData = VehicleBack.data.Get(Channel.Input);
			if (accelerate < 0f && Brake == 0f)
			{
				System.Array.Copy(data, backData, data.Length);
			}
			else
			{
				backData[2] = 0;
				backData[1] = 0;
				backData[5] = 0;
			}
		}
	}
    /// <summary>
    /// Set once in Awake from the pivot positions.
    /// </summary>
    public float _frontMag;
    public float _backMag;
	/// <summary>
	/// Accumulated lateral offset already applied to the body; it is the baseline for the next
	/// call's delta.
	/// </summary>
	public float _oldDist;
    public float Debug1;
    public float Debug2;
    public Vector3 DebugV1;
    public Vector3 DebugV2;

	/// <summary>
	/// Both bodies are made kinematic while they are placed, so physics does not act mid-move. The
	/// rear body gets the same position and rotation as the loader, and both are made dynamic again
	/// afterward.
	/// </summary>
	public override void Teleport(Vector3 pos, Quaternion rot, GoldDigger.DepotPlace depot)
	{
		Rigidbody body = null;
		if (VehicleBack)
			body = VehicleBack.GetComponent<Rigidbody>();
		Stop();
		MyRigidbody.isKinematic = true;
		if (body)
		{
			body.isKinematic = true;
			body.transform.rotation = rot;
			body.transform.position = pos;
		}

		transform.rotation = rot;
		transform.position = pos;

        MyRigidbody.isKinematic = false;
		if(body)
			body.isKinematic = false;
	}

    /// <summary>
    /// Wheel positions sampled before the sideways move; indexed like the vehicle's wheel states.
    /// </summary>
    protected Vector3[] _oldWheelPos;

	public override void Update()
	{
		// The ManuveringMode toggle raises the automatic second-gear threshold to 40, or restores
		// it to 2.
		base.Update();
		if (InputManager.GetButtonDown("ManuveringMode"))
		{
			ManuveringMode = !ManuveringMode;
			if (ManuveringMode)
				MyVehicleController.gearbox.auto2ndGearMinSpeed = 40;
			else
				MyVehicleController.gearbox.auto2ndGearMinSpeed = 2;
		}

		if (InputManager.GetButtonDown("LockDiff"))
		{
			SwitchDifferential();
		}

		// Wheel states 0 and 1 are treated as the front pair and 2 and 3 as the back pair. The
		// axle mesh spans the two wheel positions and is rotated by the larger of their angular
		// velocities.
		if (FrontAxleGeom)
		{
			var angularVelocity = Mathf.Max(MyVehicleController.wheelState[0].angularVelocity, MyVehicleController.wheelState[1].angularVelocity);
			var pos1 = MyVehicleController.wheelState[0].wheelCol.wheelTransform.position;
			var pos2 = MyVehicleController.wheelState[1].wheelCol.wheelTransform.position;
			FrontAxleGeom.position = pos1;
			FrontAxleGeom.right = pos2 - pos1;
			FrontAxleGeom.Rotate(angularVelocity, 0, 0);
		}

		if (BackAxleGeom)
		{
			var angularVelocity = Mathf.Max(MyVehicleController.wheelState[2].angularVelocity, MyVehicleController.wheelState[3].angularVelocity);
			var pos1 = MyVehicleController.wheelState[2].wheelCol.wheelTransform.position;
			var pos2 = MyVehicleController.wheelState[3].wheelCol.wheelTransform.position;
			BackAxleGeom.position = pos1;
			BackAxleGeom.right = pos2 - pos1;
			BackAxleGeom.Rotate(angularVelocity, 0, 0);
		}

		// Each knob maps the arm axis from -1..1 to 1..0, so an axis of 0 sits at 0.5. The first
		// two arms drive the left and right knobs.
		if (ControledJoints.Arms.Length > 1)
		{
			Shifters.PedalAccelerate.Set(Accelerate, Time.deltaTime);
			Shifters.PedalBrake.Set(Brake, Time.deltaTime);
			LeftKnob.Set(0.5f - ControledJoints.Arms[0].AxisValue * 0.5f, Time.deltaTime);
			RightKnob.Set(0.5f - ControledJoints.Arms[1].AxisValue * 0.5f, Time.deltaTime);
		}
	}

	/// <summary>
	/// Intentionally empty, so shovel trigger events do nothing on this machine.
	/// </summary>
	internal override void OnTriggerEnterShovel(Collider collider)
	{
	}

	internal override void OnTriggerExitShovel(Collider collider)
	{
	}

	/// <summary>
	/// The cached scheme is reused until the steering mode changes or no scheme exists yet.
	/// </summary>
	public override ControlScheme GetControlScheme()
	{
		if (MyControlScheme == null || _oldSteeringMode != MySteeringMode)
		{
			_oldSteeringMode = MySteeringMode;
			MyControlScheme = StaticGetAllControlSchemes(!InputManager.IsKeyboard());
		}

		return MyControlScheme;
	}

	/// <summary>
	/// Joint and digging state is appended after the base keys under the "LadowarkaData" key.
	/// </summary>
	public override List<XmlKey> Serialize()
	{
		var keys = base.Serialize();
		var loaderData = new XmlKoparka
		{
			ControledJoints = ControledJoints,
			Digging = Digging
		};
		keys.Add(new XmlKey("LadowarkaData", loaderData));
		return keys;
	}

	/// <summary>
	/// Built lazily on the first call and cached afterward.
	/// </summary>
	public override DisplayParameters GetDisplayParameters()
	{
		if (MyDisplayParameters == null)
		{
			MyDisplayParameters = new DisplayParameters(
				new LocalizationKey("MACHINE_WHEEL_LOADER").GetLocalized());
		}

		return MyDisplayParameters;
	}

	#region LoaderControlSchemes

	/// <summary>
	/// Destroys the joint controller's VirtualReference object, if one exists, together with this
	/// component.
	/// </summary>
	void OnDestroy()
	{
		if (ControledJoints.VirtualReference)
			Destroy(ControledJoints.VirtualReference.gameObject);
	}

	void PrepareControlScheme()
	{
		MyControlScheme = StaticGetAllControlSchemes(!InputManager.IsKeyboard());
	}

	/// <summary>
	/// The keyboard flag is inverted into isPad. The static list is cleared on every call, so it
	/// holds exactly one scheme and is shared by all callers.
	/// </summary>
	public static List<ControlScheme> GetAllControlSchemes(bool keyboard = true)
	{
		if (keyboard)
		{
			MyControlSchemesStaticKeyboard.Clear();
			InputManager.Instance.CurrentMapName = "LoaderRide";
			MyControlSchemesStaticKeyboard.Add(StaticGetAllControlSchemes(!keyboard));
			InputManager.Instance.CurrentMapName = string.Empty;
			return MyControlSchemesStaticKeyboard;
		}
		else
		{
			MyControlSchemesStaticPad.Clear();
			InputManager.Instance.CurrentMapName = "LoaderRide";
			MyControlSchemesStaticPad.Add(StaticGetAllControlSchemes(!keyboard));
			InputManager.Instance.CurrentMapName = string.Empty;
			return MyControlSchemesStaticPad;
		}
	}

	/// <summary>
	/// Entries are added while "LoaderRide" is the current map name, which is reset to empty before
	/// returning. Pads get camera-axis rows, and keyboards get the camera view buttons instead.
	/// </summary>
	public static ControlScheme StaticGetAllControlSchemes(bool isPad = false)
	{
		ControlScheme shovelScheme = new ControlScheme("MACHINE_WHEEL_LOADER");
		InputManager.Instance.CurrentMapName = "LoaderRide";
		shovelScheme.AddEntry("CONTROLS_LOADER_ARM_UP", "Machine Axis 1", Pole.Positive);
		shovelScheme.AddEntry("CONTROLS_LOADER_ARM_DOWN", "Machine Axis 1", Pole.Negative);
		shovelScheme.AddEntry("CONTROLS_DOZER_BLADE_UP", "Machine Axis 2", Pole.Positive);
		shovelScheme.AddEntry("CONTROLS_DOZER_BLADE_DOWN", "Machine Axis 2", Pole.Negative);
		shovelScheme.AddLine();

		if (isPad)
		{
			shovelScheme.AddEntry("CONTROLS_MACHINE_CAMERA", "Camera");
			shovelScheme.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_X_POS", "Mouse X", Pole.Positive);
			shovelScheme.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_Y_POS", "Mouse Y", Pole.Positive);
			shovelScheme.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_X_NEG", "Mouse X", Pole.Negative);
			shovelScheme.AddEntry("CONTROLS_MACHINE_CAMERA_AXIS_Y_NEG", "Mouse Y", Pole.Negative);
			shovelScheme.AddLine();
		}
		else
		{
			shovelScheme.AddEntry("CONTROLS_MACHINE_CAMERA", "Camera");
			shovelScheme.AddEntry("CONTROLS_MACHINE_CAMERA_CABIN", "Camera Cabin");
			shovelScheme.AddEntry("CONTROLS_MACHINE_CAMERA_DRIVE", "Camera Drive");
			shovelScheme.AddEntry("CONTROLS_MACHINE_CAMERA_ORBIT", "Camera Orbit 1");
			shovelScheme.AddLine();
		}

		shovelScheme.AddEntry("CONTROLS_MACHINE_THROTTLE", "Vertical", Pole.Positive);
		shovelScheme.AddEntry("CONTROLS_MACHINE_BRAKE", "Vertical", Pole.Negative);
		shovelScheme.AddEntry("CONTROLS_MACHINE_TURN_LEFT", "Horizontal", Pole.Negative);
		shovelScheme.AddEntry("CONTROLS_MACHINE_TURN_RIGHT", "Horizontal", Pole.Positive);
		shovelScheme.AddLine();
		shovelScheme.AddEntry("CONTROLS_TELEPORT_NEXT", "TeleportNext");
		shovelScheme.AddEntry("CONTROLS_TELEPORT_PREV", "TeleportPrev");
		shovelScheme.AddEntry("CONTROLS_MACHINE_LOCK_DIFF", "LockDiff");
		shovelScheme.AddEntry("CONTROLS_MACHINE_EXIT", "Action");
		shovelScheme.AddEntry("CONTROLS_MACHINE_HEADLIGHTS", "Lights");

		shovelScheme.AddEntry("CONTROLS_MACHINE_HANDBRAKE", "Handbrake");
		shovelScheme.AddEntry("CONTROLS_MACHINE_ENGINE", "Engine");
		InputManager.Instance.CurrentMapName = string.Empty;
		return shovelScheme;
	}

	#endregion

    /// <summary>
    /// After the base call, both the centre and axle differentials flip together. TorqueBias
    /// becomes Locked, and any other type becomes TorqueBias, with DifferentialOn updated to match.
    /// </summary>
    public override void SwitchDifferential()
    {
        base.SwitchDifferential();
        if (MyVehicleController.centerDifferential.type == Differential.Type.TorqueBias)
        {
            DifferentialOn = true;
            MyVehicleController.centerDifferential.type = Differential.Type.Locked;
            MyVehicleController.differential.type = Differential.Type.Locked;
        }
        else
        {
            DifferentialOn = false;
            MyVehicleController.centerDifferential.type = Differential.Type.TorqueBias;
            MyVehicleController.differential.type = Differential.Type.TorqueBias;
        }
    }
}
