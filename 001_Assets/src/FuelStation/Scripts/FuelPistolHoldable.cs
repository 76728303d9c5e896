/*
 * Extends the generic holdable for a fuel pistol. When the pistol is tethered by a configurable
 * joint, attaching is refused beyond the joint's linear limit and otherwise defers to the base. An
 * untethered pistol is locked with its own joint to the rigidbody of the holder's
 * FuelPistolHolder. Attach and detach sounds depend on whether the holder is a FuelPistolHolder.
 * Attaching the pistol to anything other than its rope's own holder can open the fuel station shop
 * GUI, bound to the target's FuelConsumer.
 */
using UnityEngine;
using System.Collections.Generic;
using SaveSystem;

namespace GoldDigger
{
    public class FuelPistolHoldable : Holdable
    {
        public Fuel_Rope MyFuelRope;
        public ConfigurableJoint MyConfigurableJ;

        public FMODUnity.StudioEventEmitter AttachEmitter;
        public FMODUnity.StudioEventEmitter DetachEmitter;
        public FMODUnity.StudioEventEmitter AttachEmitterPistol;
        public FMODUnity.StudioEventEmitter DetachEmitterPistol;

        public bool ShowGUI;
        public ShopGUI MyGUI;
        /// <summary>
        /// Not read in this class.
        /// </summary>
        public float TankingSpeed = 3;

        public override void Attach(GameObject obj)
        {
            // A tether joint marks a pistol on a hose, whose reach is capped by the joint's linear
            // limit.
            if (MyConfigurableJ)
            {
                Holder holder = obj.GetComponent<Holder>();

                    float maxDist = MyConfigurableJ.linearLimit.limit;
                    Vector3 backPos = obj.transform.position;
                    Vector3 frontPos = MyConfigurableJ.transform.position;
                    // For example, with a limit of 2 and a holder 2.5 away, the hint shows and the
                    // holder is told to detach.
                    float dist = Vector3.Distance(backPos, frontPos);

                    if (dist>maxDist)
                    {
                        HUD.Instance.ShowHint("TOO_FAR", 5, string.Empty);
                        holder.DetachObject();
                        // Returning here skips the attach sound and the GUI.
                        return;
                    }
                    else
                        base.Attach(obj);
            }
            else
            {
                // This path does not check IsAttached or the holder type as the base does. It
                // requires the holder to carry a FuelPistolHolder for the connected body.
                GravityGun.Instance.DropObject();

                MyHolder = obj.GetComponent<Holder>();

                transform.position = obj.transform.position;
                transform.rotation = obj.transform.rotation;

                var joint = gameObject.AddComponent<ConfigurableJoint>();
                joint.connectedBody = MyHolder.GetComponent<FuelPistolHolder>().MyRigidbody;
                joint.angularXMotion = ConfigurableJointMotion.Locked;
                joint.angularYMotion = ConfigurableJointMotion.Locked;
                joint.angularZMotion = ConfigurableJointMotion.Locked;
                joint.xMotion = ConfigurableJointMotion.Locked;
                joint.yMotion = ConfigurableJointMotion.Locked;
                joint.zMotion = ConfigurableJointMotion.Locked;
                // Breaking at 1000 is far weaker than the base's 50000, and a break calls Detach
                // through OnJointBreak.
                joint.breakForce = 1000f;

                if (this.OnAttach != null)
                    OnAttach();

                if (OnSoundEmiter)
                    OnSoundEmiter.Play();
            }
            // The choice uses MyHolder as left by the attach above. If no holder was set, it is
            // null and the generic emitter plays.
            if (MyHolder is FuelPistolHolder)
            {
                if (AttachEmitterPistol)
                    AttachEmitterPistol.Play();
            }
            else
            if (AttachEmitter)
                AttachEmitter.Play();


            // The GUI opens only when the pistol goes into something other than its rope's resting
            // holder and ShowGUI is set.
            if(MyFuelRope != null && MyFuelRope.PistolHolder != null && MyFuelRope.PistolHolder.gameObject != obj && ShowGUI)
            {
                MyGUI.GetComponent<FuelStationGUI>().MyFuelConsumer = obj.GetComponent<FuelConsumer>();
                MyGUI.GetComponent<FuelStationGUI>().PistolToDetach = this;
                MyGUI.Show();
            }
        }

        public override void Detach()
        {
            // The sound is chosen before base.Detach, because that call clears MyHolder.
            if (MyHolder is FuelPistolHolder)
            {
                if (DetachEmitterPistol)
                    DetachEmitterPistol.Play();
            }
            else
            if (DetachEmitter)
                DetachEmitter.Play();

            base.Detach();
                

        }

        public override void Deserialize(List<XmlKey> data)
        {
            // Only forwards to the base, which reads nothing.
            base.Deserialize(data);
        }


    }
}
