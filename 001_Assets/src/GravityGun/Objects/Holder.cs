/*
 * Base socket that other objects snap into. It keeps the one Holdable it holds and disables its
 * trigger while occupied. It raises attach and detach events and lazily creates sound emitters on
 * first use. Each holder registers with HolderObjectsManager in Start and unregisters in
 * OnDestroy. Saving stores the held object, and loading first keeps the reference, then attaches
 * it in AfterDeserialize once all objects exist.
 */
using System;
using System.Collections.Generic;
using FMODUnity;
using SaveSystem;
using UnityEngine;

namespace GoldDigger
{
    public partial class Holder : MonoBehaviour, ISerializableComponent
    {
        /// <summary>
        /// Unity saves enum fields by numeric value, so inserting or reordering members changes
        /// what existing scenes and prefabs hold. An unset field is WaterRopeFat (0), not None (6).
        /// </summary>
        public enum HolderType
        {
            WaterRopeFat,
            Bucket,
            RopePowerFat,
            RopePowerThin,
            WaterRopeThin,
            ShovelRope,
            None,
            InWaterConnector,
            GoldPan,
            MinerMoss,
            MinerGrille,
            InnerCog,
            OuterCog,
            WheelCover,
            ExclusiveConnection,
            CarJack,
            PickupWheel,
            LoaderWheel,
            WagonTrack,
            HydrauilcRope,
            TrommelChain,
            FuelFilter,
            Battery,
            FuelPistol,
            WaveTableWaterJets,
            Dredge_Bucket,
            WaterPumpWaterFilter,
            FuelTankWheel,
            JerryCan,
            TrailerWheel,
            ShakerSpring,
            Shovel,
            ShovelSmall,
            MinerMossHogPan,
            HogPanSluice1,
            HogPanSluice2,
            HogPanDirtBox,
            HogPanDirtBoxNoWater,
            BigGoldPan
        }

        public HolderType Type;
        public Rigidbody MyRigidbody;
        public Holdable ObjectInHolder;
        public Holdable PutOnlyThere;
        /// <summary>
        /// Disabled while occupied and re-enabled on detach, so only an empty holder reacts to the
        /// trigger.
        /// </summary>
        public Collider MyTrigger;

        public event System.Action OnAttach;
        public event System.Action OnDetach;

        private StudioEventEmitter AttachSoundEmitter;
        private StudioEventEmitter DetachSoundEmitter;
        /// <summary>
        /// Holds the GameObject read during Deserialize until AfterDeserialize attaches it.
        /// </summary>
        private GameObject Tmp;

        [Header("Sound")]
        [EventRef]
        public string AttachSoundEvent = "event:/Attach";
        public Vector2 AttachSoundAttenuation = Vector2.zero;
        [EventRef]
        public string DetachSoundEvent = "event:/detach";
        public Vector2 DetachSoundAttenuation = Vector2.zero;


        /// <summary>
        /// The rigidbody is looked for on this object first, then on its parents.
        /// </summary>
        public virtual void Awake()
        {
            if (MyRigidbody == null)
                MyRigidbody = GetComponent<Rigidbody>();
            if (MyRigidbody == null)
                MyRigidbody = GetComponentInParent<Rigidbody>();
            if (MyTrigger == null)
                MyTrigger = GetComponent<Collider>();
        }

        public virtual void AttachObject(GameObject obj)
        {
            // Only one object can be held, so further attaches are ignored until DetachObject.
            if (ObjectInHolder != null)
                return;

            // This covers a call made before Awake has run, such as during loading.
            if (MyTrigger == null)
                Awake();

            ObjectInHolder = obj.GetComponent<Holdable>();
            MyTrigger.enabled = false;
            ObjectInHolder.Attach(this.gameObject);

            // Events and sound fire only if the GameObject had a Holdable component.
            if(ObjectInHolder)
            {
                if (OnAttach != null)
                    OnAttach();
                PlayAttachSound();
            }
        }

