/*
 * Runs one drivable machine on top of a VehiclePhysics vehicle. Awake registers the
 * sub-controllers (entering, fuel, battery, pressure and the rest), and Update and FixedUpdate
 * read input, move and guard the vehicle, then pass each tick on to every registered controller.
 * FixedUpdate turns the vertical and horizontal axes into accelerate, brake and steer values,
 * charges or drains pressure, calls the overridable MachineMove, and reads engine speed and gear
 * back from the vehicle data bus. Starting the engine goes through a timed starter in
 * ControlEngineStart that ends in StartEngine, which checks battery and fuel first. A ring of
 * recent grounded poses lets a flipped machine be put back, and saving and loading go through
 * Serialize, Deserialize and AfterDeserialize, which also hand off to several sub-controllers.
 */
using static EnterVehicleController;
using System;
using System.Collections.Generic;
using System.Linq;
using GoldDigger;
using static GoldDigger.CircleMenu;
using Rewired;
using SaveSystem;
using UnityEngine;
using VehiclePhysics;
using VPSchema;

[Serializable]
public class MachineController : MonoBehaviour, ISerializableComponent
{
    [Header("MACHINE: Global")]

    public Rigidbody MyRigidbody;
    public BoxCollider MyBoundsBox;
    public bool HasOperatorMode;
    public bool FrontWhereArm;

    [Header("Fly")]

    public AudioClip FlyClip;
    private AudioSource FlySource;
    private bool IsFlying;

    [Header("MACHINE: Controllers")]

    public EnterVehicleController EnterVehicle;
    public FuelController Fuel;
    public BatteryController Battery;
    public PressureController Pressure;
    public DisplayController Display;
    public LightsController Lights;
    public PistonsController Pistons;
    public ExhaustController Exhaust;
    public ShiftersController Shifters;
    public FaultController Fault; 
    public MachineRepairController Repair;
    public SoundController SoundController;

    /// <summary>
    /// Found in Awake with GetComponent; nearly every physics, gear, speed and RPM query in this
    /// class reads its data bus, so the machine needs a VPVehicleController on the same GameObject.
    /// </summary>
    protected VPVehicleController MyVehicleController { get; private set; }

    /// <summary>
    /// Set by subclasses and restored from save; DetectDiffEnable reads it to pick which of its two
    /// hints (turn on or turn off) to time.
    /// </summary>
    internal bool DifferentialOn = false;

    public bool HandbrakeOn { get; private set; }

    public bool AutoGears { get; set; }
    public int Gear { get; protected set; }
    public float Accelerate { get; protected set; }
    public float Brake { get; protected set; }
    public float Steer { get; protected set; }
    /// <summary>
    /// Multiplies both input axes in FixedUpdate, which resets it to 1 at the start of each step.
    /// IsReversing reads its sign to decide which speed direction counts as reversing.
    /// </summary>
    internal float VerticalAxisReverse = 1;

    /// <summary>
    /// Filled only through AddController, and in the order AddController is called; Start, Update,
    /// FixedUpdate and AfterDeserialize are forwarded in that order.
    /// </summary>
    private List<Controller> Controllers = new List<Controller>();

    [Header("MACHINE: Engine")]
    public float MaxEnginePitchChange = 1;

    /// <summary>
    /// Forward plus reverse gear ratio counts, used as the denominator in GetAbsoluteGearPct.
    /// </summary>
    private int NumberOfGears;
    public MachineType Type;

    internal GameplayEvent EnterEvent = GameplayEvent.EnterVehicle;
    internal GameplayEvent ExitEvent = GameplayEvent.ExitVehicle;
    public GameplayEvent EngineStartEvent { get; protected set; }

    public bool IsDriven { get; set; }
    public bool IsOperated { get; set; }
    public bool IsEngineStarted { get; protected set; }
    public bool IsTryingToReverse { get; protected set; }
    public bool IsBreaking { get; protected set; }

    public float EngineChargePct { get; protected set; }

    public Action<bool> OnEngineStartStop;

    /// <summary>
    /// The one flag behind IsControlled; SetControlled also registers or clears this machine on the
    /// Player singleton.
    /// </summary>
    protected bool Controlled = false;

    public bool SteerOnEngineOff;
    private AudioSource SteeringModeSource;
    public SteeringMode MySteeringMode { get; protected set; }
    public SteeringMode SteeringModeToRestore;

    public IKControl WorkerPerson;

    private List<TrailEffect> TrailEffects;
    private CollisionSounds MyCollisionSounds;

    /// <summary>
    /// Counts down while throttle is held with the handbrake on; zero means not armed. See
    /// FixedUpdate for the cycle.
    /// </summary>
    private float AccelerateWithHandbrakeHoldTimer = 0;
    private float AccelerateWithHandbrakeHoldDurationToShowHint = 1;

    protected DisplayParameters MyDisplayParameters;

    private Quaternion _startingRot;
    private Vector3 _startingPos;

    protected List<ControlScheme> MyControlSchemes = new List<ControlScheme>();
    /// <summary>
    /// Static lists, so they are shared by every MachineController instance rather than held per
    /// machine.
    /// </summary>
    protected static List<ControlScheme> MyControlSchemesStaticKeyboard = new List<ControlScheme>();
    protected static List<ControlScheme> MyControlSchemesStaticPad = new List<ControlScheme>();

    public bool RepairMode = false;
    public float EngineStartedTime;

    /// <summary>
    /// Net count of SetReapair(true) minus SetReapair(false) calls; RepairMode is true while it is
    /// above zero.
    /// </summary>
    int RepairCount = 0;

    /// <summary>
    /// 0-1 pct for Engine temperature Energy(?)
    /// </summary>
    public float Temperature;
    /// <summary>
    /// 0-1 pct for exhaust temperature Energy(?)
    /// </summary>
    public float Temperature2;

    /// <summary>
    /// Ring buffer of ten poses recorded while grounded and in control; _lastposid is the slot the
    /// next record will overwrite. Start fills every slot with the spawn pose so a teleport before
    /// any recording still has a valid target.
    /// </summary>
    private Vector3[] _lastGoodPosition = new Vector3[10];
    private Quaternion[] _lastGoodRotation = new Quaternion[10];
    private int _lastposid;

