/*
 * Fuel filler holder on a vehicle that drives a flap and switches between jerry can and fuel
 * pistol modes. Awake picks the manual flap if it has a transform, otherwise the auto flap, fills
 * default sounds and finds the flap's UseAction. Attaching opens the flap and detaching closes it,
 * and both refresh the prompt label and report a mission event. While enabled, it listens to
 * HolderObjectsManager for the kind of holder the player picked. It then moves itself, swaps the
 * active trigger and retargets the outline to the matching mesh.
 */
using UnityEngine;
using SaveSystem;

namespace GoldDigger
{
    public class FuelPistolHolder : Holder
    {
        public ToggleShifter FuelFlap;
        public ToggleShifter FuelAutoFlap;
        public MeshRenderer JerryCanMeshOutline;
        public MeshRenderer FuelPistolMeshOutline;
        public BoxCollider JerryCanTrigger;
        public BoxCollider FuelPistolTrigger;
        public OutlineData OutlineObject;

        /// <summary>
        /// These flags gate whether UpdateHolderType may switch into the corresponding mode.
        /// </summary>
        public bool JerryCanCanFill = true;
        public bool FuelPistolCanFill = true;

        public UseAction FlapUseAction;

        /// <summary>
        /// Starts as None so the first matching pick always applies its mode.
        /// </summary>
        private HolderType lastType = HolderType.None;

        public override void Awake()
        {
            // The base call resolves MyRigidbody and MyTrigger before the flap is set up.
            base.Awake();
            if (FuelFlap.ShifterTransform)
            { 
                if (string.IsNullOrEmpty(FuelFlap.OnSound))
                    FuelFlap.OnSound = "event:/Vehicles/Pickup/FuelFlapOpen";
                if (string.IsNullOrEmpty(FuelFlap.OffSound))
                    FuelFlap.OffSound = "event:/Vehicles/Pickup/FuelFlapClose";
                if (!FlapUseAction)
                    FlapUseAction = FuelFlap.ShifterTransform.GetComponent<UseAction>();
            }
            else
            if(FuelAutoFlap.ShifterTransform)
            {
                if (string.IsNullOrEmpty(FuelAutoFlap.OnSound))
                    FuelAutoFlap.OnSound = "event:/Vehicles/Pickup/FuelFlapOpen";
                if (string.IsNullOrEmpty(FuelAutoFlap.OffSound))
                    FuelAutoFlap.OffSound = "event:/Vehicles/Pickup/FuelFlapClose";
                if (!FlapUseAction)
                    FlapUseAction = FuelAutoFlap.ShifterTransform.GetComponent<UseAction>();
            }

            if (FlapUseAction)
            {

                // The starting label assumes the flap begins closed.
                FlapUseAction.SetLabel(PromptLabel.Open);
            }
        }

        public void SwitchFlap()
        {
            // The flap can only be toggled by hand while no pistol or can is inserted.
            if (IsEmpty())
            {
                if (FuelFlap.ShifterTransform)
                {
                    FuelFlap.Toggle(this, false);
                }
                else
                if (FuelAutoFlap.ShifterTransform)
                {
                    FuelAutoFlap.Toggle(this, false);
                }

                SetLabel();
            }
        }

        void SetLabel()
        {
            // With neither flap present, this stays true and the label reads Close.
            bool CloseFlap = true;
            if (FuelFlap.ShifterTransform)
            {
                CloseFlap = FuelFlap.IsOn();
            }
            else
            if (FuelAutoFlap.ShifterTransform)
            {
                CloseFlap = FuelAutoFlap.IsOn();
            }

            if (FlapUseAction)
                FlapUseAction.SetLabel(!CloseFlap ? PromptLabel.Open : PromptLabel.Close);

        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Subscribing here and unsubscribing in OnDisable keeps one handler per enable, so
            // re-enabling does not stack calls.
            HolderObjectsManager.Instance.OnPickedNewHolder += UpdateHolderType;
        }

        public override void AttachObject(GameObject obj)
        {
            // The flap is forced open and the event fired even when the base returned early
            // because the holder was occupied.
            base.AttachObject(obj);
            if (FuelFlap.ShifterTransform)
            {
                FuelFlap.Set(true, this, false);
            }
            else
            if (FuelAutoFlap.ShifterTransform)
            {
                FuelAutoFlap.Set(true, this, false);
            }

            SetLabel();

            MissionManager.Instance.OnGameplayEvent(GameplayEvent.FuelPistolInHolder);


        }

        public override void DetachObject()
        {
            // The base re-enables the trigger, then the flap is closed to match the empty holder.
            base.DetachObject();
            if (FuelFlap.ShifterTransform)
            {
                FuelFlap.Set(false, this, false);
            }
            else
            if (FuelAutoFlap.ShifterTransform)
            {
                FuelAutoFlap.Set(false, this, false);
            }

            SetLabel();

            MissionManager.Instance.OnGameplayEvent(GameplayEvent.FuelPistolDetached);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            HolderObjectsManager.Instance.OnPickedNewHolder -= UpdateHolderType;
        }

        /// <summary>
        /// Types other than JerryCan and FuelPistol are ignored. The lastType check stops the same
        /// mode from being reapplied on repeated picks.
        /// </summary>
        private void UpdateHolderType(Holder.HolderType type)
        {
            if (type == HolderType.JerryCan && JerryCanCanFill && lastType != type)
            {

                this.Type = HolderType.JerryCan;             
                this.OutlineObject.OutlinedMesh = this.JerryCanMeshOutline.gameObject;
                // Jerry can mode takes the pose of the can outline mesh itself.
                transform.localPosition = OutlineObject.OutlinedMesh.transform.localPosition;
                transform.localRotation = OutlineObject.OutlinedMesh.transform.localRotation;
                FuelPistolTrigger.enabled = false;
                JerryCanTrigger.enabled = true;
                // MyTrigger is repointed so the base AttachObject and DetachObject toggle the
                // collider that is actually active.
                this.MyTrigger = (Collider)this.JerryCanTrigger;
                OutlineObject.UpdateMeshFilterMeshRenderer();
                lastType = type;


            }
            else if(type == HolderType.FuelPistol && FuelPistolCanFill && lastType != type)
            {
                
                this.Type = HolderType.FuelPistol;                
                this.OutlineObject.OutlinedMesh = this.FuelPistolMeshOutline.gameObject;
                // Pistol mode takes the pose of the pistol mesh's parent, not of the mesh.
                transform.localPosition = OutlineObject.OutlinedMesh.transform.parent.localPosition;
                transform.localRotation = OutlineObject.OutlinedMesh.transform.parent.localRotation;
                if (JerryCanTrigger!=null)
                    JerryCanTrigger.enabled = false;
                FuelPistolTrigger.enabled = true;
                this.MyTrigger = (Collider)this.FuelPistolTrigger;
                OutlineObject.UpdateMeshFilterMeshRenderer();
                lastType = type;
            }
        }

        /// <summary>
        /// Empty overrides replace the base restore, so a saved ObjectInHolder is not re-attached
        /// for this holder.
        /// </summary>
        public override void Deserialize(System.Collections.Generic.List<SaveSystem.XmlKey> data)
        {
        }

        public override void AfterDeserialize()
        {
        }
    }
}
