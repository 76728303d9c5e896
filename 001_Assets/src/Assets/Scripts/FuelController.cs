/*
 * Tracks a machine's fuel tank. Each enabled Update drains fuel while the engine runs, in
 * proportion to engine charge and elapsed game time, and refills it from the fuel station attached
 * through MyFuelHolder. The holder's attach and detach callbacks set which station is connected,
 * and Update sets that station's IsFueling flag and start or stop calls to match whether fuel
 * moved this frame. A fuel dispenser entering the trigger is attached to the machine. The tank
 * level is saved and loaded as a fraction under one key.
 */
using GoldDigger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[BalanceSheet]
public class FuelController : Controller, SaveSystem.ISerializableComponent
{
    [BalanceSheetAttribute(DefaultKey = "FuelConsumptionPerH")]
    public float ConsumptionPerH = 1;

    [BalanceSheetPropertyDrawerKeyAttribute]
    [XmlIgnore]
    public string ConsumptionPerHPropertyDrawerKey;

    public float LowFuelWarningPct = 0.2f;
    public Transform MeterArrow;
    private float MaxArrowOffset = 69f;
    [BalanceSheetAttribute(DefaultKey = "FuelMaxCapacity")]
    public float FuelMaxCapacity = 80;

    [BalanceSheetPropertyDrawerKeyAttribute]
    [XmlIgnore]
    public string FuelMaxCapacityPropertyDrawerKey;

    public float FuelCurrentCapacity = 80;

    /// <summary>
    /// TankPct is a fraction from 0 to 1, not a percentage; with FuelMaxCapacity 80, setting 0.25
    /// gives FuelCurrentCapacity 20.
    /// </summary>
    public float TankPct { get { return FuelCurrentCapacity / FuelMaxCapacity; } set { FuelCurrentCapacity = (FuelMaxCapacity * value); } }

    public SphereCollider FuelTrigger;
    public Rigidbody FixedRigidbody;
    public FuelDispenser MyFuelDispenser { get; set; }
    private Vector3 ArrowRotation;
    private float TriggerActivationTimer;

    public Holder MyFuelHolder;
    public FuelStationController OtherFuelStationController;

    public override void Start()
    {
        // Runs before the Enabled check, so even a disabled controller starts at half capacity.
        FuelCurrentCapacity = FuelMaxCapacity / 2;
        if (!Enabled) return;
        if (MyFuelHolder)
        {
            MyFuelHolder.OnAttach += FuelAttach;
            MyFuelHolder.OnDetach += FuelDetach;
        }
        // Lets the SROptions OnSetMaxFuelEveryWhere event fill this tank to capacity.
        SROptions.Current.OnSetMaxFuelEveryWhere += SetMaxFuel;
    }

    public void SetMaxFuel()
    {
        FuelCurrentCapacity = FuelMaxCapacity;
    }

    bool _isFuelAttached;

    void FuelDetach()
    {
        _isFuelAttached = false;
        // Ends the station's fueling state before dropping the reference, since Update no longer
        // syncs a station it cannot reach.
        if (OtherFuelStationController)
        { 
            OtherFuelStationController.IsFueling = false;
            OtherFuelStationController.StopPlay();
        }
        OtherFuelStationController = null;
    }

    void FuelAttach()
    {
        _isFuelAttached = true;
        // Clearing _isFull lets a newly attached station refuel a tank that was marked full or
        // blocked during an earlier attachment.
        _isFull = false;
        OtherFuelStationController = MyFuelHolder.ObjectInHolder.GetComponent<FuelStationController>();
    }

    bool _isFull = false;
    bool _showHintIfInMachine = false;