    /// <summary>
    /// Seconds left until the next pose record; SanityCheck resets it to 0.3 after each record.
    /// </summary>
    private float deltarecord = 0;

    private FadeCamera MyFadeCamera;
    /// <summary>
    /// Holders under this machine, excluding RepairHolder ones; Teleport drops whatever they hold
    /// before moving.
    /// </summary>
    private Holder[] _myHolders;
    private SellableObject _mySel;


    // Use this for initialization
    public virtual void Awake()
    {
        // Machines begin braked and in automatic gear mode.
        HandbrakeOn = true;
        AutoGears = true;

        FlySource = Utils.GetNewUIAudioSource(gameObject, true, FlyClip);
        MyVehicleController = GetComponent<VPVehicleController>();
        // Total gear count for GetAbsoluteGearPct, e.g. 5 forward ratios plus 1 reverse ratio
        // gives 6.
        NumberOfGears = MyVehicleController.gearbox.forwardGearRatios.Length + MyVehicleController.gearbox.reverseGearRatios.Length;

        if (MyVehicleController == null)
            Debug.LogError("MachineController requires a VPVehicleController");

        MyCollisionSounds = GetComponent<CollisionSounds>();

        SteeringModeSource = Utils.GetNewUIAudioSource(gameObject, false, null);

        // Each AddController call runs SetController(this) before the controller joins the list,
        // so every controller has its owner set before the Start calls below.
        AddController(EnterVehicle);
        AddController(Fuel);
        AddController(Battery);
        AddController(Pressure);
        AddController(Display);
        AddController(Lights);
        AddController(Pistons);
        AddController(Exhaust);
        AddController(Shifters);
        AddController(Fault);
        AddController(Repair);
        AddController(SoundController);
        
        // Starts the controllers by hand here in Awake, in registration order, since they are
        // plain objects kept in a list.
        Controllers.ForEach(delegate (Controller p) { p.Start(); });

        _mySel = GetComponent<SellableObject>();

        if (Singleton<MenuManager>.IsInstanced() && (bool)Singleton<MenuManager>.Instance.MapMenuOnStart)
        {
            var mapMenu = Singleton<MenuManager>.Instance.MapMenuOnStart as MapMenu;
            if (mapMenu)
            {
                // Uses the SellableObject's descriptor for the icon name, so a MapMenu with no
                // SellableObject on the machine would fail here.
                mapMenu.SpawnMachineMapIcon(Type, transform, _mySel.MyDescriptor.ItemName);
            }
        }
        MyFadeCamera = Camera.main.GetComponent<FadeCamera>();

        // RepairHolder instances are left out, so Teleport never detaches parts held by repair
        // holders.
        _myHolders = GetComponentsInChildren<Holder>().Where(d => (!(d is RepairHolder))).ToArray();

        WorkerPerson = GetComponentInChildren<IKControl>(true);
        if (WorkerPerson)
        {
            // The worker figure starts hidden; AfterDeserialize restarts
            // EnterVehicle.UpdateWorkerPerson for a controlled machine.
            WorkerPerson.gameObject.SetActive(false);
        }

        // Subscribed in Awake and, unlike the hooks in OnEnable, not removed in OnDisable.
        SROptions.Current.OnMachineTurbo += PickupTurboMode;
    }

    #region TurboSpecific
    /// <summary>
    /// Tracks whether the turbo multipliers are applied, so the same scaling is divided back out
    /// exactly once.
    /// </summary>
    private bool _TurboOn = false;
    /// <summary>
    /// Turning on multiplies max RPM and both torque values by 5 and tire friction D by 3. Any call
    /// while turbo is on, including another true, divides them back and clears the flag, e.g. a
    /// maxRpm of 3000 goes to 15000 and then back to 3000.
    /// </summary>
    void PickupTurboMode(bool enableTurbo)
    {
        if (enableTurbo && !_TurboOn)
        {
            MyVehicleController.engine.maxRpm = MyVehicleController.engine.maxRpm * 5;
            MyVehicleController.engine.idleRpmTorque = MyVehicleController.engine.idleRpmTorque * 5;
            MyVehicleController.engine.peakRpmTorque = MyVehicleController.engine.peakRpmTorque * 5;
            MyVehicleController.tireFriction.settings.D *= 3;
            _TurboOn = true;
            return;
        }
        if (_TurboOn)
        {
            MyVehicleController.engine.maxRpm = MyVehicleController.engine.maxRpm / 5;
            MyVehicleController.engine.idleRpmTorque = MyVehicleController.engine.idleRpmTorque / 5;
            MyVehicleController.engine.peakRpmTorque = MyVehicleController.engine.peakRpmTorque / 5;
            MyVehicleController.tireFriction.settings.D /= 3;
            _TurboOn = false;
            return;
        }
    }
    #endregion TurboSpecific

    // Use this for initialization
    public virtual void Start()
    {
        // Fills the whole pose ring with the spawn pose; see _lastGoodPosition.
        for (int i = 0; i < _lastGoodPosition.Length; i++)
        {
            _lastGoodPosition[i] = transform.position;
            _lastGoodRotation[i] = transform.rotation;
        }

        _lastposh = transform.position;
    }

    private Vector3 _lastposh;

    private void Heatmap()
    {
    }

    #region SROptionsHooks
    /// <summary>
    /// Hooks the SROptions machine events and records the pose that SR_OnRespawnMachine returns to;
    /// both happen only if SROptions.Current exists when the machine is enabled.
    /// </summary>
    private void OnEnable()
    {
        if (SROptions.Current != null)
        {
            SROptions.Current.OnSetMaxFuelInMachine += SetMaxFuel;
            SROptions.Current.OnRespawnMachine += SR_OnRespawnMachine;
            SROptions.Current.OnResetMachine += SR_OnResetMachine;
            SROptions.Current.OnTeleportToLot += SR_OnTeleportToLot;

            _startingRot = transform.rotation;
            _startingPos = transform.position;
        }
    }

