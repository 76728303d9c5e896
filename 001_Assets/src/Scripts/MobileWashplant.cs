/*
 * Simulates a towable washplant: FillBox loads dirt along with its gold and magnetite, and on each
 * frame when water, power and the switch are all on, that material moves into the attached bucket
 * at FillSpeed. Update drives everything in a fixed order. It re-checks whether the machine may
 * operate, samples the water and power consumers, transfers material, and then refreshes the
 * indicators, particles, FMOD sounds, growing or shrinking meshes and the swinging pumps. Awake
 * hooks holder attach and detach events so that Bucket1, the trailer hook and the rigidbody's
 * kinematic state follow what is attached. Start records the full-size reference values that the
 * per-frame animations grow toward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using FMODUnity;
using GoldDigger.TutorialSys;
using SaveSystem;
using UnityEngine;
using VehiclePhysics;
using VehiclePhysics.Support;

namespace GoldDigger
{
    [BalanceSheet]
    public class MobileWashplant : MonoBehaviour, ISerializableComponent
    {
        [BalanceSheetPropertyDrawerKey] [XmlIgnore] public string MaxFillPropertyDrawerKey;
        [BalanceSheetPropertyDrawerKey] [XmlIgnore] public string FillSpeedPropertyDrawerKey;

        public ParticleSystem[] DirtWashplant;

        public ParticleSystem[] WaterDrops;
        public ParticlePlayground.PlaygroundParticlesC SmokeArea;

        public Transform[] DirtPlanes;
        public Transform TapWaterMesh;

        /// <summary>
        /// The order of the members matters: DirtPlanesCalc casts them to int to index a Vector3,
        /// so XAXIS reads and writes x (0), YAXIS reads and writes y (1) and ZAXIS reads and writes
        /// z (2).
        /// </summary>
        public enum EAxisType
        {
            XAXIS,
            YAXIS,
            ZAXIS
        }

        /// <summary>
        /// Read in parallel with DirtPlanes by index, so it needs at least as many entries as
        /// DirtPlanes.
        /// </summary>
        public EAxisType[] DirtAxis;

        /// <summary>
        /// Filled in Start from each dirt plane's scale in the scene; DirtPlanesCalc grows the
        /// chosen axis back up to this value and never past it.
        /// </summary>
        private Vector3[] _dirtPlanesStartScale;
        /// <summary>
        /// Also sets the growth and shrink rate of WaterMeshes, in scale units per second.
        /// </summary>
        public float DirtPlanesSpeed = 1.0f;

        public Transform[] WaterMeshes;

        /// <summary>
        /// Only WaterMeshes[0]'s scale is recorded, and it serves as the target size for every
        /// water mesh.
        /// </summary>
        private Vector3 _waterMeshStartScale;

        public Transform DirtPlane;
        /// <summary>
        /// CurrentFill is capped at MaxFill by FillBox. GoldCount and MagnetiteFill are drained in
        /// the same proportion as CurrentFill when material moves to a bucket.
        /// </summary>
        public float CurrentFill;
        public float MagnetiteFill;
        public float GoldCount;
        [BalanceSheet] public float MaxFill = 15f;
        /// <summary>
        /// Converts drained dirt into bucket volume; with 0.2, one unit of dirt adds 0.2 to the
        /// bucket.
        /// </summary>
        public float DirtToBucketRatio = 0.2f;
        public float MagnetiteToBucketRatio = 1f;
        [BalanceSheet] public float FillSpeed = 1f;
        public Vector3 DirtPlaneFullScale;
        /// <summary>
        /// The empty scale and position come from the inspector, while the full ones are
        /// overwritten in Start with DirtPlane's placement in the scene.
        /// </summary>
        public Vector3 DirtPlaneEmptyScale;
        public Vector3 DirtPlaneFullPos;
        public Vector3 DirtPlaneEmptyPos;
        /// <summary>
        /// Refreshed every Update from the consumers or the Force flags; the previous values are
        /// used to detect changes.
        /// </summary>
        internal bool _EngineWorking;
        internal bool _WaterWorking;
        public Transform Swing;
        public Transform Pump1;
        public Transform Pump2;
        /// <summary>
        /// Swing amplitude in degrees: the swing x angle moves between -MaxSwing and +MaxSwing.
        /// </summary>
        public float MaxSwing = 15f;
        public float SwingSpeed = 5f;
        private float _swingAngle;
        /// <summary>
        /// Bucket1 is set when an object is attached to a Bucket-type holder and cleared when it is
        /// detached.
        /// </summary>
        public Bucket Bucket1;
        public Bucket Bucket2;
        public Indicator BucketIndicator;
        public Indicator MudIndicator;

        public Transform VolumeThrow;
        public Transform VolumeThrowBack;
        public WaterConsumer _WaterConsumer;
        public PowerConsumer _PowerConsumer;
        public bool ForcePower;
        public bool ForceWater;
        public ToggleShifter OnOff;
        [Header("Sounds")] 
        public StudioEventEmitter Trommel;
        public StudioEventEmitter[] WaterDropsEmitter;
        [EventRef]
        public string WaterDropsSound = string.Empty;
        public StudioEventEmitter EngineEmitter;
        public StudioEventEmitter DuplexJig;
        public StudioEventEmitter[] DebrisEmitter;
        public StudioEventEmitter DirtFillEmitter;

        /// <summary>
        /// Every child holder except RepairHolder; any attachment here makes the washplant
        /// unhookable.
        /// </summary>
        private Holder[] _MyHolders;
        private Holder[] _JackAndShovel;
        private Trailer _myTrailer;
        /// <summary>
        /// Set to 0.3 by FillBox and lowered every frame; the dirt-fill sound plays while it is
        /// above zero.
        /// </summary>
        private float fillingTime;
        private RopeHolder[] _MyRopeHolders;
        /// <summary>
        /// Starts true, so the first failed check in CheckCanOperate disables the rope holders and
        /// hides the indicators.
        /// </summary>
        internal bool _CanOperate = true;

        /// <summary>
        /// The machine may operate only when it is upright (its up vector's y is above 0.2),
        /// grounded and not hooked, and when no jack or shovel-rope holder is occupied. SetHolders
        /// runs only when this result changes, not on every frame.
        /// </summary>
        private void CheckCanOperate()
        {
            bool setRopeHolders = transform.up.y > 0.2f && _myVehicle.IsGounded && !_myTrailer._Hook.IsConnected;
            if (setRopeHolders)
            {
                bool busy = false;
                foreach (var holder in _JackAndShovel)
                {
                    if (!holder.IsEmpty())
                        busy = true;
                }
                setRopeHolders = !busy;
            }
            if (setRopeHolders != _CanOperate)
            {
                _CanOperate = setRopeHolders;
                SetHolders(setRopeHolders);
            }

        }

        /// <summary>
        /// Enables or disables every rope holder and shows or hides every child Indicator to match.
        /// </summary>
        void SetHolders(bool canOp)
        {
            foreach(var rhold in _MyRopeHolders)
            {
                rhold.CanOperate = canOp;
            }
            foreach(var ind in _MyIndicators)
            {
                ind.gameObject.SetActive(canOp);
            }
        }

        private bool _fillingBucket;
        private VehiclePhysics.SimpleTrailerController _myVehicle;
        private Indicator[] _MyIndicators;
        // Use this for initialization
        void Awake()
        {
            _MyIndicators = GetComponentsInChildren<Indicator>();
            _myVehicle = GetComponent<VehiclePhysics.SimpleTrailerController>();
            _myTrailer = GetComponent<Trailer>();
            // A value of 0 is treated as unset, and it is replaced with the washplant type.
            if (_myTrailer.MyMachineType == 0)
                _myTrailer.MyMachineType = MachineType.MobileWashplant;

            var myholders = GetComponentsInChildren<Holder>();
            _MyHolders = myholders.Where(d => !(d is RepairHolder)).ToArray();
            // Picked from all holders, including repair holders; SetToKinematic hides these
            // holders, and CheckCanOperate blocks operation while any of them is occupied.
            _JackAndShovel = myholders.Where(d => d.Type == Holder.HolderType.ShovelRope ||
                                                  d.Type == Holder.HolderType.CarJack).ToArray();

            _MyRopeHolders = GetComponentsInChildren<RopeHolder>();
            foreach (var holder in _MyHolders)
            {
                // Every attach or detach re-evaluates whether the trailer hook may be used.
                holder.OnAttach += CheckIsPickable;
                holder.OnDetach += CheckIsPickable;
                if (holder.Type == Holder.HolderType.Bucket)
                {
                    // Each lambda captures its own holder, so attaching to any Bucket-type holder
                    // points Bucket1 at that bucket and raises the mission event.
                    holder.OnAttach += () => { Bucket1 = holder.ObjectInHolder.GetComponent<Bucket>(); Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.BuckedConnectedToWashplant); };
                    holder.OnDetach += () => { Bucket1 = null; Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.BuckedDisconnectedFromWashplant); };
                }
            }
            foreach (var holder in _MyRopeHolders)
            {
                // Rope attachments freeze or unfreeze the rigidbody.
                holder.OnAttach += SetToKinematic;
                holder.OnDetach += SetToKinematic;
            }
        }

        // Use this for initialization
        void Start()
        {
            // Starting at MaxSwing makes the first PingPong result minus MaxSwing equal 0, so the
            // swing begins level.
            _swingAngle = MaxSwing;
            // The scene placement of DirtPlane counts as the full state, and UpdateFillPlane lerps
            // from the empty values toward it.
            DirtPlaneFullPos = DirtPlane.transform.localPosition;
            DirtPlaneFullScale = DirtPlane.transform.localScale;

            _dirtPlanesStartScale = new Vector3[DirtPlanes.Length];
            for (int i = 0; i < _dirtPlanesStartScale.Length; i++)
            {
                _dirtPlanesStartScale[i] = DirtPlanes[i].localScale;
            }

            // Requires at least one water mesh.
            _waterMeshStartScale = WaterMeshes[0].localScale;

            // Sets the hook's initial visibility from any holders already occupied at start.
            CheckIsPickable();
        }

        /// <summary>
        /// If any rope holder is occupied, the rigidbody becomes kinematic and the jack and shovel
        /// holders are hidden; when all are empty, physics and those holders come back.
        /// </summary>
        void SetToKinematic()
        {
            var setKinematic = false;
            foreach (var holder in _MyRopeHolders)
            {
                if (!holder.IsEmpty())
                    setKinematic = true;
            }
            GetComponent<Rigidbody>().isKinematic = setKinematic;
            foreach(var holder in _JackAndShovel)
            {
                holder.gameObject.SetActive(!setKinematic);
            }
        }

        /// <summary>
        /// If any holder is occupied, the trailer hook is hidden; if the hook is already connected,
        /// the trailer switches to ConnectToPickup and hides its connect prompt.
        /// GravityGun.DontPick is true only during this method.
        /// </summary>
        void CheckIsPickable()
        {
            var setPickable = false;
            Singleton<GravityGun>.Instance.DontPick = true;
            foreach (var holder in _MyHolders)
            {
                if (!holder.IsEmpty())
                    setPickable = true;
            }

            if (_myTrailer && setPickable && _myTrailer._Hook.IsConnected)
            {
                _myTrailer.ConnectToPickup();
                _myTrailer._Hook.OnCanConnect.gameObject.SetActive(false);
            }

            if (_myTrailer)
            {
                _myTrailer._Hook.gameObject.SetActive(!setPickable);
            }
            Singleton<GravityGun>.Instance.DontPick = false;
        }

        // Update is called once per frame
        void Update()
        {
            CheckCanOperate();
            // Counts down without a floor and can go negative; only its sign matters to Sounds.
            fillingTime -= Time.deltaTime;
            UpdateFillPlane();

            // The old states are saved before being overwritten so that a change in water or power
            // can be detected.
            bool oldPowerWorking = _EngineWorking;

            var water = _WaterConsumer.HaveWater || ForceWater;
            var power = _PowerConsumer.HavePower || ForcePower;

            bool changed = water != _WaterWorking || oldPowerWorking != power;

            _WaterWorking = water;
            _EngineWorking = power;

            // The mission event is checked only on a transition in water or power, not on every
            // frame.
            if (changed)
                CheckQuest();

            // Cleared every frame and set by FillBucket only when a bucket receives material.
            // DirtPlanesCalc reads it later in the same frame, so FillBucket must run first.
            _fillingBucket = false;
            if (_WaterWorking &&
                _EngineWorking &&
                OnOff.IsOn() &&
                CurrentFill > 0f)
            {
                // The CurrentFill > 0 check also protects FillBucket's division by CurrentFill.
                FillBucket();
            }

            BucketIndicatorControl(Bucket1, BucketIndicator);
            MudIndicatorControl();

            WaterDropsParticles();
            DirtWashplantParticles();
            Sounds();
            DirtPlanesCalc();
            WaterMeshesCalc();

            // Parsed as (engine && switch on) || ForcePower, so ForcePower animates the swing even
            // with the switch off.
            if (_EngineWorking && OnOff.IsOn() || ForcePower)
            {
                _swingAngle += Time.deltaTime * SwingSpeed;
                var swingAngles = Swing.transform.localEulerAngles;
                // With MaxSwing 15, PingPong cycles _swingAngle through 0..30, and subtracting 15
                // gives a swing from -15 to +15 degrees.
                swingAngles.x = Mathf.PingPong(_swingAngle, MaxSwing*2f) - MaxSwing;
                // 400 × MaxSwing equals 100 full PingPong periods of 4 × MaxSwing, so wrapping to
                // 0 keeps the angle continuous while stopping the value from growing without
                // bound.
                if (_swingAngle > MaxSwing * 400)
                    _swingAngle = 0;

                Swing.transform.localEulerAngles = swingAngles;
                // The pumps take the negated euler angles, all three components, so they rock
                // opposite to the swing.
                Pump1.transform.localEulerAngles = -swingAngles;
                Pump2.transform.localEulerAngles = -swingAngles;
            }
        }

        /// <summary>
        /// Gray means no bucket and White means no water or power. Green also shows the bucket's
        /// fill as CurrentVolume / MaxVolume.
        /// </summary>
        void BucketIndicatorControl(Bucket bucket, Indicator ind)
        {
            if (bucket == null)
                ind.SetState(Indicator.State.Gray);
            else if (!_EngineWorking || !_WaterWorking)
            {
                ind.SetState(Indicator.State.White);
            }
            else
            {
                ind.SetState(Indicator.State.Green);
                ind.SetPerc(bucket.CurrentVolume / bucket.MaxVolume);
            }
        }

        void MudIndicatorControl()
        {
            MudIndicator.SetState(Indicator.State.Green);
            // Shows the hopper fill as a fraction; with MaxFill 15 and CurrentFill 6, it reads
            // 0.4.
            MudIndicator.SetPerc(CurrentFill / MaxFill);
        }

        /// <summary>
        /// Raises the start event whenever all three conditions hold at the moment of the call, so
        /// repeated calls can raise it again.
        /// </summary>
        void CheckQuest()
        {
            if (_WaterWorking &&
                _EngineWorking &&
                OnOff.IsOn())
            {
                Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.MobileWashPlantStarted);
            }
        }


        /// <summary>
        /// While water flows and the switch is on, each mesh grows equally on every axis until its
        /// z reaches the recorded start z, then snaps to the start scale. Otherwise each active
        /// mesh shrinks until z reaches 0, then it is deactivated and zeroed.
        /// </summary>
        void WaterMeshesCalc()
        {
            bool waterWorking = _WaterWorking && OnOff.IsOn();

            if (waterWorking)
            {
                for (int i = 0; i < WaterMeshes.Length; i++)
                {
                    if (WaterMeshes[i].localScale.z < _waterMeshStartScale.z)
                    {
                        if (!WaterMeshes[i].gameObject.activeSelf)
                        {
                            WaterMeshes[i].gameObject.SetActive(true);
                        }
                        var scale = WaterMeshes[i].localScale;
                        scale += Vector3.one * Time.deltaTime * DirtPlanesSpeed;
                        if (scale.z > _waterMeshStartScale.z)
                            scale = _waterMeshStartScale;
                        WaterMeshes[i].localScale = scale;
                    }
                }
            }
            else
            {
                for (int i = 0; i < WaterMeshes.Length; i++)
                {
                    if (WaterMeshes[i].gameObject.activeSelf)
                    {
                        if (WaterMeshes[i].localScale.z > 0.0f)
                        {
                            var scale = WaterMeshes[i].localScale;
                            scale -= Vector3.one * Time.deltaTime * DirtPlanesSpeed;
                            if (scale.z <= 0.0f)
                            {
                                WaterMeshes[i].gameObject.SetActive(false);
                                scale = Vector3.zero;
                            }
                            WaterMeshes[i].localScale = scale;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like WaterMeshesCalc but scales only the one axis chosen in DirtAxis for each
        /// plane, clamping with Min on the way up and deactivating the plane at 0 on the way down.
        /// </summary>
        void DirtPlanesCalc()
        {
            bool waterWorking = _WaterWorking && OnOff.IsOn();

            if (waterWorking)
            {
                for (int i = 0; i < _dirtPlanesStartScale.Length; i++)
                {
                    if (DirtPlanes[i].localScale[(int)DirtAxis[i]] < _dirtPlanesStartScale[i][(int)DirtAxis[i]])
                    {
                        if (!DirtPlanes[i].gameObject.activeSelf)
                        {
                            DirtPlanes[i].gameObject.SetActive(true);
                        }
                        var scale = DirtPlanes[i].localScale;
                        scale[(int) DirtAxis[i]] += Time.deltaTime*DirtPlanesSpeed;
                        scale[(int)DirtAxis[i]] = Mathf.Min(scale[(int)DirtAxis[i]], _dirtPlanesStartScale[i][(int)DirtAxis[i]]);
                        DirtPlanes[i].localScale = scale;
                    }
                }
            }
            else
            {
                for (int i = 0; i < _dirtPlanesStartScale.Length; i++)
                {
                    if (DirtPlanes[i].gameObject.activeSelf)
                    {
                        if (DirtPlanes[i].localScale[(int)DirtAxis[i]] > 0.0f)
                        {
                            var scale = DirtPlanes[i].localScale;
                            scale[(int)DirtAxis[i]] -= Time.deltaTime * DirtPlanesSpeed;
                            if (scale[(int)DirtAxis[i]] <= 0.0f)
                            {
                                DirtPlanes[i].gameObject.SetActive(false);
                                scale[(int)DirtAxis[i]] = 0.0f;
                            }
                            DirtPlanes[i].localScale = scale;
                        }
                    }
                }
            }

            // The tap water shows only on frames when FillBucket actually delivered into a bucket.
            TapWaterMesh.gameObject.SetActive(_fillingBucket);
        }

        /// <summary>
        /// Water drops and smoke depend only on water and the switch, not on engine power.
        /// </summary>
        void WaterDropsParticles()
        {
            bool waterWorking = _WaterWorking && OnOff.IsOn();

            if (waterWorking)
            {
                foreach (var particle in WaterDrops)
                    if (!particle.isPlaying)
                        particle.Play();
            }
            else
            {
                foreach (var particle in WaterDrops)
                    if (particle.isPlaying)
                        particle.Stop();
            }
            SmokeArea.emit = waterWorking;
        }

        /// <summary>
        /// The dirt particles play only while the same conditions that allow FillBucket hold.
        /// </summary>
        void DirtWashplantParticles()
        {
            var going = _WaterWorking && _EngineWorking && OnOff.IsOn() && CurrentFill > 0f;

            if (going)
            {
                foreach (var particle in DirtWashplant)
                    if (!particle.isPlaying)
                        particle.Play();
            }
            else
            {
                foreach (var particle in DirtWashplant)
                    if (particle.isPlaying)
                        particle.Stop();
            }
        }

        /// <summary>
        /// Catching here lets Update still run DirtPlanesCalc and WaterMeshesCalc when an emitter
        /// call throws; the exception is only logged.
        /// </summary>
        void Sounds()
        {
            try
            {
                bool on = _EngineWorking && OnOff.IsOn();
                bool going = _WaterWorking && _EngineWorking && OnOff.IsOn() && CurrentFill > 0f;

                if (going)
                {
                    Trommel.SetParameter("TrommelLoad", 1f);
                    foreach (var emitter in DebrisEmitter)
                    {
                        if (!emitter.IsPlaying())
                            emitter.Play();
                    }
                }
                else
                {
                    foreach (var emitter in DebrisEmitter)
                    {
                        if (emitter.IsPlaying())
                            emitter.Stop();
                    }
                    Trommel.SetParameter("TrommelLoad", 0f);
                }
                if (on)
                {
                    if (!EngineEmitter.IsPlaying())
                        EngineEmitter.Play();

                    // The engine emitter keeps playing and is never stopped here; Release 1 is set
                    // when the machine is off and 0 when it runs.
                    EngineEmitter.SetParameter("Release", 0f);

                    if (!DuplexJig.IsPlaying())
                        DuplexJig.Play();
                }
                else
                {
                    EngineEmitter.SetParameter("Release", 1f);

                    if (DuplexJig.IsPlaying())
                        DuplexJig.Stop();
                }

                // The Water parameter follows water and the switch, not power.
                EngineEmitter.SetParameter("Water", _WaterWorking && OnOff.IsOn() ? 1f : 0f);

                // Because each FillBox call sets fillingTime to 0.3, the fill sound keeps playing
                // while loads keep arriving and stops about 0.3 s after the last one.
                if (fillingTime > 0.0f)
                {
                    if (!DirtFillEmitter.IsPlaying())
                        DirtFillEmitter.Play();
                }
                else if (DirtFillEmitter.IsPlaying())
                    DirtFillEmitter.Stop();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Toggles the switch, raises the start event if everything is running, then forces the
        /// switch back off if neither water nor power is available, so it cannot stay on with both
        /// missing.
        /// </summary>
        public void OnOffSwitch()
        {
            OnOff.Toggle(this, false);
            CheckQuest();
            if (!_WaterWorking && !_EngineWorking)
            {
                OnOff.On = false;
            }
        }

        /// <summary>
        /// Adds a load while keeping CurrentFill at or below MaxFill; gold and magnetite are scaled
        /// by the share of dirt that fits. With MaxFill 15, CurrentFill 12 and dirtCount 5, delta =
        /// 3/5 = 0.6, CurrentFill becomes 15 and only 60% of the gold and magnetite is added. When
        /// the hopper is already full, nothing is added, yet the fill sound still plays.
        /// </summary>
        public void FillBox(float dirtCount, float goldCount, float magnetiteC)
        {
            if (CurrentFill + dirtCount > MaxFill && CurrentFill < MaxFill)
            {
                float delta = (MaxFill - CurrentFill) / dirtCount;
                CurrentFill = MaxFill;
                GoldCount += goldCount*delta;
                MagnetiteFill += magnetiteC*delta;

                // The hint is shown only on the call that overflows, not on later calls when the
                // hopper is already full.
                Singleton<HUD>.Instance.ShowHint("PLACE_TO_FILL_IS_FULL");
            }
            else if (CurrentFill < MaxFill)
            {
                CurrentFill += dirtCount;
                GoldCount += goldCount;
                MagnetiteFill += magnetiteC;
            }
            // Raised on every call while the fill is above 40%, which is 6 for MaxFill 15.
            if (CurrentFill > MaxFill * 0.4f)
            {
                Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.MobileWashplantFilled);
            }

            fillingTime = 0.3f;
            UpdateFillPlane();
        }

        void UpdateFillPlane()
        {
            // The fraction 0..1 drives both the scale and the position lerp; below 1% the plane's
            // renderer is hidden entirely.
            var pct = CurrentFill/MaxFill;

            DirtPlane.transform.localScale = Vector3.Lerp(DirtPlaneEmptyScale, DirtPlaneFullScale, pct);
            DirtPlane.transform.localPosition = Vector3.Lerp(DirtPlaneEmptyPos, DirtPlaneFullPos, pct);

            if (pct < 0.01)
            {
                DirtPlane.GetComponent<MeshRenderer>().enabled = false;
            }
            else
            {
                DirtPlane.GetComponent<MeshRenderer>().enabled = true;
            }
        }

        /// <summary>
        /// Drains up to FillSpeed dirt per second, capped at what remains. Gold and magnetite leave
        /// in the same proportion as dirt, so the gold per unit of dirt stays constant. With
        /// CurrentFill 10, GoldCount 2, FillSpeed 1 and deltaTime 0.02: dirt is 0.02, pct is 0.002,
        /// the bucket gets 0.004 volume and 0.004 gold.
        /// </summary>
        void FillBucket()
        {

            float dirtCount = Time.deltaTime*FillSpeed;

            if (dirtCount > CurrentFill)
                dirtCount = CurrentFill;

            float pct = dirtCount/CurrentFill;

            float goldC = pct*GoldCount;
            // CurrentFill and GoldCount drop whether or not a bucket is attached, while
            // MagnetiteFill drops only inside this branch.
            if (Bucket1 != null)
            {
               Bucket1.FillBucket(dirtCount * DirtToBucketRatio,
                                   goldC,
                                   Bucket.MaterialInBucketType.Ground);
                if (MagnetiteFill > 0.0f)
                {
                    // Magnetite is added as a separate GroundWithMagnetite load with no gold.
                    Bucket1.FillBucket(MagnetiteFill*pct*MagnetiteToBucketRatio, 0f, Bucket.MaterialInBucketType.GroundWithMagnetite);
                    MagnetiteFill -= MagnetiteFill*pct;
                }

                _fillingBucket = true;

                // Raised on every frame while the bucket is over 80% full.
                if (Bucket1.FillPct > 0.8f)
                {
                    Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.BucketFilled);
                }
            }
            CurrentFill -= dirtCount;
            GoldCount -= goldC;
        }

        /// <summary>
        /// Saves the hopper contents, the switch and the operate flag under fixed key names.
        /// </summary>
        public List<XmlKey> Serialize()
        {
            var result = new List<XmlKey>();
            result.Add(new XmlKey("CurrentFill", CurrentFill));
            result.Add(new XmlKey("GoldCount", GoldCount));
            result.Add(new XmlKey("MagnetiteFill", MagnetiteFill));
            result.Add(new XmlKey("OnOff", OnOff));
            result.Add(new XmlKey("CanOperate", _CanOperate));
            return result;
        }

        public void AfterDeserialize()
        {

        }
    }
}
