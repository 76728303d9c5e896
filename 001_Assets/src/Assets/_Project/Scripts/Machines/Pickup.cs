/*
 * Drives the pickup truck on top of WheelMachineController. Awake sets the gameplay events and
 * finds the hood, trunk and transport bed. Start reapplies the saved hood tuning and hooks the
 * controller-change and texture-randomizing events. Each frame Update toggles the differential on
 * the LockDiff button and narrows the steering angle as speed rises. Entering the vehicle freezes
 * the objects on its own bed and on the connected trailer's bed, and exiting unfreezes them. The
 * control-help scheme comes from the static builder, which switches the input map to PickupRide
 * while adding entries, and it is rebuilt whenever the controller type or player state changes.
 */
using static EnterVehicleController;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Rewired.Components;
using Rewired;
using VehiclePhysics;

public class Pickup : WheelMachineController
{
    /// <summary>
    /// Cached help scheme. It stays null until first requested or until a controller or
    /// player-state change rebuilds it. Whether it is the pad or keyboard flavour depends on
    /// InputManager.IsKeyboard at build time.
    /// </summary>
    ControlScheme MyControlScheme;
    /// <summary>
    /// Holds the MySteeringMode value recorded on the most recent GetControlScheme call.
    /// </summary>
    SteeringMode _oldSteeringMode;
    Transform Hood;
    Transform Trunk;

    public GameObject OutlineOnCanConnect;
    
    public GoldDigger.Trailer ConnectedTrailer;
    public bool CanConnectHook;
    /// <summary>
    /// Found among this object's children in Awake, inactive ones included. It may be null, so
    /// every use checks it first.
    /// </summary>
    public GoldDigger.TransportBed MyTransportBed;
    public GoldDigger.TransportBed TrailerTransportBed;

    public Mesh TunedHood;
    public Material TunedHoodMaterial;

    public bool IsTuned = false;

    public override void Awake()
    {
        MySteeringMode = SteeringMode.Driver;
        // A Type already set on the object is kept; only None falls back to Pickup.
        if (Type == MachineType.None)
        {
            Type = MachineType.Pickup;
        }
        EngineStartEvent = GameplayEvent.PickupEngineStarted;
        ExitEvent = GameplayEvent.ExitPickup;
        EnterEvent = GameplayEvent.EnterPickup;

        // Both are looked up by name anywhere below this transform and stay null when absent.
        // SwapToTuned reads Hood without a check.
        Hood = Utils.FindDeepChild(transform, "Hood");
        Trunk = Utils.FindDeepChild(transform, "Trunk");

        EnterVehicle.OnPlayerStateChange += UpdateControlsScheme;

        MyTransportBed = GetComponentInChildren<GoldDigger.TransportBed>(true);

        base.Awake();
    }
    public override void Start()
    {
        base.Start();
        // Subscribed after base.Start. A switch between pad and keyboard rebuilds the cached help
        // scheme.
        Singleton<InputManager>.Instance.onUsedControllerChange += Instance_onUsedControllerChange;

        // Reapplies a tuning saved in the game state, so the hood mesh and engine figures match it
        // after loading.
        if (Singleton<GoldDigger.GameStateManager>.Instance.PickupHoodTuned)
            SwapToTuned();

        SROptions.Current.RandomizeTexturesOnTruck += RandomizeTexture;

    }

    void Instance_onUsedControllerChange(ControllerType controllerType)
    {
        MyControlScheme = StaticGetAllControlSchemes(!InputManager.IsKeyboard());
    }

    public override void Teleport(Vector3 pos, Quaternion rot, GoldDigger.DepotPlace depot = null)
    {
        // The trailer is reattached before the pickup itself moves. When no depot is given, the
        // trailer is also sent to its safe place.
        if (ConnectedTrailer)
        {
            ConnectedTrailer.ConnectToPickup();
            if (depot == null) ConnectedTrailer.TeleportToSafePlace();
        }
        base.Teleport(pos, rot, depot);
    }

    public override void Update()
    {
        base.Update();
        if (InputManager.GetButtonDown("LockDiff"))
            SwitchDifferential();

        // Max steering angle falls linearly from 35 to 10 degrees as speed goes from 3 to 15. At 9
        // units per second InverseLerp gives 0.5, so the limit is 0.5 * 25 + 10 = 22.5.
        // InverseLerp clamps, so anything at or below 3 gives 35 and anything at or above 15 gives
        // 10.
        MyVehicleController.steering.maxSteerAngle = (1.0f-
            Mathf.InverseLerp(3f, 15f,
            MyVehicleController.GetComponent<Rigidbody>().velocity.magnitude)) * 25f + 10;

    }
    public override void FixedUpdate()
    {
        base.FixedUpdate();
    }

