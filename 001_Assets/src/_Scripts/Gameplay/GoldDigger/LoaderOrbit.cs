/*
 * Drives the dashboard of a wheel loader (Ladowarka) from its controller. Init finds the loader,
 * its first arm's AnimatedJoint and, if there is one, its second arm as the bucket joint.
 * UpdateOrbit shows rest values while the engine is off or starting. Once the engine runs, it
 * shows speed, RPM, gear, handbrake, the differential flag on the hydraulic icon, lights,
 * check-engine and fuel. The arm, bucket and steering pointers are drawn only when an arm joint
 * was found.
 */
namespace GoldDigger {
    using UnityEngine;
    public class LoaderOrbit : MachineOrbit {
        public AnimatedJoint ArmJoint;
        public Backhoe BucketJoint;
        public Ladowarka Loader;
        public OrbitComponents.Speed Speed;
        public OrbitComponents.Pointer RPM;
        public OrbitComponents.Icon Handbrake;
        public OrbitComponents.Icon Hydraulic;
        public OrbitComponents.Lights Lights;
        public OrbitComponents.Lights CheckEngine;
        public OrbitComponents.Fuel Fuel;
        public OrbitComponents.Gear GearBox;
        public OrbitComponents.Pointer Arm;
        public OrbitComponents.Pointer Bucket;
        public OrbitComponents.Pointer FrontAngle;
        public OrbitComponents.Pointer BackAngle;
        public LoaderOrbit()
        {
        }
        public override void UpdateOrbit(MachineController myController)
        {
            if (!myController.IsEngineStarted || (myController.EngineStartedTime + myController.TimeToStartEngine) > Time.realtimeSinceStartup)
            {
                Speed.SetSpeed(0f);
                RPM.SetProgress(0f);
                GearBox.UpdateGear(0);
                Handbrake.Set(myController.HandbrakeOn);
                // With the engine off or starting, the hydraulic icon is forced on and both
                // steering pointers sit at the centre.
                Hydraulic.Set(true);
                Lights.Set(myController.Lights);
                CheckEngine.Set(((myController.EngineStartedTime + myController.TimeToStartEngine) > Time.realtimeSinceStartup) ? 2 : 1);
                Fuel.UpdateFuelState(-1f);
                Fuel.SetValue(-1f);
                Arm.SetProgress(0f);
                Bucket.SetProgress(0f);
                FrontAngle.SetProgress(0.5f);
                BackAngle.SetProgress(0.5f);
            }
            else
            {
                Speed.SetSpeed(myController.GetVelocity());
                RPM.SetProgress(myController.GetEngineRPM() / 3000f);
                GearBox.Update(myController);
                Handbrake.Set(myController.HandbrakeOn);
                Hydraulic.Set(myController.DifferentialOn);
                Lights.Set(myController.Lights);
                CheckEngine.Set(myController.Repair.EngineStopDestroyed ? 1 : 0);
                Fuel.SetValue(myController.Fuel);
                // The Unity bool cast is false when the joint is missing or destroyed. In that
                // case the four pointers keep their last positions.
                if ((bool)ArmJoint)
                {
                    // Inverted, so an arm at Min shows full progress and an arm at Max shows none.
                    Arm.SetProgress(1f - Mathf.InverseLerp(ArmJoint.Min, ArmJoint.Max, ArmJoint.Angle));
                    // Maps the bucket angle from -0.05 to 0.35 onto 1 to 0. An angle of 0.15 gives
                    // 0.5.
                    Bucket.SetProgress(1f - Mathf.InverseLerp(-0.05f, 0.35f, BucketJoint._angle));
                    // The front and back pointers mirror each other over a steering range of -19
                    // to 19. At 19 the front shows 0 and the back shows 1. At 0 both show 0.5.
                    FrontAngle.SetProgress(1f - Mathf.InverseLerp(-19f, 19f, Loader.SteeringJoint.Angle));
                    BackAngle.SetProgress(Mathf.InverseLerp(-19f, 19f, Loader.SteeringJoint.Angle));
                }
            }
        }
        public override void Init(MachineController myController)
        {
            base.Init(myController);
            Loader = myController.GetComponent<Ladowarka>();
            ArmJoint = Loader.ControledJoints.Arms[0].Arm.GetComponent<AnimatedJoint>();
            if (Loader.ControledJoints.Arms.Length > 1)
            {
                // The bucket joint is assigned only when the loader has at least two arms.
                // Otherwise it keeps its serialized value.
                BucketJoint = Loader.ControledJoints.Arms[1];
            }
        }
        /// <summary>
        /// Runs only the base Init, without the loader and joint lookups done by Init.
        /// </summary>
        public virtual void BaseInit(MachineController myController) {
            base.Init(myController);
        }
    }
}
