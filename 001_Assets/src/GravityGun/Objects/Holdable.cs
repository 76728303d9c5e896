/*
 * Base for objects that can be placed into a Holder. Attach accepts only a holder of the same Type
 * while not already attached. It makes the gravity gun drop the object, snaps to the holder and
 * locks itself to the holder's rigidbody with a fully locked joint. Detach, also reached when that
 * joint breaks, removes the joint and tells the holder to release. Virtual members let subclasses
 * change attaching, and the events and emitters report each change.
 */
using UnityEngine;
using System.Collections.Generic;
using SaveSystem;
using FMODUnity;

namespace GoldDigger
{
    public class Holdable : MonoBehaviour, ISerializableComponent
    {
 
        public Holder MyHolder;
        public bool IsPicked = false;
        /// <summary>
        /// Must equal the holder's Type for the base Attach to proceed.
        /// </summary>
        public Holder.HolderType Type;

        public System.Action OnAttach;
        public System.Action OnDetach;
        public System.Action OnPickedEv;
        public System.Action OnDropped;

        public StudioEventEmitter OnSoundEmiter;
        public StudioEventEmitter OffSoundEmiter;
        [FMODUnity.EventRefAttribute]
        public string AttachSound = string.Empty;
        [FMODUnity.EventRefAttribute]
        public string DetachSound = string.Empty;
        public Vector2 OverrideAttenuation = Vector2.zero;

        


        void Start()
        {
            // An emitter made here replaces any emitter assigned in the inspector, and only when a
            // sound name is set.
            if (!string.IsNullOrEmpty(AttachSound))
            {
                OnSoundEmiter = gameObject.AddComponent<StudioEventEmitter>();
                OnSoundEmiter.SetAttenuation(this.OverrideAttenuation);
                OnSoundEmiter.SetEvent(AttachSound);
            }

            if (!string.IsNullOrEmpty(DetachSound))
            {
                OffSoundEmiter = gameObject.AddComponent<StudioEventEmitter>();
                OffSoundEmiter.SetAttenuation(OverrideAttenuation);
                OffSoundEmiter.SetEvent(DetachSound);
            }
        }

        public virtual void Attach(GameObject obj)
        {
            if(IsAttached() || obj.GetComponent<Holder>().Type != Type) 
                return;

            // The gravity gun releases the object first so it no longer pulls against the new
            // joint.
            GravityGun.Instance.DropObject();

            MyHolder = obj.GetComponent<Holder>();

            transform.position = obj.transform.position;
            transform.rotation = obj.transform.rotation;

            var joint = gameObject.AddComponent<ConfigurableJoint>();
            joint.connectedBody = this.MyHolder.MyRigidbody;
            joint.angularXMotion = ConfigurableJointMotion.Locked;
            joint.angularYMotion = ConfigurableJointMotion.Locked;
            joint.angularZMotion = ConfigurableJointMotion.Locked;
            joint.xMotion = ConfigurableJointMotion.Locked;
            joint.yMotion = ConfigurableJointMotion.Locked;
            joint.zMotion = ConfigurableJointMotion.Locked;
            // A break above this force triggers OnJointBreak, which detaches the object.
            joint.breakForce = 50000;



            if (OnAttach != null)
                OnAttach();

            if (OnSoundEmiter)
                OnSoundEmiter.Play();
        }

        /// <summary>
        /// Unity calls this when a joint on this object breaks.
        /// </summary>
        protected void OnJointBreak()
        {
            Detach();
        }

        public virtual void Detach()
        {
            ConfigurableJoint j = gameObject.GetComponent<ConfigurableJoint>();
            if (j != null)
                Destroy(j);

            // The holder clears its reference and re-enables its trigger. It does not call back
            // into Detach.
            if(MyHolder)
                MyHolder.DetachObject();

            MyHolder = null;

            if (OnDetach != null)
                OnDetach();

            if (OffSoundEmiter)
                OffSoundEmiter.Play();
        }

        public virtual void Picked()
        {
            IsPicked = true;
            if (OnPickedEv != null)
                OnPickedEv();
        }

        public virtual void Droped()
        {
            IsPicked = false;         
            if (OnDropped != null)
                OnDropped();
        }

        public virtual bool IsAttached()
        {
            return MyHolder != null;
        }


        public virtual List<XmlKey> Serialize()
        {
            List<XmlKey> allkeys = new List<XmlKey>();

            if(MyHolder != null )
            {
                // Stores a reference to the holder's GameObject under the key "other". The base
                // Deserialize does not read it back.
                allkeys.Add(new XmlKey("other", MyHolder.gameObject));
            }

            return allkeys;
        }

        public virtual void Deserialize(List<XmlKey> data)
        {
        }

        public virtual void AfterDeserialize()
        {
        }
    }
}
