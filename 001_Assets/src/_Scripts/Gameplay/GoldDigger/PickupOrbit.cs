/*
 * Drives a pickup's dashboard from its controller, with the same engine-off and starting rest
 * state as the other orbits. The gear display is a GearPickup, which infers forward or reverse
 * from throttle and velocity while in neutral. The RPM needle spans 5000 RPM, and the differential
 * flag shows on the Diff icon.
 */
namespace GoldDigger {
    using UnityEngine;
    public class PickupOrbit : MachineOrbit {

        public Pickup MyPickup;
        public OrbitComponents.Speed Speed;
        public OrbitComponents.Pointer RPM;
        public OrbitComponents.Icon Handbrake;
        public OrbitComponents.Icon Diff;
        public OrbitComponents.Lights Lights;
        public OrbitComponents.Lights CheckEngine;
        public OrbitComponents.Fuel Fuel;
        public OrbitComponents.GearPickup GearBox;
        public PickupOrbit()
        {
        }
        public override void UpdateOrbit(MachineController myController)
        {
            if (!myController.IsEngineStarted || (myController.EngineStartedTime + myController.TimeToStartEngine) > Time.realtimeSinceStartup)
            {
                Speed.SetSpeed(0f);
                RPM.SetProgress(0f);
                // Gear 0 turns off every gear image.
                GearBox.Update(0);
                Handbrake.Set(myController.HandbrakeOn);
                Diff.Set(true);
                Lights.Set(myController.Lights);
                CheckEngine.Set(((myController.EngineStartedTime + myController.TimeToStartEngine) > Time.realtimeSinceStartup) ? 2 : 1);
                Fuel.UpdateFuelState(-1f);
                Fuel.SetValue(-1f);
            }
            else
            {
                Speed.SetSpeed(myController.GetVelocity());
                // Divides RPM by 5000, so 2500 RPM puts the needle halfway.
                RPM.SetProgress(myController.GetEngineRPM() / 5000f);
                GearBox.Update(myController);
                Handbrake.Set(myController.HandbrakeOn);
                Diff.Set(myController.DifferentialOn);
                Lights.Set(myController.Lights);
                CheckEngine.Set(myController.Repair.EngineStopDestroyed ? 1 : 0);
                Fuel.SetValue(myController.Fuel);
            }
        }
        public override void Init(MachineController myController)
        {
            base.Init(myController);
            MyPickup = myController.GetComponent<Pickup>();
        }
    }
}