    private void OnDestroy()
    {
        if (Hood)
            Destroy(Hood.gameObject);
        if (Trunk)
            Destroy(Trunk.gameObject);
    }

    public void UpdateControlsScheme(PlayerState s)
    {
        MyControlScheme = StaticGetAllControlSchemes(!InputManager.IsKeyboard());
    }
    /// <summary>
    /// Builds the scheme lazily on first use, picking the pad flavour when the keyboard is not in
    /// use. It returns the cached instance on later calls.
    /// </summary>
    public override ControlScheme GetControlScheme()
    {
        _oldSteeringMode = MySteeringMode;
        if (MyControlScheme == null)
        {
            MyControlScheme = StaticGetAllControlSchemes(!InputManager.IsKeyboard());
        }
        return MyControlScheme;
    }
    public override DisplayParameters GetDisplayParameters()
    {
        if (MyDisplayParameters == null)
        {
            MyDisplayParameters = new DisplayParameters(((LocalizationKey)"MACHINE_PICKUP").GetLocalized());
        }
        return MyDisplayParameters;
    }

    /// <summary>
    /// Base entry runs first, then cargo on both beds is frozen. The trailer bed is only touched
    /// when a trailer is connected and has a bed.
    /// </summary>
    public override void EnterToVehicle(int ByPassengerDoor = 0)
    {
        base.EnterToVehicle(ByPassengerDoor);
        if (MyTransportBed)
            MyTransportBed.FreezeObjetcs();
        if (ConnectedTrailer && ConnectedTrailer.MyTransformBed)
            ConnectedTrailer.MyTransformBed.FreezeObjetcs();
    }

    public override void EnterToVehicleNoAnim(int ByPassengerDoor = 0)
    {
        base.EnterToVehicleNoAnim(ByPassengerDoor);
        if (MyTransportBed)
            MyTransportBed.FreezeObjetcs();
        if (ConnectedTrailer && ConnectedTrailer.MyTransformBed)
            ConnectedTrailer.MyTransformBed.FreezeObjetcs();
    }

    /// <summary>
    /// Mirror of entry: after the base exit, both beds release the objects frozen on entry.
    /// </summary>
    public override void ExitMachine()
    {
        base.ExitMachine();
        if (MyTransportBed)
            MyTransportBed.Unfreeze();
        if (ConnectedTrailer && ConnectedTrailer.MyTransformBed)
            ConnectedTrailer.MyTransformBed.Unfreeze();
    }