        /// <summary>
        /// C# events can be raised only in the declaring class, so subclasses use these helpers.
        /// </summary>
        protected void ExecuteOnAttach()
        {
            if (OnAttach != null)
                OnAttach();
        }

        protected void ExecuteOnDetach()
        {
            if (OnDetach != null)
                OnDetach();
        }

        /// <summary>
        /// Only the holder side is reset here. Removing the joint is done by Holdable.Detach, which
        /// calls this method.
        /// </summary>
        public virtual void DetachObject()
        {
            ObjectInHolder = null;
            MyTrigger.enabled = true;

            if (OnDetach != null)
                OnDetach();

            PlayDetachSound();

        }

        public virtual bool IsEmpty()
        {
            return ObjectInHolder == null;
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void Start()
        {
            // Registration happens in Start and removal in OnDestroy. Highlights are cleared on
            // both.
            HolderObjectsManager.Instance.HolderObjects.Add(this);
            HolderObjectsManager.Instance.DisableAllHighLight();
        }

        protected virtual void OnDestroy()
        {
            try
            {
                // At teardown the manager may already be gone, so this checks first and ignores
                // any exception.
                if (HolderObjectsManager.IsInstanced())
                {
                    HolderObjectsManager.Instance.DisableAllHighLight();
                    HolderObjectsManager.Instance.HolderObjects.Remove(this);
                }
            }
            catch(Exception)
            {

            }
        }

        public virtual List<SaveSystem.XmlKey> Serialize()
        {
            List<SaveSystem.XmlKey> allkeys = new List<SaveSystem.XmlKey>();

            if (ObjectInHolder != null)
            {
                allkeys.Add(new SaveSystem.XmlKey("ObjectInHolder", ObjectInHolder.gameObject));
            }

            return allkeys;
        }

        public virtual void Deserialize(List<SaveSystem.XmlKey> data)
        {
            // Find returns null when no key was saved, which leaves Tmp null and nothing to
            // attach.
            SaveSystem.XmlKey key = data.Find(k => k.Key == "ObjectInHolder");
            Tmp = key != null ? key.Value as GameObject : null;
        }

        public virtual void AfterDeserialize()
        {
            if (this.Tmp)
            { 
                // Attaching is left until after deserialization so the referenced object already
                // exists.
                AttachObject(this.Tmp);
            }
        }

        public virtual void PlayAttachSound()
        {
            // The emitter is created on first use with PlayEvent None so it plays only when
            // called. Later calls reuse it, and an empty event name plays nothing.
            if(!string.IsNullOrEmpty(AttachSoundEvent) && AttachSoundEmitter == null)
            {
                AttachSoundEmitter = this.gameObject.AddComponent<StudioEventEmitter>();
                AttachSoundEmitter.PlayEvent = EmitterGameEvent.None;
                AttachSoundEmitter.SetEvent(AttachSoundEvent);
                AttachSoundEmitter.SetAttenuation(AttachSoundAttenuation);
                AttachSoundEmitter.Play();
            }
            else
            if (!string.IsNullOrEmpty(AttachSoundEvent))
            {           
                AttachSoundEmitter.Play();
            }
        }

        public virtual void PlayDetachSound()
        {
            // Same lazy creation and reuse as the attach sound, using the detach event and
            // attenuation.
            if (!string.IsNullOrEmpty(DetachSoundEvent) && DetachSoundEmitter == null)
            {
                DetachSoundEmitter = this.gameObject.AddComponent<StudioEventEmitter>();
                DetachSoundEmitter.PlayEvent = EmitterGameEvent.None;
                DetachSoundEmitter.SetEvent(DetachSoundEvent);
                DetachSoundEmitter.SetAttenuation(DetachSoundAttenuation);
                DetachSoundEmitter.Play();
            }
            else
            if (!string.IsNullOrEmpty(DetachSoundEvent))
            {
                DetachSoundEmitter.Play();
            }        
        }        
    }
}
