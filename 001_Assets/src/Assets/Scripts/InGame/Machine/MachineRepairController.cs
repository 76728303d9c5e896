/*
 * Wears down every CheckAndRepair item found under the parent once per frame, choosing how by each
 * item's wear condition. Engine, fuel, lights and battery wear only apply when MyMachineController
 * is set, while driving and hole wear use the vehicle physics component in every case. After each
 * item is handled, LeftTrackDestroyed and EngineStopDestroyed are raised if a destroyed or
 * inactive item carries that destroyed type. Start must run first, because Update returns while
 * the item list is null. AddMe and RemoveMe let items join or leave the list later without
 * duplicates.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class MachineRepairController : Controller
{
    List<CheckAndRepair> _WearingItems;
    public bool LeftTrackDestroyed = false;
    public bool EngineStopDestroyed = false;
    public bool IgnoreDrivingThroughHoles = false;

    VehiclePhysics.VehicleBase MyVehicleController;

    public override void Start()
    {
        // The list is gathered only once here, so items created later must register through AddMe.
        _WearingItems = _parent.GetComponentsInChildren<CheckAndRepair>().ToList();

        MyVehicleController = _parent.GetComponent<VehiclePhysics.VehicleBase>();

        // The item with the Discharging condition becomes the battery's repair item; if several
        // have that condition, the last one found wins.
        if (MyMachineController)
        {
            foreach (CheckAndRepair wearingitem in _WearingItems)
            {
                if (wearingitem.WearingCondition == CheckAndRepair.EWearConditions.Discharging)
                {
                    MyMachineController.Battery.BatteryRepair = wearingitem;
                }
            }
        }
    }

    public override void Update()
    {
        if (!Enabled)
            return;

        if (_WearingItems == null)
            return;

        // Both flags are cleared before the scan, so they only describe the current frame and drop
        // back to false once the item is repaired.
        LeftTrackDestroyed = false;
        EngineStopDestroyed = false;

        // Fuel is queried once per frame rather than once per item; it stays false without a
        // machine controller, but the NoFuel branch is only reached when one exists.
        bool hasfuel = false;
        if (MyMachineController)
        {
            hasfuel = MyMachineController.Fuel.HasAnyFuel();
        }

        foreach (CheckAndRepair wearingitem in _WearingItems)
        {
            if (MyMachineController)
            {
                switch (wearingitem.WearingCondition)
                {
                    case CheckAndRepair.EWearConditions.EngineWorking:
                        {
                            if (MyMachineController.IsEngineStarted)
                            {
                                wearingitem.UpdateDurability(Time.deltaTime, CheckAndRepair.EWearConditions.EngineWorking);
                            }
                        }
                        break;

                    case CheckAndRepair.EWearConditions.Discharging:
                        {
                            Discharging(wearingitem);
                        }
                        break;

                    case CheckAndRepair.EWearConditions.NoFuel:
                        {
                            if (!hasfuel)
                            {
                                // NoFuel wear passes a fixed 1.0 per frame instead of deltaTime,
                                // so its rate follows the frame rate: at 60 fps that is 60 calls
                                // of 1.0 each second.
                                wearingitem.UpdateDurability(1.0f, CheckAndRepair.EWearConditions.NoFuel);
                            }
                        }
                        break;

                    default:
                        break;
                }
            }

            
            // This second switch runs even without a machine controller and relies on
            // MyVehicleController having been found in Start.
            switch (wearingitem.WearingCondition)
            {
                
                case CheckAndRepair.EWearConditions.Driving:
                    {
                        float velocity = MyVehicleController.GetVelocity();
                        // The comparison is exact, so any nonzero velocity reading counts as
                        // driving.
                        bool driving = velocity != 0.0f;
                        if (driving)
                        {
                            wearingitem.UpdateDurability(Time.deltaTime, CheckAndRepair.EWearConditions.Driving);
                        }
                    }
                    break;

                case CheckAndRepair.EWearConditions.DrivingThroughHoles:
                    {
                        if (!IgnoreDrivingThroughHoles)
                            DrivingThroughHoles(wearingitem);
                    }
                    break;

                default:
                    break;
            }

            // A deactivated item is treated the same as a destroyed one when raising the flags.
            if (wearingitem.IsDestroyed || !wearingitem.gameObject.activeSelf)
            {
                switch (wearingitem.DestroyedType)
                {
                    case CheckAndRepair.EDestroyedType.LeftTrack:
                        LeftTrackDestroyed = true;
                        break;
                    case CheckAndRepair.EDestroyedType.EngineStop:
                        EngineStopDestroyed = true;
                        break;
                    default:
                        break;
                }
            }
            
        }
    }

    private void DrivingThroughHoles(CheckAndRepair wearingItem)
    {
        // The destroyed type's enum value minus 2 is the wheel index, so value 2 maps to wheel 0
        // and value 3 to wheel 1.
        int wheelvalue = (int)(wearingItem.DestroyedType) - 2;

        // Only compression above 1.0 causes wear, and the wear is the excess: a compression of 1.3
        // passes 0.3.
        if ((MyVehicleController.wheelState[wheelvalue].suspensionCompression > 1.0 ) && (!wearingItem.IsDestroyed))
        {
            wearingItem.UpdateDurability(MyVehicleController.wheelState[wheelvalue].suspensionCompression - 1.0f, CheckAndRepair.EWearConditions.DrivingThroughHoles);
        }

        // While the item stays destroyed, its wheel is force-stopped and its visual rotation reset
        // on every frame.
        if (wearingItem.IsDestroyed)
        {
            MyVehicleController.FroceStopWheel(wheelvalue, 0.0f);
            MyVehicleController.wheelState[wheelvalue].wheelCol.wheelTransform.localRotation = Quaternion.identity;
        }
    }

    private void Discharging(CheckAndRepair wearingItem)
    {
        // Lights and starter each drain the battery item at their own rate per second, while a
        // running engine charges it, and all three can apply in the same frame.
        if (MyMachineController.Lights.SwitchedOn)
        {
            wearingItem.UpdateDurability(Time.deltaTime * MyMachineController.Battery.LightsDischargeSpeed, CheckAndRepair.EWearConditions.Discharging);
        }
        if (MyMachineController.IsEngineStarted)
        {
            if (wearingItem.CurrLifetime < wearingItem.MaxLifetime)
            {
                // The charge per second is ChargeSpeed plus EngineChargePct, so 0.5 and 0.2 give
                // 0.7 per second, multiplied by deltaTime.
                wearingItem.SetCurrLifetime(wearingItem.CurrLifetime + Time.deltaTime * (MyMachineController.Battery.ChargeSpeed + MyMachineController.EngineChargePct));
            }
        }
        if (MyMachineController.Battery.StarterWorking)
        {
            wearingItem.UpdateDurability(Time.deltaTime * MyMachineController.Battery.StarterDischargeSpeed, CheckAndRepair.EWearConditions.Discharging);
        }
    }

    internal void AddMe(CheckAndRepair newcheck)
    {
        if (!_WearingItems.Contains(newcheck))
            _WearingItems.Add(newcheck);
    }

    internal void RemoveMe(CheckAndRepair newcheck)
    {
        if (_WearingItems.Contains(newcheck))
            _WearingItems.Remove(newcheck);
    }
}
