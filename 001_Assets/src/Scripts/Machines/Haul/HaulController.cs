/*
 * Runs a haul truck with a tipping cargo box, syncing visual suspension parts to the physics
 * wheels and tracking the mass of loose bodies resting in the box. Awake caches the default poses
 * that Update offsets every frame, and FixedUpdate moves the box from player input while charging
 * pressure, which can overload and stop the engine. Cargo mass comes from rigidbodies entering and
 * leaving CargoTrigger, and each change rewrites the weight texts and the HUD load value. Test ore
 * or cargo spawned in Start lands in the box through SpawnSphere, and ores that escape the box
 * soon after spawning are destroyed on exit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VehiclePhysics;
using UnityEngine.UI;
using System.Linq;
using Rewired;

[AddComponentMenu("Giant Machines/Haul Controller")]
public class HaulController : WheelMachineController
{
    /// <summary>
    /// Sets the gameplay event for engine start when the component is created, before Awake runs.
    /// </summary>
    public HaulController()
    {
        EngineStartEvent = GameplayEvent.HaulEngineStarted;
    }

    [Header("HAUL: Dampers")]
    public Transform WheelL;
    public Transform DamperL;
    public Transform WheelR;
    public Transform DamperR;
	//Models for rear wheels left and right, to show their springs
    public Transform RearAxle;
    public Transform[] RearWheels;

    [Header("HAUL: Shifters")]
    public InterpolatedShifter BoxLever;

    [Header("HAUL: Cargo")]
    public MovingPart OpenBox;
    public SphereCollider SpawnSphere;
    public BoxCollider CargoTrigger;
    public OreDefinition[] OreDefinitions;
    public Text[] WeightTexts;

    [Header("HAUL: Tilt")]
    public GameObject Tilt;
    public bool EnableTilt;
    public int TiltCargoWeight;

    [Header("HAUL: Testing")]
    public OreType TestOre;
    public int TestOreNum;
    public GameObject TestCargo;

    /// <summary>
    /// Rest poses captured once in Awake; Update adds the live wheel travel to these, so they must
    /// not be overwritten later.
    /// </summary>
    Vector3 DefaultPositionWheelL, DefaultPositionDamplerL,
        DefaultPositionWheelR, DefaultPositionDamplerR,
        DefaultRotationDamperL, DefaultRotationDamperR,
        DefaultPositionRearAxle;
    float DefaultRearWheelsY;
    /// <summary>
    /// Kilograms of tracked cargo, which starts at TiltCargoWeight when tilt is enabled and at 0
    /// otherwise.
    /// </summary>
    float CargoMass;

    [Header("HAUL: Additional")]
    public float PressureBoxFactor = 0.05f;

    List<GameObject> SpawnedOres = new List<GameObject>();
    /// <summary>
    /// Seconds after FillBoxWithOre during which spawned ores that leave the box are destroyed
    /// rather than left on the ground.
    /// </summary>
    float SpawnedOresEscapeCatchTime = 4f;

    List<Rigidbody> Cargo = new List<Rigidbody>();

    bool ReadyToStartEventSent = false;


    public override void Awake()
    {
        base.Awake();

        // Initializes the box's moving part against this machine's transform before anything reads
        // its percentage or moves it.
        OpenBox.Start(transform);

        // Turns tilt off when no Tilt object is assigned, so the tilt-only branches below never
        // run without it.
        if (EnableTilt && Tilt == null)
        {
            Debug.LogError("Trying to EnableTilt with no Tilt referenced");

            EnableTilt = false;
        }

        if (Tilt != null)
        {
            Tilt.SetActive(EnableTilt);
        }

        // With tilt, a fixed load stands in for loose bodies, for example TiltCargoWeight 30000
        // shows as 30 t.
        CargoMass = EnableTilt ? TiltCargoWeight : 0f;

        //For haul shoks position management and cashing to use in Update()

        DefaultPositionDamplerL = DamperL.localPosition;
        DefaultPositionWheelL = WheelL.localPosition;
        DefaultPositionDamplerR = DamperR.localPosition;
        DefaultPositionWheelR = WheelR.localPosition;
        DefaultRotationDamperL = DamperL.localEulerAngles;
        DefaultRotationDamperR = DamperR.localEulerAngles;
        DefaultPositionRearAxle = RearAxle.localPosition;
        // Reads RearWheels[0], so the array must have at least one entry; Update also divides by
        // its length.
        DefaultRearWheelsY = RearWheels[0].localPosition.y;
    }


    public override void Start()
    {
        base.Start();

        // TestCargo takes precedence; TestOreNum is used only when no test cargo object is set.
        if (TestCargo != null)
        {
            LoadCargoOnBox(TestCargo);
        }
        else if (TestOreNum != 0)
        {
            FillBoxWithOre(TestOre, TestOreNum);
        }

        RefreshCargoDisplays();
    }

	public override void Stop()
	{
		base.Stop();

		//Yank back the hinge and the cargo resting on it
        OpenBox.Hinge.GetComponent<Rigidbody>().velocity = Vector3.zero;
        OpenBox.Hinge.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

        foreach(Rigidbody rigidbody in Cargo)
        {
            if (rigidbody != null)
            {
                rigidbody.velocity = Vector3.zero;
                rigidbody.angularVelocity = Vector3.zero;
            }
        }
    }


    public override void Update()
    {
        base.Update();

        // Keeps the cab lever in step with the box's current opening percentage.
        BoxLever.Set(OpenBox.GetPct(), Time.deltaTime);


        //Damper L translation, position and rotation (when steering)
        float Y = WheelL.localPosition.y - DefaultPositionWheelL.y;
        DamperL.localPosition = DefaultPositionDamplerL + (Vector3.up * Y);

        Vector3 RotationLeft = DefaultRotationDamperL;
        // Adds steering yaw to the rest rotation; wheelState index 0 is used for the left damper
        // and 1 for the right one.
        RotationLeft.y += MyVehicleController.wheelState[0].steerAngle;
        DamperL.localEulerAngles = RotationLeft;


        //Damper R translation, position and rotation (when steering)
        Y = WheelR.localPosition.y - DefaultPositionWheelR.y;
        DamperR.localPosition = DefaultPositionDamplerR + (Vector3.up * Y);

        Vector3 RotationRight = DefaultRotationDamperR;
        RotationRight.y += MyVehicleController.wheelState[1].steerAngle;
        DamperR.localEulerAngles = RotationRight;

        //RearWheels Y Axis translation, position
        float Ysum = 0;
        foreach(Transform RearWheel in RearWheels)
        {
            Ysum += RearWheel.localPosition.y - DefaultRearWheelsY;
        }
        RearAxle.localPosition = DefaultPositionRearAxle + (Vector3.up * (Ysum / (float)RearWheels.Length));
    }


    public override void FixedUpdate()
    {
        base.FixedUpdate();

        // The box responds to input only while the engine runs, the machine is driven and pressure
        // is not overloaded.
        OpenBox.Move("Machine Axis 3", IsEngineStarted && IsDriven && !Pressure.IsOverloaded(), false);
        if (OpenBox.MovedLastFrame)
        {
            // Each physics step of box motion adds pressure, for example 0.05 times a 0.02 s step
            // adds 0.001.
            Pressure.IncreasePressure(PressureBoxFactor * Time.fixedDeltaTime);
        }
    }


    public void ClearBox()
    {
        OpenBox.SetToMin();

        // Walks backwards and skips entries whose objects were already destroyed; the list is
        // cleared once afterwards.
        for (int cnt = Cargo.Count - 1; cnt >= 0; cnt--)
        {
            if (Cargo[cnt] != null)
            {
                Destroy(Cargo[cnt].gameObject);
            }
        }

        Cargo.Clear();

        // Resets mass to the same baseline Awake uses, then updates the displays.
        CargoMass = EnableTilt ? TiltCargoWeight : 0f;

        RefreshCargoDisplays();
    }


    public void FillBoxWithOre(OreType oreType, int count)
    {
        if (EnableTilt)
        {
            Debug.LogError("FillBoxWithOre() called with EnableTilt");

            return;
        }

        // Takes the first definition whose Type matches oreType.
        GameObject prefab = OreDefinitions.FirstOrDefault(p => p.Type == oreType).Prefab;

        // Half of the collider's diagonal serves as the minimum spacing between spawn points.
        float oreRadius = prefab.GetComponent<BoxCollider>().size.magnitude * 0.5f;

        SpawnedOres.Clear();

        // Rejection sampling capped at twice the requested count, for example 20 tries for 10
        // ores, so fewer than count ores can be spawned.
        for (int attempt = 0; attempt < (count * 2); attempt++)
        {
            Vector3 point = SpawnSphere.transform.position + (UnityEngine.Random.insideUnitSphere * SpawnSphere.radius);

            bool tooCloseToAnExistingOre = false;

            foreach(GameObject ore in SpawnedOres)
            {
                // A random point inside the spawn sphere is rejected when it falls within
                // oreRadius of an ore already placed.
                if (Vector3.Distance(point, ore.transform.position) < oreRadius)
                {
                    tooCloseToAnExistingOre = true;

                    break;
                }
            }

            if (!tooCloseToAnExistingOre)
            {
                GameObject newOre = Instantiate(prefab, point, UnityEngine.Random.rotation);

                SpawnedOres.Add(newOre);

                if (SpawnedOres.Count >= count)
                {
                    break;
                }
            }
        }

        //clear after some time
        Invoke("ClearSpawnedOresArray", SpawnedOresEscapeCatchTime);
    }


    /// <summary>
    /// Only spawns the object; its mass is counted once its colliders enter CargoTrigger.
    /// </summary>
    public void LoadCargoOnBox(GameObject cargo)
    {
        if (EnableTilt)
        {
            Debug.LogError("LoadCargoOnBox() called with EnableTilt");

            return;
        }

        //instantiate at fixed position, so it doesn't overlap pertinent colliders and cause breaks
        Instantiate(cargo, SpawnSphere.transform.position, Quaternion.identity);
    }


    void ClearSpawnedOresArray()
    {
        SpawnedOres.Clear();
    }


    public int GetCargoMassInTons()
    {
        // Converts kilograms to whole tons, for example 12,600 kg gives 13.
        return Mathf.RoundToInt(CargoMass / 1000f);
    }


    void RefreshCargoDisplays()
    {
        int massInTons = GetCargoMassInTons();

        // Pads to three digits, for example 7 becomes "007", while larger values keep all their
        // digits.
        string displayText = string.Format("{0:000}", massInTons);

        foreach (Text text in WeightTexts)
        {
            text.text = displayText;
        }
    }


    public override void OnPressureOverload()
    {
        base.OnPressureOverload();

        // A pressure overload stops the engine with the blown fuse cause.
        StopEngine(StopEngineCause.FuseBlown);
    }

    public override void OnTriggerEnter(Collider collider)
    {
        base.OnTriggerEnter(collider);

        // Only colliders overlapping the cargo volume count, so other triggers on the machine do
        // not add mass.
        if (CargoTrigger.bounds.Intersects(collider.bounds))
        {
            Rigidbody body = collider.GetComponent<Rigidbody>();

            if (body != null)
            {
                Cargo.Add(body);

                // Mass is added per entering collider that carries a Rigidbody; colliders without
                // one are ignored.
                CargoMass += body.mass;

                RefreshCargoDisplays();
            }
        }
    }


    public override void OnTriggerExit(Collider collider)
    {
        base.OnTriggerExit(collider);

        Rigidbody exitBody = collider.GetComponent<Rigidbody>();

        // Also handles bodies already tracked in Cargo even when their bounds no longer overlap
        // the volume, so tracked cargo is still removed.
        if (CargoTrigger.bounds.Intersects(collider.bounds) || (exitBody != null && Cargo.Contains(exitBody)))
        {
            Rigidbody body = collider.GetComponent<Rigidbody>();

            if (body != null)
            {
                Cargo.Remove(body);

                // Clamped at zero so the mass never goes negative, which would otherwise show a
                // negative load.
                CargoMass = Mathf.Max(CargoMass - body.mass, 0f);

                RefreshCargoDisplays();
            }

            // Ores spawned within the catch window that leave the box are removed from the list
            // and destroyed.
            if (SpawnedOres.Count > 0)
            {
                GameObject foundGO = SpawnedOres.FirstOrDefault(p => p == collider.gameObject);

                if (foundGO != null)
                {
                    SpawnedOres.Remove(foundGO);

                    Destroy(foundGO);
                }
            }
        }
    }


    /// <summary>
    /// Built once and cached in MyControlSchemes, so later calls return the same scheme with its
    /// three added entries.
    /// </summary>
    public override ControlScheme GetControlScheme()
    {
        if (MyControlSchemes.Count == 0)
        {
            ControlScheme scheme = base.GetControlScheme();

            scheme.Title = (LocalizationKey)"MACHINE_HAUL";

            scheme.AddEntry((LocalizationKey)"CONTROLS_MACHINE_PRESSURE", KeyCode.Q, KeyCode.JoystickButton13);
            scheme.AddEntry((LocalizationKey)"CONTROLS_HAUL_BOX_UP", KeyCode.Mouse1, KeyCode.JoystickButton1);
            scheme.AddEntry((LocalizationKey)"CONTROLS_HAUL_BOX_DOWN", KeyCode.Mouse0, KeyCode.JoystickButton3);

            MyControlSchemes.Add(scheme);
        }

        return MyControlSchemes[0];
    }


    /// <summary>
    /// The single-row parameter object is created once with localized labels, and its row value is
    /// refreshed on every call, for example "13t".
    /// </summary>
    public override DisplayParameters GetDisplayParameters()
    {
        if (MyDisplayParameters == null)
        {
            MyDisplayParameters = new DisplayParameters(new LocalizationKey("MACHINE_HAUL").GetLocalized(),
                new LocalizationKey("HUD_HAUL_LOAD").GetLocalizedUpper() + ":");
        }

        MyDisplayParameters.Parameters[0].Value = GetCargoMassInTons() + "t";

        return MyDisplayParameters;
    }


    /// <summary>
    /// Static list read by position: localized name, preformatted spec strings, then localized
    /// engine type and more spec strings.
    /// </summary>
    public static List<string> GetGarageParameters()
    {
        List<string> parameters = new List<string>();

        parameters.Add(new LocalizationKey("MACHINE_HAUL").GetLocalized());
        parameters.Add("2004");
        parameters.Add("14,500 mm");
        parameters.Add("8,700 mm");
        parameters.Add("7,400 mm");
        parameters.Add("544,000 kg");
        parameters.Add(new LocalizationKey("GARAGE_ENGINE_TYPE_DIESEL").GetLocalized());
        parameters.Add("2,722 kW");
        parameters.Add("64.0 km/h");

        return parameters;
    }
}
