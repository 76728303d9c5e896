/*
 * Lets a trailer hitch to a pickup through a ConfigurableJoint, and keeps the trailer braked while
 * unhitched. It also guards the body against runaway physics and saves its hook and shifter state.
 * ConnectToPickup toggles the hitch. Connect starts CreateJoint, which slides the joint anchor
 * into place over about a second. Disconnect, a joint break, Unconnect and teleports all release
 * it. Each frame, Update sets brakes, wheel wear and depenetration limits, then runs SanityCheck,
 * which teleports the trailer to a claim if its velocity blows up.
 */
using Rewired;
using SaveSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using VehiclePhysics;

namespace GoldDigger
{
    [Serializable]
    public class Trailer : MonoBehaviour, ISerializableComponent
    {
        /// <summary>
        /// The local joint anchor on this trailer used when hitching.
        /// </summary>
        public Vector3 Anchor = new Vector3(0f, 0.19f, 1.65f);

        [Header("Sounds")]
        [FMODUnity.EventRef]
        public string LineAttachSound = "event:/LineAttach";

        [FMODUnity.EventRef]
        public string LineDetachSound = "event:/LineDetach";

        public Vector2 AttachAttenuation = Vector2.zero;

        public List<ToggleShifter> ToggleShifters;

        public List<ToggleShifter> LeverShifters;

        /// <summary>
        /// Tracks the pickup in range (PickupCanConnect) and whether a hitch is active. Nearly
        /// every method here reads it without a null check.
        /// </summary>
        public TrailerHook _Hook;

        /// <summary>
        /// Goes from 0 to 1 during CreateJoint, the blend factor for the sliding anchor.
        /// </summary>
        private float progress;

        private VPVehicleController MyVehicleControler;

        private SimpleTrailerController MySimpleTrailerController;

        private ConfigurableJoint joint;

        internal MobileWashplant _mobileWashplant;

        public FMODUnity.StudioEventEmitter ConnectEmitter;

        public Transform SoundAnchor;

        public Rigidbody MyRigidbody;

        public BoxCollider MyBoundsBox;

        private Rigidbody _myrigidbody;

        public MachineType MyMachineType;

        /// <summary>
        /// Cached in Awake. Unconnect detaches what these hold before a teleport.
        /// </summary>
        private Holder[] _myHolders;

        private CarJackHolder[] _MyCarJacks;

        public TransportBed MyTransformBed;

        private SellableObject _mySel;

        /// <summary>
        /// Caches sibling, child and parent components. A MobileWashplant parent switches the
        /// machine type, and a connect emitter is created on SoundAnchor if none was assigned.
        /// </summary>
        private void Awake()
        {
            _Hook = GetComponentInChildren<TrailerHook>();
            MyVehicleControler = GetComponent<VPVehicleController>();
            MySimpleTrailerController = GetComponent<SimpleTrailerController>();
            _mobileWashplant = GetComponentInParent<MobileWashplant>();
            if (MyTransformBed == null)
                MyTransformBed = GetComponentInChildren<TransportBed>();

            if (_mobileWashplant)
                MyMachineType = MachineType.MobileWashplant;

            MyRigidbody = GetComponent<Rigidbody>();
            if (SoundAnchor && ConnectEmitter == null)
            {
                ConnectEmitter = SoundAnchor.gameObject.AddComponent<FMODUnity.StudioEventEmitter>();
                ConnectEmitter.SetEvent(LineAttachSound);
                ConnectEmitter.SetAttenuation(AttachAttenuation);
            }
            // Repair holders are left out, so Unconnect only ejects ordinary held objects.
            _myHolders = GetComponentsInChildren<Holder>().Where(d => !(d is RepairHolder)).ToArray();
            _MyCarJacks = GetComponentsInChildren<CarJackHolder>();
            _mySel = GetComponent<SellableObject>();
            // Registers a map icon only when a menu manager exists and its start menu is a
            // MapMenu. This reads _mySel without a check.
            if (Singleton<MenuManager>.IsInstanced() && Singleton<MenuManager>.Instance.MapMenuOnStart)
            {
                var menu = Singleton<MenuManager>.Instance.MapMenuOnStart as MapMenu;
                if (menu)
                    menu.SpawnMachineMapIcon(MyMachineType, transform, _mySel.MyDescriptor.ItemName);
            }

            // Inactive bodies are included, so every child body gets the limit of 50.
            foreach (var rigidbody in GetComponentsInChildren<Rigidbody>(true))
                rigidbody.maxDepenetrationVelocity = 50;
        }

        /// <summary>
        /// If a pickup is in range and no hitch is active, it connects. If a hitch is active, it
        /// disconnects. Otherwise it does nothing.
        /// </summary>
        public void ConnectToPickup()
        {
            if (_Hook.PickupCanConnect && !_Hook.IsConnected)
                Connect();
            else if (_Hook.IsConnected)
                Disconnect();
        }

