/*
 * Extends the trommel so that a chain must be intact and in place before the engine can turn the
 * drum. The chain wears while the drum is driven, and its tracks scroll with the drum's spin.
 * FixedUpdate replaces the base version without calling it and repeats its powered and idle drag
 * logic with the chain added. It then decides each step whether to show the broken-chain mesh or
 * the working chain, based on the repair attachment and what the gravity gun is pointing at.
 */
using UnityEngine;

namespace GoldDigger
{
    public class WashPlantTrommel : WashplantTrommelBase
    {
        public TrommelChain TrommelChain;
        public MeshRenderer BrokenChain;
        public GameObject WorkingChain;
        public CheckAndRepair ChainCheckAndRepair;

        public override void Start()
        {
            base.Start();
            // Any TrommelChain assigned in the inspector is replaced by the component on this
            // object.
            TrommelChain = GetComponent<TrommelChain>();
        }

        public override void Update()
        {
           base.Update();
            // The angular velocity is turned into the drum's local space, and its x spin times
            // deltaTime times 500 gives the track movement. For example, 2.1 rad/s at 0.02 s moves
            // the tracks by 21. The second argument passes whether the chain is intact.
            TrommelChain.MoveTracks(WashPlantTrommelRigidbody.transform.InverseTransformVector(WashPlantTrommelRigidbody.angularVelocity).x * Time.deltaTime * 500f, !ChainCheckAndRepair.IsDestroyed);
        }

        public override void FixedUpdate()
        {
            if ((!TrommelStopped && Power.HavePower) || ForceRun)
            {
                // A missing or broken chain cuts the drive, and the high angular drag in the else
                // branch brakes the drum even while powered.
                if (!ChainCheckAndRepair.IsDestroyed && ChainCheckAndRepair.IsInPlace)
                {
                    if (WashPlantTrommelRigidbody.angularVelocity.x < AngularSpeed)
                    {
                        WashPlantTrommelRigidbody.AddTorque(Vector3.right * RotateForce);
                    }
                    // Wear builds by fixed step time while the chain is actually driving, whether
                    // or not torque was added this step.
                    ChainCheckAndRepair.UpdateDurability(Time.fixedDeltaTime, CheckAndRepair.EWearConditions.EngineWorking);
                    WashPlantTrommelRigidbody.angularDrag = 0.05f;
                }
                else
                {
                    WashPlantTrommelRigidbody.angularDrag = 10f;
                }
            }
            else
            {
                // When idle, a held drum gets heavy drag so it stays steady, and a free drum gets
                // light drag.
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
            // The broken mesh shows while a destroyed chain is attached for repair.
            bool isRepairingWholeTrommel = ChainCheckAndRepair.IsDestroyed && ChainCheckAndRepair.GetComponent<RepairHoldable>().IsAttached();
            // It also shows while the gravity gun targets the chain holder with the repair part
            // detached, or targets the tool-use child with it attached.
            bool isRepairingWholeTrommelOnlyByChain = Singleton<GravityGun>.Instance.ObjectHit != null && (Singleton<GravityGun>.Instance.ObjectHit.gameObject == BrokenChain.transform.parent.gameObject && !ChainCheckAndRepair.GetComponent<RepairHoldable>().IsAttached() || Singleton<GravityGun>.Instance.ObjectHit.gameObject == BrokenChain.GetComponentInChildren<ToolUseComponent>().gameObject && ChainCheckAndRepair.GetComponent<RepairHoldable>().IsAttached());
            BrokenChain.enabled = ChainCheckAndRepair.IsDestroyed && ChainCheckAndRepair.GetComponent<RepairHoldable>().IsAttached() || (Singleton<GravityGun>.Instance.ObjectHit != null && Singleton<GravityGun>.Instance.ObjectHit.gameObject == BrokenChain.transform.parent.gameObject && ChainCheckAndRepair.GetComponent<RepairHoldable>().IsAttached());
            BrokenChain.enabled = isRepairingWholeTrommel || isRepairingWholeTrommelOnlyByChain;
            // The working chain shows only when the broken mesh is hidden and the repair part is
            // attached.
            WorkingChain.gameObject.SetActive(!BrokenChain.enabled && ChainCheckAndRepair.GetComponent<RepairHoldable>().IsAttached());
        }

    }
}
