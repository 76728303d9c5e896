/*
 * Base behaviour for a trommel drum. While it is powered and not stopped, or when ForceRun is set,
 * FixedUpdate adds torque about world x until the drum's spin reaches AngularSpeed. When idle, it
 * sets drag depending on whether the drum is held. Update starts and stops the engine and trommel
 * sounds once per power change, and only when both emitters are assigned.
 */
using UnityEngine;

namespace GoldDigger
{
    public class WashplantTrommelBase : MonoBehaviour
    {
        public PowerConsumer Power;
        public Rigidbody WashPlantTrommelRigidbody;
        public bool TrommelStopped;
        public bool ForceRun;
        public ShovelHoldable MyHoldable;
        public float RotateForce = 10000f;
        public float RotateFrequency = 0.1f;
        public float AngularSpeed = 2.1f;
        public bool EngineSoundPlayed = false;
        public FMODUnity.StudioEventEmitter EngineSound;
        public FMODUnity.StudioEventEmitter TrommelSound;

        public virtual void Start()
        {
            // Any Power set in the inspector is replaced by the component on this object.
            Power = GetComponent<PowerConsumer>();
        }

        public virtual void Update()
        {
            if (EngineSound && Power.HavePower && !EngineSoundPlayed && TrommelSound)
            {
                EngineSound.SetParameter("Release", 0);
                EngineSound.Play();
                TrommelSound.Play();
                EngineSoundPlayed = true;
            }
            else if (EngineSound && !Power.HavePower && EngineSoundPlayed && TrommelSound)
            {
                EngineSound.SetParameter("Release", 1);
                TrommelSound.Stop();
                EngineSoundPlayed = false;
            }
        }

        public virtual void FixedUpdate()
        {
            // ForceRun turns the drum even without power or when TrommelStopped is set.
            if ((!TrommelStopped && Power.HavePower) || ForceRun)
            {
                // Torque is added only while the world-space x spin is below AngularSpeed, which
                // caps the speed roughly at that value.
                if (WashPlantTrommelRigidbody.angularVelocity.x < AngularSpeed)
                {
                    WashPlantTrommelRigidbody.AddTorque(Vector3.right * RotateForce);
                }
                // This branch changes only angular drag, so linear drag keeps whatever value the
                // last idle step set.
                WashPlantTrommelRigidbody.angularDrag = 0.05f;
            }
            else
            {
                // A held drum gets drag of 10 on both kinds of movement so it barely moves. A free
                // one gets 0.5.
                if (MyHoldable.MyHolder != null)
                {
                    WashPlantTrommelRigidbody.angularDrag = 10f;
                    WashPlantTrommelRigidbody.drag = 10f;
                }
                else if (MyHoldable.MyHolder == null)
                {
                    WashPlantTrommelRigidbody.angularDrag = 0.5f;
                    WashPlantTrommelRigidbody.drag = 0.5f;
                }
            }
        }
    }
}