    public void SR_OnTeleportToLot()
    {
        // All SROptions handlers act only on the machine the player controls, so a broadcast event
        // moves or refuels just that one.
        if (!IsControlled())
        {
            return;
        }
        TeleportToSafePlace();
    }

    private void OnDisable()
    {
        if (SROptions.Current != null)
        {
            SROptions.Current.OnSetMaxFuelInMachine -= SetMaxFuel;
            SROptions.Current.OnRespawnMachine -= SR_OnRespawnMachine;
            SROptions.Current.OnResetMachine -= SR_OnResetMachine;
            SROptions.Current.OnTeleportToLot -= SR_OnTeleportToLot;
        }
    }

    /// <summary>
    /// Puts the machine upright one metre above where it stands. The rigidbody is kinematic while
    /// the transform is written, so physics does not react to the jump.
    /// </summary>
    private void SR_OnResetMachine()
    {
        if (!IsControlled())
        {
            return;
        }
        Stop();
        MyRigidbody.isKinematic = true;
        transform.rotation = Quaternion.identity;
        transform.position = transform.position + Vector3.up;
        MyRigidbody.isKinematic = false;
    }

    /// <summary>
    /// Returns to the pose recorded in OnEnable, or to the default pose when SROptions was missing
    /// then.
    /// </summary>
    private void SR_OnRespawnMachine()
    {
        if (!IsControlled())
        {
            return;
        }
        Stop();
        transform.position = _startingPos;
        transform.rotation = _startingRot;
    }

    private void OnDisble()
    {
        if (SROptions.Current != null)
        {
            SROptions.Current.OnSetMaxFuelInMachine -= SetMaxFuel;
        }
    }

    /// <summary>
    /// Fills the tank only when the fuel controller is enabled and this machine is controlled.
    /// </summary>
    private void SetMaxFuel()
    {
        if (Fuel.Enabled && IsControlled())
        {
            Fuel.TankPct = 1;
        }
    }
    #endregion
    
    // Update is called once per frame
    public virtual void Update()
    {
        // Lowers the depenetration speed to 1 while the gravity gun holds any object, so overlaps
        // with it push this machine out gently instead of at the usual 50.
        if (Singleton<GravityGun>.Instance.PickedObject != null)
        {
            MyRigidbody.maxDepenetrationVelocity = 1;
        }
        else
        {
            MyRigidbody.maxDepenetrationVelocity = 50;
        }

        // The engine starter runs before the repair check below, so a destroyed engine that the
        // starter turns on in this frame is stopped again right away.
        ControlEngineStart();
        Heatmap();

        if (Repair.EngineStopDestroyed && IsEngineStarted)
        {
            this.StopEngine(StopEngineCause.Operator);
        }

        // Toggles between Driver and Operator on release of "Machine Mode", tells the InputManager
        // the player state changed, and saves the result as the mode to restore.
        if (IsControlled() && HasOperatorMode && InputManager.GetButtonUp("Machine Mode"))
        {
            if (MySteeringMode == SteeringMode.Driver)
            {
                MySteeringMode = SteeringMode.Operator;
                InputManager.UpdatePlayerState();
            }
            else if (MySteeringMode == SteeringMode.Operator)
            {
                MySteeringMode = SteeringMode.Driver;
                InputManager.UpdatePlayerState();
            }
            SteeringModeToRestore = MySteeringMode;
        }

        if (IsControlled() && IsDriven)
        {

            // The toggle is allowed only while driving; CheckHandbrakeCond can veto releasing it
            // on a drilling dozer.
            if (InputManager.GetButtonDown("Handbrake") && CheckHandbrakeCond())
            {
                HandbrakeOn = !HandbrakeOn;
            }
        }

        if (IsControlled())
        {
            // GetVelocity is km/h, so km/h times seconds over 3600 gives kilometres, e.g. 36 km/h
            // over 0.02 s adds 0.0002 km.
            Singleton<GameStatistics>.Instance.DriveKilometers += (GetVelocity() * Time.deltaTime) / 3600f;
        }

        UpdateTireSmoke();
        UpdateTemperature();

        // Controllers update after the machine's own tire smoke and temperature, and before
        // SanityCheck.
        Controllers.ForEach(delegate (Controller p) { p.Update(); });

        SanityCheck();

        Wheelparticles();

        if (IsControlled())
        {
            DetectDiffEnable();
        }
    }