    public override void Update()
    {
        if (!Enabled) return;
        // On the first update dt becomes 0, so no fuel is drained for time before tracking began.
        if(lastTimeFuelCheck == 0)
        {
            lastTimeFuelCheck = GameStateManager.Instance.GameTime;
        }
        float dt = GameStateManager.Instance.GameTime - lastTimeFuelCheck;

        if (MyMachineController.IsEngineStarted)
        {
            float oldPct = TankPct;
            // With ConsumptionPerH 1, EngineChargePct 0.5, dt 2 and a multiplier of 1, one unit is
            // drained and added to UsedFuel.
            FuelCurrentCapacity -= ConsumptionPerH * MyMachineController.EngineChargePct * dt * GameStateManager.FuelConsumptionMultiply;
            GameStatistics.Instance.UsedFuel += ConsumptionPerH * MyMachineController.EngineChargePct * dt * GameStateManager.FuelConsumptionMultiply;

            // Fires only when this update crosses the threshold, such as 0.21 falling to 0.19 with
            // a threshold of 0.2. If the player is outside the machine, the hint is deferred.
            if (TankPct <= LowFuelWarningPct && oldPct > LowFuelWarningPct)
            {
                if (MyMachineController.EnterVehicle.IsPlayerInMachine())
                {
                    HUD.Instance.ShowHint("HINT_FUEL_LOW", 5, string.Empty);
                }
                else
                {
                    _showHintIfInMachine = true;
                }
            }

            // Shows a deferred hint on a later engine-running update while the tank is still at or
            // below the threshold, then clears the flag so it shows once.
            if (_showHintIfInMachine && TankPct <= LowFuelWarningPct)
            {
                HUD.Instance.ShowHint("HINT_FUEL_LOW", 5, string.Empty);
                _showHintIfInMachine = false;
            }

            if (TankPct <= 0)
            {
                TankPct = 0;
                MyMachineController.StopEngine(StopEngineCause.NoFuel);
            }
        }

        // This countdown uses Time.deltaTime, while fuel drain uses GameStateManager game time.
        if (TriggerActivationTimer > 0)
        {
            TriggerActivationTimer -= Time.deltaTime;
            if (TriggerActivationTimer <= 0)
            {
                ActivateTrigger();
            }
        }
        // Reset every frame and set true only if fuel is transferred below, so the station sync
        // further down sees this frame's state.
        _isfueling = false;
        if (_isFuelAttached && !_isFull)
        {
            if (OtherFuelStationController.GetComponent<FuelPistolHoldable>() && !OtherFuelStationController.GetComponent<FuelPistolHoldable>().ShowGUI)
            {
                float tanking = OtherFuelStationController.GetComponent<FuelPistolHoldable>().TankingSpeed;
                // Each frame moves tanking × deltaTime from the station to the tank while the
                // station holds more than that. For example, tanking 10 at deltaTime 0.02 moves
                // 0.2.
                if (TankPct < 1f && OtherFuelStationController.GetCurrentCapacity > tanking * Time.deltaTime)
                {
                    FuelCurrentCapacity += tanking * Time.deltaTime;
                    _isfueling = true;
                    OtherFuelStationController.CurrentCapacity -= tanking * Time.deltaTime;
                    HUD.Instance.SetFuelProgress(TankPct);
                }
                else if (OtherFuelStationController.GetCurrentCapacity > tanking * Time.deltaTime * FuelMaxCapacity)
                {
                    _isFull = true;
                    HUD.Instance.ShowHint("FUEL_FULL", 5, string.Empty);
                    if (MyMachineController.Type == MachineType.Pickup)
                    {
                        MissionManager.Instance.OnGameplayEvent(GameplayEvent.FillUpPickup, null, null);
                    }
                    else if (MyMachineController.Type == MachineType.Loader)
                    {
                        MissionManager.Instance.OnGameplayEvent(GameplayEvent.FillUpLoader, null, null);
                    }
                    else if (MyMachineController.GetComponent<Koparka>())
                    {
                        MissionManager.Instance.OnGameplayEvent(GameplayEvent.FillUpExcavator, null, null);
                    }
                }
                else
                {
                    _isFull = true;
                    HUD.Instance.ShowHint("FUELTANK_EMPTY", 5, string.Empty);
                }
            }
        }



        // Syncs only on a change, so StartPlay and StopPlay run at transitions rather than every
        // frame.
        if (OtherFuelStationController && _isfueling != OtherFuelStationController.IsFueling)
        {
            OtherFuelStationController.IsFueling = _isfueling;
            if (_isfueling)
                OtherFuelStationController.StartPlay();
            else
                OtherFuelStationController.StopPlay();
        }

        // Updated on every enabled frame, even with the engine off, so stopped time is never
        // charged once the engine restarts.
        lastTimeFuelCheck = GameStateManager.Instance.GameTime;
        // Also trims any refuel overshoot past capacity.
        FuelCurrentCapacity = Mathf.Clamp(FuelCurrentCapacity, 0f, FuelMaxCapacity);
    }

    public bool HasAnyFuel()
    {
        // A disabled controller reports fuel present, and GetTankPct reports a full tank, so fuel
        // never stops that machine.
        if (!Enabled) return true;
        return TankPct > 0;
    }

    public bool IsFuelAttached()
    {
        return _isFuelAttached;
    }


    public float GetTankPct()
    {
        if (!Enabled) return 1;
        return TankPct;
    }

    /// <summary>
    /// Update re-enables the trigger after duration seconds. A duration of zero or less is never
    /// counted down, so only ActivateTrigger turns the trigger back on.
    /// </summary>
    public void DeactivateTrigger(float duration)
    {
        FuelTrigger.enabled = false;
        TriggerActivationTimer = duration;
    }

    public void ActivateTrigger()
    {
        FuelTrigger.enabled = true;
    }

    /// <summary>
    /// Attaches only while no dispenser is set and only when the trigger bounds really overlap the
    /// collider. The gravity gun drops the object before attaching.
    /// </summary>
    public override void OnTriggerEnter(Collider collider)
    {
        if (!Enabled) return;
        if (MyFuelDispenser != null)
        {
            return;
        }

        FuelDispenser fuelDispenser = collider.gameObject.GetComponent<FuelDispenser>();
        if (fuelDispenser != null)
        {
            if (FuelTrigger.bounds.Intersects(collider.bounds))
            {
                GravityGun.Instance.DropObject(false);
                fuelDispenser.Attach(MyMachineController);
            }
        }
    }


    bool _isfueling;
    float lastTimeFuelCheck;

    public List<SaveSystem.XmlKey> Serialize()
    {
        var ret = new List<SaveSystem.XmlKey>();

        // Saved as a fraction, so loading into a different FuelMaxCapacity rescales the amount.
        ret.Add(new SaveSystem.XmlKey("Fuel_TankPct", TankPct));

        return ret;
    }

    public void Deserialize(List<SaveSystem.XmlKey> data)
    {
        // A missing key leaves the current level, and a duplicate key makes SingleOrDefault throw.
        SaveSystem.XmlKey pct = data.SingleOrDefault(p => p.Key == "Fuel_TankPct");
        if (pct != null)
        {
            TankPct = pct.GetFloat();
        }
    }

    public void AfterDeserialize()
    {
    }
}
