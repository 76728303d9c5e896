/*
 * Drives the dashboard of a FrankensteinExcavator each time UpdateOrbit is called with its
 * controller. When the engine is off, or still inside its start-up window, the gauges are set to
 * rest values. The handbrake, belt and lights still show their real state, and the check-engine
 * light marks whether the engine is cranking. Once the engine runs, the gauges show speed, RPM,
 * gear, fuel, the stick inputs mixed into two track levers, the first arm's angle and the
 * machine's two part-progress values. Init must run first, because it stores the excavator that
 * UpdateOrbit reads.
 */
namespace GoldDigger
{
    using UnityEngine;
    public class FrankensteinOrbit : MachineOrbit
    {
        public OrbitComponents.Speed Speed;
        public OrbitComponents.Pointer RPM;
        public OrbitComponents.Icon Handbrake;
        public OrbitComponents.Icon Belt;
        public OrbitComponents.Lights Lights;
        public OrbitComponents.Lights CheckEngine;
        public OrbitComponents.Fuel Fuel;
        public OrbitComponents.Gear GearBox;
        public OrbitComponents.Joystick AccLeft;
        public OrbitComponents.Joystick AccRight;
        public OrbitComponents.Joystick Part2Progress;
        public OrbitComponents.Pointer BodyAngle;
        public OrbitComponents.Pointer UpAngle;
        FrankensteinExcavator Frank;
        public FrankensteinOrbit()
        {
        }
        public override void UpdateOrbit(MachineController myController)
        {
            // The engine counts as starting until EngineStartedTime + TimeToStartEngine has passed
            // in real time.
            if (!myController.IsEngineStarted || (myController.EngineStartedTime + myController.TimeToStartEngine) > Time.realtimeSinceStartup)
            {
                Speed.SetSpeed(0f);
                RPM.SetProgress(0f);
                GearBox.UpdateGear(0);
                Handbrake.Set(myController.HandbrakeOn);
                Belt.Set(Frank.MyBelt.IsEnabled);
                Lights.Set(myController.Lights);
                // Sets the check-engine light to 2 while the engine is cranking and to 1 when it
                // is fully off.
                CheckEngine.Set(((myController.EngineStartedTime + myController.TimeToStartEngine) > Time.realtimeSinceStartup) ? 2 : 1);
                // Sets the slider to -1 straight away, then eases the stored fuel value toward -1.
                Fuel.UpdateFuelState(-1f);
                Fuel.SetValue(-1f);
                AccLeft.SetTransformY(0f);
                AccRight.SetTransformY(0f);
                BodyAngle.SetAngle(0f);
                Part2Progress.SetTransformX(0f);
                UpAngle.SetProgress(0f);
            }
            else
            {
                Speed.SetSpeed(myController.GetVelocity());
                // Divides RPM by 3000 to get the needle's 0 to 1 progress. 1500 RPM puts the
                // needle halfway.
                RPM.SetProgress(myController.GetEngineRPM() / 3000f);
                GearBox.Update(myController);
                Handbrake.Set(myController.HandbrakeOn);
                Belt.Set(Frank.MyBelt.IsEnabled);
                Lights.Set(myController.Lights);
                CheckEngine.Set(myController.Repair.EngineStopDestroyed ? 1 : 0);
                Fuel.SetValue(myController.Fuel);
                float a = InputManager.GetAxis("Vertical");
                float b = InputManager.GetAxis("Horizontal");
                // Mixes the two axes into a track-style drive. With vertical 1 and horizontal 0.5,
                // the left lever shows 1 (clamped from 1.5) and the right shows 0.5.
                AccLeft.SetTransformY(Mathf.Clamp(a + b, -1f, 1f));
                AccRight.SetTransformY(Mathf.Clamp(a - b, -1f, 1f));
                // Negates the first arm's local z rotation so the pointer turns the opposite way
                // to the arm.
                BodyAngle.SetAngle(-Frank.ControledJoints.Arms[0].Arm.transform.localRotation.eulerAngles.z);
                Part2Progress.SetTransformX(Frank.Part2Progress);
                UpAngle.SetProgress(Frank.Part1Progress);
            }
        }
        public override void Init(MachineController myController)
        {
            base.Init(myController);
            // The as-cast gives null for any other controller type, and UpdateOrbit reads
            // Frank.MyBelt and Frank's arms. Only a FrankensteinExcavator works here.
            Frank = myController as FrankensteinExcavator;
        }
    }
}