    /// <summary>
    /// Vetoes only releasing the handbrake (it is on now) on a DozerDrilling machine. It treats the
    /// first registered controller as a DrillController; if that entry is one and its piston offset
    /// is below 1, a hint is shown and the toggle is refused, otherwise the check passes.
    /// </summary>
    private bool CheckHandbrakeCond()
    {
        if (Type == MachineType.DozerDrilling
            && HandbrakeOn)
        {
            var p = Controllers[0] as DrillController;
            if (p != null && p._PistonOffset < 1f)
            {
                Singleton<HUD>.Instance
                    .ShowHint("SET_DRILL_IN_SAFE_POSITION", 5, string.Empty);
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Plays a wheel's particle system while that wheel is grounded on any physic material not
    /// named "Asphalt", and stops it otherwise. The material is checked only when a
    /// VPGroundMaterialManager instance exists.
    /// </summary>
    private void Wheelparticles()
    {
        foreach (var t in MyVehicleController.wheelState)
        {
            var tWheelCol = t.wheelCol;
            if (tWheelCol.MyParticle)
            {
                var madeByLoader = false;
                if (VPGroundMaterialManager.Instance && t.groundMaterial != null && t.groundMaterial.physicMaterial != null)
                {
                    madeByLoader = (t.groundMaterial.physicMaterial.name == "Asphalt");
                }
                if (t.grounded && !madeByLoader)
                {
                    if (!tWheelCol.MyParticle.isPlaying)
                        tWheelCol.MyParticle.Play();
                }
                else
                {
                    if (tWheelCol.MyParticle.isPlaying)
                        tWheelCol.MyParticle.Stop();
                }
            }
        }
    }

    /// <summary>
    /// For the controlled machine it keeps the pose ring and recovers flips. For any other machine
    /// it sends the machine to the closest claim once linear speed passes 50 or angular speed
    /// passes 3.
    /// </summary>
    protected virtual void SanityCheck()
    {
        if (IsControlled())
        {
            var grounded = false;
            foreach (var t in MyVehicleController.wheelState)
            {
                // Any single grounded wheel counts as grounded.
                grounded |= t.grounded;
            }

            //if one tire is on the ground
            if (grounded)
            {
                deltarecord -= Time.deltaTime;
                if (deltarecord < 0)
                {
                    // record position
                    deltarecord = 0.3f;
                    // Records every 0.3 s while grounded; _lastposid then moves to the oldest
                    // slot, wrapping after ten.
                    _lastGoodPosition[_lastposid] = transform.position;
                    _lastGoodRotation[_lastposid] = transform.rotation;
                    _lastposid = (_lastposid + 1) % 10;
                }
            }

            // Transform up pointing downward means the machine is tipped past about 96 degrees
            // from upright.
            if (transform.up.y < -0.1f)
            {
                // Slot _lastposid + 1 holds the second-oldest record, eight 0.3 s intervals before
                // the newest, which is far enough back to be before the tip-over.
                Teleport(_lastGoodPosition[(_lastposid + 1) % 10], _lastGoodRotation[(_lastposid + 1) % 10], null);
                if (MyFadeCamera)
                {
                    // Blacks out the camera and fades it back in over one second to hide the jump.
                    MyFadeCamera.opacity = 0;
                    MyFadeCamera.FadeIn(1);
                }
            }
        }
        else
        {
            if (MyRigidbody.velocity.magnitude > 50 || MyRigidbody.angularVelocity.magnitude > 3)
            {
                TeleportToSafePlace();
            }
        }
    }

    public void TeleportToSafePlace()
    {
        Singleton<LaptopGlobalManager>.Instance.TeleportToClosestClaim(_mySel);
    }

    void OnDrawGizmos()
    {
        if (!Application.isPlaying)
            return;
    }

    /// <summary>
    /// Builds one TrailEffect per wheel state on the first call and updates them all each frame
    /// after that.
    /// </summary>
    void UpdateTireSmoke()
    {
        if (TrailEffects == null)
        {
            TrailEffects = new List<TrailEffect>();
            foreach (var t in MyVehicleController.wheelState)
            {
                TrailEffects.Add(new TrailEffect(t));
            }
        }

        foreach (var t in TrailEffects)
        {
            t.Update();
        }
    }

    public bool IsControlled()
    {
        return Controlled;
    }

    /// <summary>
    /// Also registers this machine with the Player singleton, or clears it when control is
    /// released.
    /// </summary>
    public void SetControlled(bool controlled)
    {
        Controlled = controlled;
        Singleton<Player>.Instance.SetControlledMachine(controlled ? this : null);
    }

    public virtual void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
    }

    public void Teleport(Transform destination)
    {
        Teleport(destination.position, destination.rotation);
    }

    [ContextMenu("Do Something")]
    public virtual void Teleport(Vector3 pos, Quaternion rot, DepotPlace depot = null)
    {
        Singleton<GravityGun>.Instance.DontPick = true;
        if (_myHolders != null)
            foreach (var holder in _myHolders)
            {
                if (holder.ObjectInHolder)
                {
                    var obj = holder.ObjectInHolder;

                    obj.Detach();
                    obj.Droped();
                }
            }
        Singleton<GravityGun>.Instance.DontPick = false;

        // Velocities are zeroed and the body made kinematic, so the machine arrives at rest and no
        // physics step runs in the middle of the move.
        MyRigidbody.velocity = Vector3.zero;
        MyRigidbody.angularVelocity = Vector3.zero;
        MyRigidbody.isKinematic = true;

        transform.position = pos;
        transform.rotation = rot;

        MyRigidbody.isKinematic = false;
    }

    /// <summary>
    /// Refuses to go past the top forward gear; otherwise writes +1 to input slot 7 of the vehicle
    /// data bus. Gear itself changes only when FixedUpdate reads it back.
    /// </summary>
    protected virtual bool GearUp()
    {
        if (Gear + 1 > MyVehicleController.gearbox.forwardGearRatios.Length) return false;

        MyVehicleController.data.Set(Channel.Input, 7, 1);
        return true;
    }

    /// <summary>
    /// Gear may go as low as minus the reverse ratio count; otherwise writes -1 to the same input
    /// slot 7.
    /// </summary>
    protected virtual bool GearDown()
    {
        if (Gear - 1 < -MyVehicleController.gearbox.reverseGearRatios.Length) return false;

        MyVehicleController.data.Set(Channel.Input, 7, -1);

        return true;
    }

    /// <summary>
    /// Moves the range from -reverse to +forward onto 0 to 1, e.g. with 5 forward and 1 reverse
    /// gear, Gear -1 gives 0/6, Gear 0 gives 1/6 and Gear 5 gives 6/6.
    /// </summary>
    public float GetAbsoluteGearPct()
    {
        return ((float)Gear + (float)MyVehicleController.gearbox.reverseGearRatios.Length) / ((float)NumberOfGears);
    }

    /// <summary>
    /// Zeroes motion and sets the handbrake; the engine is left running.
    /// </summary>
    public virtual void Stop()
    {
        MyRigidbody.velocity = Vector3.zero;
        MyRigidbody.angularVelocity = Vector3.zero;

        HandbrakeOn = true;
    }

    /// <summary>
    /// Flight runs first; when flying, the body is kinematic and the driving input below still
    /// updates values and pressure.
    /// </summary>
    public virtual void FixedUpdate()
    {
        UpdateFlying();

        FlyUpdate();

        VerticalAxisReverse = 1;
        float accelerate = 0;
        float steer = 0;
        // No drive input while pressure is overloaded. With the engine off, steering is read only
        // if SteerOnEngineOff is set.
        if (IsDriven && !Pressure.IsOverloaded())
        {
            if (IsEngineStarted)
            {
                accelerate = InputManager.GetAxis("Vertical") * VerticalAxisReverse;
                steer = InputManager.GetAxis("Horizontal") * VerticalAxisReverse;

                // Throttle with the handbrake on arms a one second countdown; when it runs out the
                // handbrake hint is shown and the timer goes back to zero, so holding on repeats
                // the hint about once a second. Letting go of the throttle leaves the timer where
                // it is.
                if (HandbrakeOn && accelerate != 0)
                {
                    if (AccelerateWithHandbrakeHoldTimer == 0)
                    {
                        AccelerateWithHandbrakeHoldTimer = AccelerateWithHandbrakeHoldDurationToShowHint;
                    }
                    else
                    {
                        AccelerateWithHandbrakeHoldTimer -= Time.fixedDeltaTime;
                        if (AccelerateWithHandbrakeHoldTimer <= 0)
                        {
                            Singleton<HUD>.Instance.ShowHint("HINT_HANDBRAKE", "CONTROLS_MACHINE_HANDBRAKE");
                            AccelerateWithHandbrakeHoldTimer = 0;
                        }
                    }
                }
            }
            else if (SteerOnEngineOff)
            {
                steer = InputManager.GetAxis("Horizontal") * VerticalAxisReverse;
            }
        }

        if (IsEngineStarted)
        {
            // Pressure drains when idle or when the engine is off, and charges in step with engine
            // speed while there is input, e.g. EngineChargePct 0.5 charges at half the engine
            // factor rate.
            if (accelerate == 0 && steer == 0)
            {
                Pressure.DecreasePressure(Pressure.PressureEngineFactor * Time.deltaTime);
            }
            else
            {
                Pressure.IncreasePressure(EngineChargePct * Pressure.PressureEngineFactor * Time.deltaTime);
            }
        }
        else
        {
            Pressure.DecreasePressure(Pressure.PressureEngineFactor * Time.deltaTime);
        }

        IsTryingToReverse = accelerate < 0;
        Accelerate = Mathf.Clamp01(accelerate);
        Brake = Mathf.Clamp01(-accelerate);
        // Braking means pulling back in neutral or a forward gear, or pushing forward in a reverse
        // gear.
        IsBreaking = (Brake > 0 && Gear >= 0) || (Accelerate > 0 && Gear < 0);

        // Subclasses apply the raw accelerate and steer values here; the clamped properties above
        // are already set when it runs.
        MachineMove(accelerate, steer);

        // Read after MachineMove, so EngineChargePct and Gear reflect the vehicle state from after
        // this step's input. Bus RPM is stored times 1000, e.g. 1500000 is 1500 RPM, which against
        // a maxRpm of 3000 gives 0.5.
        EngineChargePct = MyVehicleController.data.Get(Channel.Vehicle, VehicleData.EngineRpm) / 1000f / MyVehicleController.engine.maxRpm;
        // Gear is read from vehicle slot 11 of the bus.
        Gear = MyVehicleController.data.Get(Channel.Vehicle, 11);

        Controllers.ForEach(delegate (Controller p) { p.FixedUpdate(); });
    }

    public virtual void EnterToVehicleNoAnim(int ByPassengerDoor = 0)
    {
        EnterVehicle.EnterVehicle(ByPassengerDoor == 1, true);
    }

    public virtual void EnterToVehicle(int ByPassengerDoor = 0)
    {
        EnterVehicle.EnterVehicle(ByPassengerDoor == 1, false);
    }

    public virtual void ExitMachine()
    {
    }

    /// <summary>
    /// While flying, moves the transform along the camera's forward and right axes, 0.3 units per
    /// step at full input.
    /// </summary>
    void FlyUpdate()
    {
        if (IsFlying)
        {
            var look = Camera.main.transform.forward * InputManager.GetAxis("Vertical");
            var side = Camera.main.transform.right * InputManager.GetAxis("Horizontal");
            transform.position += look * 0.3f + side * 0.3f;
        }
    }

    void UpdateFlying()
    {
        // Flight needs the player in the cabin of a driven machine, SuperManMode on in SROptions
        // and the right mouse button held.
        var lastIsFlying = IsFlying;
        if (!IsDriven ||
            EnterVehicle.MyPlayerState != PlayerState.InMachineCabin)
        {
            IsFlying = false;
        }
        else
        {
            IsFlying = SROptions.Current.SuperManMode && (Input.GetKey(KeyCode.Mouse1));
        }

        // On entering flight the machine is stopped, collisions are turned off and the body made
        // kinematic; leaving flight reverses both. The fly sound follows the same edges.
        if (IsFlying && !lastIsFlying)
        {
            this.Stop();
            MyRigidbody.detectCollisions = false;
            MyRigidbody.isKinematic = true;

            FlySource.Play();
        }
        else if (!IsFlying && lastIsFlying)
        {
            MyRigidbody.detectCollisions = true;
            MyRigidbody.isKinematic = false;

            FlySource.Stop();
        }
    }

    protected virtual void MachineMove(float accelerate, float steer)
    {
    }

    /// <summary>
    /// Sets the owner before adding, so a controller never sits in the list without its machine.
    /// </summary>
    protected void AddController(Controller controller)
    {
        controller.SetController(this);
        Controllers.Add(controller);
    }

    public float GetVelocity()
    {
        // Bus speed is stored times 1000 in m/s; dividing by 1000 and multiplying by 3.6 gives
        // km/h, e.g. 10000 becomes 36 km/h.
        return Mathf.Abs(MyVehicleController.data.Get(Channel.Vehicle, VehicleData.Speed) / 1000f * 3.6f);
    }

    public float GetVelocityNotABS()
    {
        return (MyVehicleController.data.Get(Channel.Vehicle, VehicleData.Speed) / 1000f * 3.6f);
    }

    /// <summary>
    /// Uses a dead band of 1 km/h: with VerticalAxisReverse positive, reversing means speed below
    /// -1 km/h, otherwise above +1 km/h.
    /// </summary>
    public bool IsReversing()
    {
        if (VerticalAxisReverse > 0)
            return (MyVehicleController.data.Get(Channel.Vehicle, VehicleData.Speed) / 1000f * 3.6f) < -1;
        return (MyVehicleController.data.Get(Channel.Vehicle, VehicleData.Speed) / 1000f * 3.6f) > 1;
    }

    public bool TryingReversing()
    {
        return IsTryingToReverse && !IsBreaking;
    }

    public float GetAngularVelocity()
    {
        return Vector3.Magnitude(MyRigidbody.angularVelocity);
    }

    #region MachineElementsControlling
    /// <summary>
    /// Checks run in order: battery ready, any fuel, fuel not attached. Without forced, the first
    /// failure shows its hint and returns false. With forced, the failing battery or fuel
    /// controller is disabled instead and the engine still starts.
    /// </summary>
    public virtual bool StartEngine(bool forced)
    {
        if (!Battery.IsBatteryReady())
        {
            if (!forced)
            {
                if (!Battery.HasBattery())
                {
                    Singleton<HUD>.Instance.ShowHint("HINT_BATTERY_EMPTY", 5, string.Empty);
                }
                else if (Battery.IsBatteryDown())
                {
                    Singleton<HUD>.Instance.ShowHint("HINT_BATTERY_DOWN", 5, string.Empty);
                }
                else
                {
                    Singleton<HUD>.Instance.ShowHint("HINT_BATTERY_BAD_VOLTAGE", 5, string.Empty);
                }

                return false;
            }
            else
            {
                Battery.Enabled = false;
            }
        }

        if (!Fuel.HasAnyFuel())
        {
            if (!forced)
            {
                Singleton<HUD>.Instance.ShowHint("HINT_FUEL_EMPTY", 5, string.Empty);
                return false;
            }
            else
            {
                Fuel.Enabled = false;
            }
        }

        if (Fuel.IsFuelAttached())
        {
            if (!forced)
            {
                Singleton<HUD>.Instance.ShowHint("HINT_FUEL_ATTACHED", 5, string.Empty);
                return false;
            }
            else
            {
                Fuel.Enabled = false;
            }
        }

        IsEngineStarted = true;
        EngineStartedTime = Time.realtimeSinceStartup;

        Display.SetActive(true);
        // Writes 1 to input slot 7's neighbour slot 9 of the bus; StopEngine writes -1 to the same
        // slot.
        MyVehicleController.data.Set(Channel.Input, 9, 1);

        if (OnEngineStartStop != null)
        {
            OnEngineStartStop.Invoke(true);
        }

        return true;
    }

    /// <summary>
    /// Only BatteryDown, NoFuel and FuseBlown show a hint; Operator and any other cause stop
    /// silently. The engine key is switched off and OnEngineStartStop gets false.
    /// </summary>
    public virtual bool StopEngine(StopEngineCause stopCause)
    {
        switch (stopCause)
        {
            case StopEngineCause.BatteryDown:
                Singleton<HUD>.Instance.ShowHint("HINT_BATTERY_DOWN", 5, string.Empty);
                break;
            case StopEngineCause.NoFuel:
                Singleton<HUD>.Instance.ShowHint("HINT_FUEL_EMPTY", 5, string.Empty);
                break;
            case StopEngineCause.FuseBlown:
                Singleton<HUD>.Instance.ShowHint("HINT_FUSES_BLOW", 5, string.Empty);
                break;
        }

        IsEngineStarted = false;

        Display.SetActive(false);

        Shifters.EngineKey.Set(false, this);
        MyVehicleController.data.Set(Channel.Input, 9, -1);

        if (OnEngineStartStop != null)
        {
            OnEngineStartStop.Invoke(false);
        }
        return true;
    }

    #endregion

    public virtual LocalizationKey ReasonWhyCantExitTheMachine()
    {
        return null;
    }

    /// <summary>
    /// Does nothing if already controlled; otherwise starts the enter transition with the flag set
    /// to true, optionally as operator.
    /// </summary>
    public virtual void ForceStart(bool forceOperator = false)
    {
        if (IsControlled())
        {
            return;
        }

        EnterVehicle.BeginTransition(PlayerState.GettingInMachine, true, forceOperator);
    }

    /// <summary>
    /// The exit counterpart of ForceStart, and a no-op when the machine is not controlled.
    /// </summary>
    public virtual void ForceStop()
    {
        if (!IsControlled())
        {
            return;
        }
        EnterVehicle.BeginTransition(PlayerState.GettingOutMachine, true);
    }

    public virtual ControlScheme GetControlScheme()
    {
        ControlScheme control = new ControlScheme(null);

        control.AddEntry("CONTROLS_MACHINE_THROTTLE", "Vertical", Pole.Positive);
        control.AddEntry("CONTROLS_MACHINE_BRAKE", "Vertical", Pole.Negative);
        control.AddEntry("CONTROLS_MACHINE_TURN_LEFT", "Horizontal", Pole.Negative);
        control.AddEntry("CONTROLS_MACHINE_TURN_RIGHT", "Horizontal", Pole.Positive);
        control.AddEntry("CONTROLS_MACHINE_EXIT", "Action");
        control.AddEntry("CONTROLS_MACHINE_ENGINE", "Engine");
        control.AddEntry("CONTROLS_MACHINE_CAMERA", "Camera");
        control.AddEntry("CONTROLS_MACHINE_HANDBRAKE", "Handbrake");
        control.AddSpace();

        return control;
    }

    public virtual CircleMenuSetup GetCircleSetup()
    {
        return new CircleMenuSetup
        {
            Up = Icons.IconType.Lights,
            Down = Icons.IconType.Diff,
            Left = Icons.IconType.ExitMachine,
            Right = Icons.IconType.Engine
        };
    }

    public virtual DisplayParameters GetDisplayParameters()
    {
        return null;
    }

    public void OnTurnBatteryKnob(int knobIdx)
    { }

    public void OnPartTaken()
    {
        Fault.PartTaken();
    }

    public virtual void OnBatteryPlug(bool plugIn)
    {
    }

    public virtual void OnBatteryDoor()
    {
    }

    public virtual void OnPressureOverload()
    { }

    /// <summary>
    /// Trigger entries go to the battery, fuel and fault controllers; exits go only to battery and
    /// fuel.
    /// </summary>
    public virtual void OnTriggerEnter(Collider collider)
    {
        Battery.OnTriggerEnter(collider);
        Fuel.OnTriggerEnter(collider);
        Fault.OnTriggerEnter(collider);
    }

    public virtual void OnTriggerStay(Collider collider)
    {
    }

    public virtual void OnTriggerExit(Collider collider)
    {
        Battery.OnTriggerExit(collider);
        Fuel.OnTriggerExit(collider);
    }

    public virtual void OnCollisionEnter(Collision collision)
    {
        if (MyCollisionSounds != null)
        {
            MyCollisionSounds.OnCollisionEnter(collision);
        }
    }

    public virtual void OnCollisionStay(Collision collision)
    {
        if (MyCollisionSounds != null)
        {
            MyCollisionSounds.OnCollisionStay(collision);
        }
    }

    public virtual void OnCollisionExit(Collision collision)
    {
    }

    /// <summary>
    /// The machine's own keys come first, then the keys of five sub-controllers appended into the
    /// same flat list, so key names must not clash across them.
    /// </summary>
    public virtual List<XmlKey> Serialize()
    {
        var keys = new List<XmlKey>();

        keys.Add(new XmlKey("EngineStarted", IsEngineStarted));
        keys.Add(new XmlKey("Gear", Gear));
        keys.Add(new XmlKey("HandbrakeOn", HandbrakeOn));
        keys.Add(new XmlKey("SteeringMode", (int)MySteeringMode));
        keys.Add(new XmlKey("DifferentialOn", DifferentialOn));
        keys.Add(new XmlKey("Controlled", Controlled));
        keys.Add(new XmlKey("IsDriven", IsDriven));
        keys.Add(new XmlKey("IsOperated", IsOperated));
        keys.Add(new XmlKey("IsEngineStarted", IsEngineStarted));
        keys.Add(new XmlKey("IsTryingToReverse", IsTryingToReverse));
        keys.Add(new XmlKey("IsBreaking", IsBreaking));
        keys.Add(new XmlKey("_startingRot", _startingRot));
        keys.Add(new XmlKey("_startingPos", _startingPos));
        keys.Add(new XmlKey("RepairMode", RepairMode));

        keys.AddRange(EnterVehicle.Serialize());
        keys.AddRange(Pressure.Serialize());
        keys.AddRange(Fuel.Serialize());
        keys.AddRange(Lights.Serialize());
        keys.AddRange(Fault.Serialize());
        return keys;
    }

    public virtual void Deserialize(List<XmlKey> data)
    {
        // Reads only the keys in the switch and ignores every other key, then gives the full list
        // to each of the same five sub-controllers so they pick out their own keys.
        foreach (XmlKey key in data)
        {
            switch (key.Key)
            {
                case "IsEngineStarted": IsEngineStarted = key.GetBool(); break;
                case "Gear": Gear = key.GetInt(); break;
                case "HandbrakeOn": HandbrakeOn = key.GetBool(); break;
                case "SteeringMode": MySteeringMode = (SteeringMode)key.GetInt(); break;
                case "DifferentialOn": DifferentialOn = key.GetBool(); break;
                case "Controlled": Controlled = key.GetBool(); break;
                case "IsDriven": IsDriven = key.GetBool(); break;
                case "IsOperated": IsOperated = key.GetBool(); break;
                case "IsTryingToReverse": IsTryingToReverse = key.GetBool(); break;
                case "IsBreaking": IsBreaking = key.GetBool(); break;
                case "RepairMode": RepairMode = key.GetBool(); break;
            }
        }
        EnterVehicle.Deserialize(data);
        Pressure.Deserialize(data);
        Fuel.Deserialize(data);
        Lights.Deserialize(data);
        Fault.Deserialize(data);
    }

    /// <summary>
    /// A loaded machine stays controlled only if the Player singleton names it as the controlled
    /// machine; any other machine has its control flags cleared. Sounds restart for a running
    /// engine, and only controllers that implement ISerializableComponent get the call.
    /// </summary>
    public virtual void AfterDeserialize()
    {
        if (Singleton<Player>.Instance.GetControlledMachine() != this)
        {
            IsDriven = false;
            IsOperated = false;
            Controlled = false;
        }

        if (IsControlled())
            this.StartCoroutine(EnterVehicle.UpdateWorkerPerson());

        if (IsEngineStarted)
        {
            SoundController.RestartAfterLoad();
        }

        foreach (var controller in Controllers)
        {
            if (controller is ISerializableComponent)
                (controller as ISerializableComponent).AfterDeserialize();
        }
    }


    #region Shovel
    internal virtual void OnTriggerEnterShovel(Collider collider)
    {
    }

    internal virtual void OnTriggerStayShovel(Collider collider)
    {
    }

    internal virtual void OnTriggerExitShovel(Collider collider)
    {
    }
    #endregion Shovel

    /// <summary>
    /// Counts nested requests, e.g. true, true, false leaves the count at 1, so RepairMode stays on
    /// until every true has been matched.
    /// </summary>
    internal void SetReapair(bool v)
    {
        if (v)
        {
            RepairCount++;
        }
        else
        {
            RepairCount--;
        }

        RepairMode = RepairCount > 0;
    }

    /// <summary>
    /// RPM, load and speed are kept on the bus times 1000, so each getter divides by 1000.
    /// </summary>
    public float GetEngineRPM() { return MyVehicleController.data.Get(Channel.Vehicle)[VehicleData.EngineRpm] / 1000f; }
    public float GetEngineRPM01() { return MyVehicleController.data.Get(Channel.Vehicle, VehicleData.EngineRpm) / 1000f / MyVehicleController.engine.maxRpm; }
    public float GetEngineLoad() { return Mathf.Abs(MyVehicleController.data.Get(Channel.Vehicle)[VehicleData.EngineLoad] / 1000f); }
    public float GetSpeed() { return MyVehicleController.data.Get(Channel.Vehicle)[VehicleData.Speed] / 1000f; }

    private float _currTimeToStart = 0.5f;
    public float TimeToStartEngine = 0.5f;
    /// <summary>
    /// Pressing "Engine" while stopped arms the starter with TimeToStartEngine seconds. Each frame
    /// the battery is ready, the countdown drops by unscaled time, the key is held on and the start
    /// event is sent to the MissionManager; at zero StartEngine(false) runs and the starter stops,
    /// whether or not it succeeded. A battery that goes down cancels the starter with a hint, and
    /// pressing "Engine" while running stops the engine.
    /// </summary>
    public void ControlEngineStart()
    {
        if (IsControlled() &&
            InputManager.GetButtonDown("Engine") &&
            !IsEngineStarted)
        {
            _currTimeToStart = TimeToStartEngine;
            Battery.StarterWorking = true;
        }

        if (Battery.StarterWorking)
        {
            if (Battery.IsBatteryReady())
            {
                // Unscaled time keeps the crank length fixed even when the game time scale
                // changes.
                _currTimeToStart -= Time.unscaledDeltaTime;
                Shifters.EngineKey.Set(true, this);
                if (_currTimeToStart <= 0)
                {
                    StartEngine(false);
                    Battery.StarterWorking = false;
                }

                Singleton<MissionManager>.Instance.OnGameplayEvent(EngineStartEvent);
            }
            if (Battery.IsBatteryDown())
            {
                Singleton<HUD>.Instance.ShowHint("HINT_BATTERY_DOWN", 5, string.Empty);
                Battery.StarterWorking = false;
            }
        }

        if (IsControlled() &&
            InputManager.GetButtonDown("Engine") &&
            IsEngineStarted)
        {
            this.StopEngine(StopEngineCause.Operator);
            Battery.StarterWorking = false;
        }
    }

    /// <summary>
    /// Heat rises only with the engine on and throttle above zero, and fades all the time.
    /// Temperature cools by 0.001 times 4T squared per second, so at full throttle it settles near
    /// 0.39, where 1 - T equals 4T squared. Temperature2 heats and cools 40 times faster with
    /// linear cooling and settles at Throttle / (1 + Throttle), e.g. 0.5 at full throttle.
    /// </summary>
    public void UpdateTemperature()
    {
        float tau_n = 0.001f;
        // The throttle is read from vehicle slot 8 of the bus.
        var Throttle = MyVehicleController.data.Get(Channel.Vehicle)[8] / 1000f;

        if (IsEngineStarted && Throttle > 0)
        {
            Temperature += (Throttle) * Time.deltaTime * tau_n * (1 - Temperature);
        }
        Temperature -= tau_n * Time.deltaTime * Temperature * 2 * Temperature * 2;
        Temperature = Mathf.Clamp01(Temperature);


        if (IsEngineStarted && Throttle > 0)
        {
            Temperature2 += (Throttle) * Time.deltaTime * tau_n * 40 * (1 - Temperature2);
        }
        Temperature2 -= tau_n * Time.deltaTime * Temperature2 * 40;
        Temperature2 = Mathf.Clamp01(Temperature2);
    }

    /// <summary>
    /// Seconds a condition must last before a differential hint; the turn-off hint uses half of it.
    /// </summary>
    float _DiffHintTime = 2;
    float _DiffCurrentTime = 0;

    /// <summary>
    /// Spread of wheel angular velocities, between fastest and slowest wheel, above which the
    /// turn-on hint starts timing.
    /// </summary>
    public float DiffInfo = 50;

    public virtual void SwitchDifferential()
    {
        _DiffCurrentTime = 0;
    }

    public void SwitchHandbrake()
    {
        HandbrakeOn = !HandbrakeOn;
    }

    /// <summary>
    /// Arms the starter just as an "Engine" press does; ControlEngineStart then handles the
    /// countdown.
    /// </summary>
    public void StartEnginestarter()
    {
        _currTimeToStart = TimeToStartEngine;
        Battery.StarterWorking = true;
    }

    /// <summary>
    /// With the handbrake off, the engine on and the differential off, a wheel speed spread above
    /// DiffInfo held for more than 2 s shows the turn-on hint, e.g. wheels at 10 and 70 give 60,
    /// which is above 50. With the differential on, asphalt held for more than 1 s shows the
    /// turn-off hint. Each time a condition breaks or a hint is shown, the timer goes back to zero.
    /// </summary>
    private void DetectDiffEnable()
    {
        if (!HandbrakeOn && IsEngineStarted && !DifferentialOn)
        {
            float minVel = Mathf.Infinity;
            float maxVel = Mathf.NegativeInfinity;
            foreach (var t in MyVehicleController.wheelState)
            {
                if (t.angularVelocity < minVel)
                    minVel = t.angularVelocity;
                if (t.angularVelocity > maxVel)
                    maxVel = t.angularVelocity;
            }

            if (maxVel - minVel > DiffInfo)
            {
                _DiffCurrentTime += Time.deltaTime;

                if (_DiffCurrentTime > _DiffHintTime)
                {
                    Singleton<HUD>.Instance.ShowHint("HINT_DIFF_ON", 5, string.Empty);
                    _DiffCurrentTime = 0;
                }
            }
            else
            {
                _DiffCurrentTime = 0;
            }
        }
        else if (DifferentialOn)
        {
            // The flag ends up reflecting the last wheel that has ground material info, not any or
            // all wheels.
            bool ground = false;
            foreach (var t in MyVehicleController.wheelState)
            {
                if (t.groundMaterial != null && t.groundMaterial.physicMaterial != null)
                {
                    ground = (t.groundMaterial.physicMaterial.name == "Asphalt");
                }
            }

            if (ground)
            {
                _DiffCurrentTime += Time.deltaTime;

                if (_DiffCurrentTime > 0.5f * _DiffHintTime)
                {
                    Singleton<HUD>.Instance.ShowHint("HINT_DIFF_OFF", 5, string.Empty);
                    _DiffCurrentTime = 0;
                }
            }
            else
            {
                _DiffCurrentTime = 0;
            }
        }
    }
}
