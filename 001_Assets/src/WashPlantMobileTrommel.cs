/*
 * Spins a mobile plant's trommel drum each physics step through its HingeJoint motor. It runs
 * while powered and switched on, or when ForceRun is set, unless TrommelStopped is set. It also
 * turns the roller transforms and starts or stops the drum sound only on change.
 */
using UnityEngine;

namespace GoldDigger
{
    public class WashPlantMobileTrommel : MonoBehaviour
    {
        public MobileWashplant MyMobileWashplant;
        public Rigidbody WashPlantTrommelRigidbody;
        public bool TrommelStopped;
        public PowerConsumer MyPowerConsumer;
        public float RotateForce = 1000f;
        public float AngularSpeed = 3;
        public bool ForceRun;
        public HingeJoint MyJoint;
        public Transform[] TrommelRols;
        public FMODUnity.StudioEventEmitter Trommel;

        void Start()
        {
            MyJoint = WashPlantTrommelRigidbody.GetComponent<HingeJoint>();
        }

        void FixedUpdate()
        {
            // && binds tighter than ||, so ForceRun bypasses power and switch, but TrommelStopped
            // still blocks.
            if (!TrommelStopped &&
                (MyPowerConsumer.HavePower && MyMobileWashplant.OnOff.IsOn() || this.ForceRun)
                )
            {
                // JointMotor is a struct, so it is copied, changed and assigned back for the joint
                // to take the new target.
                var motor = MyJoint.motor;

                motor.targetVelocity = AngularSpeed;
                MyJoint.motor = motor;
                WashPlantTrommelRigidbody.angularDrag = 0.05f;
                foreach(var item in TrommelRols)
                {
                    item.Rotate(0f, AngularSpeed * Time.fixedDeltaTime, 0f);
                }
                if (!Trommel.IsPlaying())
                {
                    Trommel.Play();
                }
            }
            else
            {
                var motor = MyJoint.motor;

                motor.targetVelocity = 0;
                MyJoint.motor = motor;
                // Higher drag when idle slows the drum once the motor target drops to zero.
                WashPlantTrommelRigidbody.angularDrag = 1f;

                if (Trommel.IsPlaying())
                {
                    Trommel.Stop();
                }
            }
        }
    }
}