    /// <summary>
    /// Clears the shared static list for the chosen input type and refills it with exactly one
    /// scheme. It returns that same list object, so a list returned earlier changes too. keyboard
    /// true builds the non-pad scheme.
    /// </summary>
    public static List<ControlScheme> GetAllControlSchemes(bool keyboard = true)
    {
        if (keyboard)
        {
            MyControlSchemesStaticKeyboard.Clear();
            Singleton<InputManager>.Instance.CurrentMapName = "PickupRide";
            MyControlSchemesStaticKeyboard.Add(StaticGetAllControlSchemes(false));
            Singleton<InputManager>.Instance.CurrentMapName = "";
            return MyControlSchemesStaticKeyboard;
        }
        else
        {
            MyControlSchemesStaticPad.Clear();
            Singleton<InputManager>.Instance.CurrentMapName = "PickupRide";
            MyControlSchemesStaticPad.Add(StaticGetAllControlSchemes(true));
            Singleton<InputManager>.Instance.CurrentMapName = "";
            return MyControlSchemesStaticPad;
        }
    }
    /// <summary>
    /// Builds a fresh scheme each call. CurrentMapName is PickupRide while entries are added and is
    /// cleared to empty before returning.
    /// </summary>
    public static ControlScheme StaticGetAllControlSchemes(bool forPad = false)
    {
        ControlScheme ret = new ControlScheme((LocalizationKey)"MACHINE_PICKUP");
        Singleton<InputManager>.Instance.CurrentMapName = "PickupRide";
        ret.AddEntry((LocalizationKey)"CONTROLS_MACHINE_CAMERA", "Camera");
        // Only keyboard gets the three fixed camera-view bindings.
        if (!forPad)
        {
        ret.AddEntry((LocalizationKey)"CONTROLS_MACHINE_CAMERA_CABIN", "Camera Cabin");
        ret.AddEntry((LocalizationKey)"CONTROLS_MACHINE_CAMERA_DRIVE", "Camera Drive");
        ret.AddEntry((LocalizationKey)"CONTROLS_MACHINE_CAMERA_ORBIT", "Camera Orbit 1");
        }
        // Only pads get the camera axes. Each axis is split into a positive and a negative pole,
        // giving four entries over two axes.
        if (forPad)
        {
            ret.AddEntry((LocalizationKey)"CONTROLS_MACHINE_CAMERA_AXIS_X_POS", "Mouse X", Pole.Positive);
            ret.AddEntry((LocalizationKey)"CONTROLS_MACHINE_CAMERA_AXIS_Y_POS", "Mouse Y", Pole.Positive);
            ret.AddEntry((LocalizationKey)"CONTROLS_MACHINE_CAMERA_AXIS_X_NEG", "Mouse X", Pole.Negative);
            ret.AddEntry((LocalizationKey)"CONTROLS_MACHINE_CAMERA_AXIS_Y_NEG", "Mouse Y", Pole.Negative);
        }
        // The separators split the help into camera, driving and utility groups.
        ret.AddLine();
        ret.AddEntry((LocalizationKey)"CONTROLS_MACHINE_THROTTLE", "Vertical", Pole.Positive);
        ret.AddEntry((LocalizationKey)"CONTROLS_MACHINE_BRAKE", "Vertical", Pole.Negative);
        ret.AddEntry((LocalizationKey)"CONTROLS_MACHINE_TURN_LEFT", "Horizontal", Pole.Negative);
        ret.AddEntry((LocalizationKey)"CONTROLS_MACHINE_TURN_RIGHT", "Horizontal", Pole.Positive);
        ret.AddLine();
        ret.AddEntry((LocalizationKey)"CONTROLS_TELEPORT_NEXT", "TeleportNext");
        ret.AddEntry((LocalizationKey)"CONTROLS_TELEPORT_PREV", "TeleportPrev");
        ret.AddEntry((LocalizationKey)"CONTROLS_MACHINE_LOCK_DIFF", "LockDiff");
        ret.AddEntry((LocalizationKey)"CONTROLS_MACHINE_EXIT", "Action");

        ret.AddEntry((LocalizationKey)"CONTROLS_MACHINE_HEADLIGHTS", "Lights");
        ret.AddEntry((LocalizationKey)"CONTROLS_MACHINE_HANDBRAKE", "Handbrake");
        ret.AddEntry((LocalizationKey)"CONTROLS_MACHINE_ENGINE", "Engine");
        ret.Title = (LocalizationKey)"MACHINE_PICKUP";
        Singleton<InputManager>.Instance.CurrentMapName = "";
        return ret;
    }

    /// <summary>
    /// Center and axle differentials always change together, keyed on the center one. Open makes
    /// both Locked; any other center type makes both Open. DifferentialOn mirrors the locked state.
    /// </summary>
    public override void SwitchDifferential()
    {
        base.SwitchDifferential();
        if (MyVehicleController.centerDifferential.type == Differential.Type.Open)
        {

            MyVehicleController.centerDifferential.type =
            MyVehicleController.differential.type = Differential.Type.Locked;
            DifferentialOn = true;
        }
        else
        {
            
            MyVehicleController.centerDifferential.type =
            MyVehicleController.differential.type = Differential.Type.Open;
            DifferentialOn = false;
        }
    }

    /// <summary>
    /// Swaps the hood mesh and material and boosts the engine. Torque is multiplied rather than
    /// set, so each call compounds: two calls give 1.44 times idle and 1.96 times peak torque.
    /// </summary>
    public void SwapToTuned()
    {
        Hood.GetComponentInChildren<MeshFilter>(true).mesh = TunedHood;
        Hood.GetComponentInChildren<MeshRenderer>(true).material = TunedHoodMaterial;

        MyVehicleController.engine.maxRpm = 5500;
        MyVehicleController.engine.idleRpmTorque*=1.2f;
        MyVehicleController.engine.peakRpmTorque*=1.4f;
    }

    /// <summary>
    /// Gives every mesh renderer under this pickup a material picked at random from the distinct
    /// materials found on all mesh renderers in the scene.
    /// </summary>
    public void RandomizeTexture()
    {

        List<MeshRenderer> renderers = new List<MeshRenderer>(GetComponentsInChildren<MeshRenderer>());
        List<MeshRenderer> total_renderers = new List<MeshRenderer>(FindObjectsOfType<MeshRenderer>());

        List<Material> total_materials = new List<Material>();
        foreach (MeshRenderer renderer in total_renderers)
        {
            if (!total_materials.Contains(renderer.material))
            {
                total_materials.Add(renderer.material);
            }
        }
        foreach (MeshRenderer renderer in renderers)
        {
            // The int overload of Random.Range excludes the upper bound, so the index stays below
            // Count. The list is not empty here, because this pickup's own renderers are among the
            // scene renderers.
            renderer.material = total_materials[UnityEngine.Random.Range(0, total_materials.Count)];
        }
    }
}