        private void Connect()
        {
            foreach (var shifter in ToggleShifters)
            {
                shifter.Toggle(this, false);
            }
            // The joint is built over following physics steps, but the hook is marked connected at
            // once. A quick second call can therefore disconnect mid-slide, and CreateJoint copes
            // with that.
            StartCoroutine(CreateJoint());
            _Hook.PickupCanConnect.ConnectedTrailer = this;
            _Hook.IsConnected = true;
            if (_mobileWashplant)
                Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.MobileWashPlantConnectedToPickup);

            _Hook.PickupCanConnect.OutlineOnCanConnect.SetActive(false);
        }

        private void Disconnect()
        {
            if (_mobileWashplant)
                Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.MobileWashPlantDisconnected);

            _Hook.IsConnected = false;
            _Hook.PickupCanConnect.ConnectedTrailer = null;

            // Destroying the joint here is what makes a running CreateJoint loop stop early.
            if (joint)
                Destroy(joint);
            joint = null;

            foreach (var shifter in ToggleShifters)
            {
                shifter.Toggle(this, false);
            }

            foreach (var shifter in LeverShifters)
            {
                shifter.Toggle(this, false);
            }
            if (ConnectEmitter)
            {
                ConnectEmitter.SetEvent(LineDetachSound);
                ConnectEmitter.Play();
            }
            // The outline is shown again only if the pickup can still reach the hook.
            _Hook.PickupCanConnect.OutlineOnCanConnect.SetActive(_Hook.PickupCanConnect.CanConnectHook);
        }

        /// <summary>
        /// Unity calls this when the joint's break limit is exceeded. The hook still reads
        /// connected, so ConnectToPickup takes the disconnect path.
        /// </summary>
        private void OnJointBreak(float breakForce)
        {
            Singleton<HUD>.Instance.ShowHint("TRAILER_DISCONNECTED", 5f, string.Empty);
            ConnectToPickup();
        }

        private IEnumerator CreateJoint()
        {
            progress = 0f;
            joint = gameObject.AddComponent<ConfigurableJoint>();
            Rigidbody pickupBody = _Hook.PickupCanConnect.GetComponent<Rigidbody>();
            joint.connectedBody = pickupBody;
            // Position is locked to the pickup, yaw is free for steering, pitch is limited to ±30
            // degrees and roll to 45.
            joint.xMotion = ConfigurableJointMotion.Locked;
            joint.yMotion = ConfigurableJointMotion.Locked;
            joint.zMotion = ConfigurableJointMotion.Locked;
            joint.angularXMotion = ConfigurableJointMotion.Limited;
            joint.angularYMotion = ConfigurableJointMotion.Free;
            joint.angularZMotion = ConfigurableJointMotion.Limited;
            joint.anchor = Anchor;
            SoftJointLimit limit = new SoftJointLimit();
            limit.limit = -30;
            joint.lowAngularXLimit = limit;

            limit.limit = 30;
            joint.highAngularXLimit = limit;

            limit.limit = 45;
            joint.angularZLimit = limit;

            // The connected anchor starts where Unity placed it and ends at a fixed point on the
            // pickup. Auto-configure is turned off so the script can move it.
            Vector3 startAnchor = joint.connectedAnchor;
            Vector3 endAnchor = new Vector3(0f, 1.39f, -3.002002f);
            joint.autoConfigureConnectedAnchor = false;

            joint.enableCollision = false;

            // While the anchor slides, high drag on the trailer and a kinematic pickup keep the
            // pull from flinging either body. Both are restored after the loop.
            GetComponent<Rigidbody>().drag = 50;
            pickupBody.isKinematic = true;

            if (ConnectEmitter)
            {
                ConnectEmitter.SetEvent(LineAttachSound);
                ConnectEmitter.Play();
            }
            // One step per physics update, with progress rising by fixedDeltaTime. At 0.02 s per
            // step that is 50 steps, about one second.
            do
            {
                yield return new WaitForFixedUpdate();
                // Disconnect may have destroyed the joint mid-slide. The loop then exits and only
                // the drag and kinematic settings are restored.
                if (!joint)
                    break;
                joint.connectedAnchor = Vector3.Lerp(startAnchor, endAnchor, progress);
                progress += Time.fixedDeltaTime;
            } while (progress < 1f);

            pickupBody.isKinematic = false;
            GetComponent<Rigidbody>().drag = 0;

            if (!joint)
                yield break;
            // Collision between the two bodies is re-enabled only once the anchor is in its final
            // place.
            joint.enableCollision = true;
            foreach (var shifter in LeverShifters)
            {
                shifter.Toggle(this, false);
            }
            yield break;
        }

        private void Update()
        {
            // While the gravity gun holds something, this body's depenetration speed drops to 1,
            // so overlaps are pushed apart gently.
            if (Singleton<GravityGun>.Instance.PickedObject != null && MyRigidbody)
                MyRigidbody.maxDepenetrationVelocity = 1f;
            else if(MyRigidbody)
                MyRigidbody.maxDepenetrationVelocity = 50;

            // An unhitched trailer is held: 100 is written to slot 2 of the vehicle input channel,
            // or a brake input of 0.5 is set. Hitching writes 0 to both.
            if (!_Hook.IsConnected)
            {
                if (MyVehicleControler)
                {
                    var m = MyVehicleControler.data.Get(VehicleBase.Channel.Input);
                    m[2] = 100;
                }
                else if (MySimpleTrailerController)
                    MySimpleTrailerController.brakeInput = 0.5f;
            }
            else
            {
                if (MyVehicleControler)
                {
                    var m = MyVehicleControler.data.Get(VehicleBase.Channel.Input);
                    m[2] = 0;
                }
                if (MySimpleTrailerController)
                    MySimpleTrailerController.brakeInput = 0;
            }

            foreach (var carJack in _MyCarJacks)
            {
                // Compression above 1.3 wears an intact wheel by the excess over 1. For example,
                // 1.5 applies 0.5 of hole-driving wear.
                if (carJack.WheelCollider.wheelState.suspensionCompression > 1.3f && !carJack.Wheel.IsDestroyed)
                    carJack.Wheel.UpdateDurability(carJack.WheelCollider.wheelState.suspensionCompression - 1, CheckAndRepair.EWearConditions.DrivingThroughHoles);

                // The simple trailer controller marks each wheel broken once its durability is
                // gone, looked up by the wheel's index.
                if (MySimpleTrailerController)
                    MySimpleTrailerController.IsBroken[carJack.WheelCollider.wheelState.index] = carJack.Wheel.IsDestroyed;
            }
            SanityCheck();
        }

        protected virtual void SanityCheck()
        {
            // A speed above 100 or a spin above 10 counts as runaway physics, and the trailer is
            // moved to the nearest claim.
            if (MyRigidbody.velocity.magnitude > 100f || MyRigidbody.angularVelocity.magnitude > 10f)
                TeleportToSafePlace();
        }

        /// <summary>
        /// Ejects held objects, unhitches, and asks the laptop manager to place the trailer at the
        /// closest claim.
        /// </summary>
        public void TeleportToSafePlace()
        {
            if (_myrigidbody && _myrigidbody.isKinematic)
                return;
            Unconnect();
            Singleton<LaptopGlobalManager>.Instance.TeleportToClosestClaim(GetComponent<SellableObject>());
        }

        private void Unconnect()
        {
            // DontPick is set while the held objects drop, so the gravity gun cannot grab them as
            // they fall. It is cleared again afterwards.
            Singleton<GravityGun>.Instance.DontPick = true;
            foreach (var holder in _myHolders)
            {
                if (holder.ObjectInHolder)
                {
                    var obj = holder.ObjectInHolder;
                    obj.Detach();
                    obj.Droped();
                }
            }
            Singleton<GravityGun>.Instance.DontPick = false;
            // ConnectToPickup disconnects here because the hook is connected.
            if (_Hook.IsConnected)
                ConnectToPickup();
        }

        public void Teleport(Transform destination)
        {
            Teleport(destination.position, destination.rotation);
        }

        /// <summary>
        /// Always unhitches first. Velocities are zeroed and the body is kinematic while the pose
        /// is set, so no motion carries over to the new spot. depot is not used.
        /// </summary>
        public void Teleport(Vector3 pos, Quaternion rot, DepotPlace depot = null)
        {
            Unconnect();
            if (MyRigidbody)
            {
                MyRigidbody.velocity = Vector3.zero;
                MyRigidbody.angularVelocity = Vector3.zero;
                MyRigidbody.isKinematic = true;

                transform.position = pos;
                transform.rotation = rot;

                MyRigidbody.isKinematic = false;
            }
            else
            {
                transform.position = pos;
                transform.rotation = rot;
            }
        }

        private IEnumerator DisablePickupKinematic()
        {
            yield return new WaitForSeconds(1);
            _Hook.PickupCanConnect.GetComponent<Rigidbody>().isKinematic = false;
        }

        /// <summary>
        /// The hook's keys come first, then one key per shifter, named by list and index, such as
        /// ToggleShifters0.
        /// </summary>
        public virtual List<XmlKey> Serialize()
        {
            List<XmlKey> m = _Hook.Serialize();

            for (int i = 0; i < ToggleShifters.Count; i++)
            {
                m.Add(new XmlKey("ToggleShifters" + i, ToggleShifters[i]));
            }

            for (int i = 0; i < LeverShifters.Count; i++)
            {
                m.Add(new XmlKey("LeverShifters" + i, LeverShifters[i]));
            }

            return m;
        }

        /// <summary>
        /// Only the hook state is read back. AfterDeserialize then rebuilds the joint from it.
        /// </summary>
        public virtual void Deserialize(List<XmlKey> data)
        {
            _Hook.Deserialize(data);
        }

        /// <summary>
        /// Must run after Deserialize, so the restored connected flag makes Connect rebuild the
        /// joint and its shifter state.
        /// </summary>
        public void AfterDeserialize()
        {
            if (_Hook.IsConnected)
                Connect();
        }
    }
}
