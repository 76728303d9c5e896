/*
 * Runs a powered, water-fed separator that holds mud, magnetite, water and gold, filled through
 * FillIn up to MaxFill. Each Update calls OutControll, FillControll, MoveEngine, IndicatorControl
 * and CheckCanOperate in that order. OutControll drains the contents at FillOutSpeed per second
 * while the machine has power and water, is switched on and holds something. Mud and gold go to
 * Bucket2 and magnetite goes to Bucket1. Buckets arrive through the child holders' attach and
 * detach events, and the holders work only while the machine stands upright, is grounded and is
 * not being carried. Mission events are throttled by frame countdowns, and Serialize writes the
 * fill amounts, switch state and one-shot flags.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired.Components;
using Rewired;
namespace GoldDigger
{
    public class MagnetiteSeparator:MonoBehaviour,SaveSystem.ISerializableComponent
    {
        public PowerConsumer PowerConsumer;
        public WaterConsumer WaterConsumer;
        public bool ForcePower;
        public bool ForceWater;
        public Material TapeMaterial;
        public Transform Wheel;
        public Transform Wheel2;

        public Bucket Bucket1;
        public Bucket Bucket2;

        public Transform WaterPlane1;
        public Transform WaterPlane2;
        public float RotationSpeed = -10;//град/сек
        public float TapeSpeed = 1f;
        /// <summary>
        /// Limits mud plus magnetite plus water; gold is tracked separately and never counts toward
        /// this limit.
        /// </summary>
        public float MaxFill = 100;
        /// <summary>
        /// Amount of fill drained per second while running.
        /// </summary>
        public float FillOutSpeed = 0.002f;
        public float GoldInside;
        public float CurrentMagnetite;
        public float CurrentMud;
        public float CurrentWater;
        public float CurrentFill { get { return CurrentMagnetite + CurrentMud + CurrentWater; } }

        /// <summary>
        /// Local water-plane positions at empty, at the 20% fill point where scaling stops, and at
        /// full. The two planes differ only in the sign of y.
        /// </summary>
        Vector3 _Plane1MinFillPosition = new Vector3(0, -0.211f, 0.473f);
        Vector3 _Plane1ScaleStopScalePosition = new Vector3(0, -0.211f, 0.68f);
        Vector3 _Plane1ScaleMaxFillPosition = new Vector3(0, -0.211f, 1.068f);
        Vector3 _Plane2MinFillPosition = new Vector3(0, 0.211f, 0.473f);
        Vector3 _Plane2ScaleStopScalePosition = new Vector3(0, 0.211f, 0.68f);
        Vector3 _Plane2ScaleMaxFillPosition = new Vector3(0, 0.211f, 1.068f);
        /// <summary>
        /// The planes' x and y scale at empty; z stays 1.
        /// </summary>
        float MinScale = 0.19f;

        public Indicator Bucket1Indicator;
        public Indicator Bucket2Indicator;
        public bool SwitchEnabled;
        public List<ToggleShifter> ShifterList = new List<ToggleShifter>();

        /// <summary>
        /// Starts true, and SetHolders runs only when the computed value differs from it.
        /// </summary>
        bool _CanOperate = true;
        bool _isGrounded = true;
        public Collider BottomCollider;
        [Header("Sounds")]
        public FMODUnity.StudioEventEmitter EngineEmiter;
        [Header("Particles")]
        public ParticleSystem DirtParticle;
        public ParticleSystem[] WaterParticle;
        public GameObject TapGold;
        public GameObject TapMagnetite;
        public GameObject TapMagnetiteonGold;

        BlockHolder[] _MyHolders;
        /// <summary>
        /// One-shot flags: each mission event is resent only after the bucket state that reset it
        /// changes.
        /// </summary>
        bool _sendBucketOnce1 = true;
        bool _sendBucketOnce2 = true;
        bool _sendBucketOnce3 = true;
        /// <summary>
        /// Frames left until the next ground raycast; it can go negative while the machine is
        /// tipped over.
        /// </summary>
        int _checkGroundedOnce = 0;
        int hitmask;
        Indicator[] _MyIndicators;
        int _pickedobjectlayer;
        public Transform[] GroundedTransforms;
        public Transform CoM;
        public float GroundRadius = 0.1f;
        bool _hasWater;

        bool _hasPower;
        bool _sendfillbucket;
        /// <summary>
        /// Frame countdown between repeated bucket-filled events.
        /// </summary>
        int _sendfillonce = 20;
        /// <summary>
        /// Set while draining so the done hint is shown once, on the first frame draining stops.
        /// </summary>
        bool _wasFilling;

        private void Awake()
        {
            _MyHolders = GetComponentsInChildren<BlockHolder>();
            hitmask = LayerMask.GetMask("StaticGeometry", "DynamicTerrain");
            _MyIndicators = GetComponentsInChildren<Indicator>();
            _pickedobjectlayer = LayerMask.NameToLayer("PickedObject");
            // Each holder's lambda captures its own loop variable, so TakeBucket always receives
            // the holder that fired.
            foreach (Holder holder in _MyHolders)
            {
                holder.OnAttach += CheckIsPickable;
                holder.OnDetach += CheckIsPickable;
                holder.OnAttach += () => TakeBucket(holder);
                holder.OnDetach += () => TakeBucket(holder);
            }
        }

        /// <summary>
        /// Slot is chosen by holder name. An empty holder sets that slot to null, which stops
        /// draining into it.
        /// </summary>
        private void TakeBucket(Holder holder)
        {
            Bucket bucket = holder.ObjectInHolder ? holder.ObjectInHolder.GetComponent<Bucket>() : null;
            if (holder.name == "Bucket_1") Bucket1 = bucket;
            else if (holder.name == "Bucket_2") Bucket2 = bucket;
        }

        /// <summary>
        /// Raycasts only when upright and the countdown has reached zero, then waits 10 more calls,
        /// so a check happens once every 11 upright calls. All ground points must hit within
        /// GroundRadius; with no points the result stays true. While tipped the countdown keeps
        /// falling, so the first upright call checks immediately.
        /// </summary>
        private void CheckGrounded(bool canOp)
        {
            if(canOp && _checkGroundedOnce <= 0)
            {
                _isGrounded = true;
                foreach (Transform trans in GroundedTransforms)
                {
                    _isGrounded &= Physics.Raycast(trans.position, Vector3.down, GroundRadius, hitmask, QueryTriggerInteraction.Ignore);
                    if (!_isGrounded)
                        break;
                }
                _checkGroundedOnce = 10;
            }else
                _checkGroundedOnce -= 1;

        }

        private void CheckCanOperate()
        {
            // Up-vector y above 0.2 means the machine is tilted less than about 78 degrees from
            // vertical.
            bool canOp = transform.up.y > 0.2f ;
            CheckGrounded(canOp);
            canOp = canOp && _isGrounded && !(gameObject.layer == _pickedobjectlayer);
            if (canOp != _CanOperate)
            {
                _CanOperate = canOp;
                SetHolders(canOp);
            }
        }
        /// <summary>
        /// Enables or disables every block holder and shows or hides every child indicator
        /// together.
        /// </summary>
        private void SetHolders(bool canOp)
        {
            foreach (BlockHolder _Holder in _MyHolders)
            {
                _Holder.CanOperate = canOp;
            }
            foreach (Indicator _Indicator in _MyIndicators)
            {
                _Indicator.gameObject.SetActive(canOp);
            }
        }

        void Start()
        {
            PowerConsumer = this.GetComponent<PowerConsumer>();
            this.WaterConsumer = this.GetComponent<WaterConsumer>();
            if (CoM)
                GetComponent<Rigidbody>().centerOfMass = CoM.localPosition;
            // Copies the material, so the tape scrolling below changes only this machine and not
            // the shared asset.
            TapeMaterial = new Material(TapeMaterial);
            CheckIsPickable();
        }

        /// <summary>
        /// Pushes the next repeated bucket-filled event a full 20 frames away.
        /// </summary>
        public void CheckObjective(GameplayEvent gevent)
        {
            if (gevent == GameplayEvent.MagnetiteSeparatorBucketFilled)
            {
                _sendfillonce = 20;
            }
        }

        /// <summary>
        /// OutControll runs first so that IndicatorControl reads this frame's power and water
        /// flags.
        /// </summary>
        void Update()
        {
            
            OutControll();
            FillControll();
            MoveEngine();
            IndicatorControl();
            CheckCanOperate();
            // While Bucket2 is over 40% full and idle, the event fires every 21 frames. The
            // counter goes from 20 down to -1 before sending.
            if (_sendfillbucket)
            {
                _sendfillonce -= 1;
                if (_sendfillonce < 0)
                {
                    Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.MagnetiteSeparatorBucketFilled);
                    _sendfillonce = 20;
                }
            }
        }

        /// <summary>
        /// Fill amounts are tracked as a total and not per frame. If the incoming mud, magnetite
        /// and water would reach MaxFill, every input, gold included, is scaled to the room left.
        /// </summary>
        public void FillIn(float mudCount, float goldCount, float magnetiteCount, float waterCount)
        {
            float inListV = mudCount + magnetiteCount + waterCount;
            if (CurrentFill + inListV < MaxFill)
            {
                CurrentMud += mudCount;
                CurrentMagnetite += magnetiteCount;
                CurrentWater += waterCount;
                GoldInside += goldCount;
            }
            else
            {
                // With MaxFill 100, CurrentFill 90 and 10 mud, 5 magnetite and 5 water coming in,
                // perc is 10 / 20 = 0.5, so 5, 2.5, 2.5 and half the gold are added.
                float perc = (MaxFill - CurrentFill) / inListV;
                CurrentMud += mudCount * perc;
                CurrentMagnetite += magnetiteCount * perc;
                CurrentWater += waterCount * perc;
                GoldInside += goldCount * perc;
            }
            // Particle duration tracks the new fill amount before the dirt effect plays.
            var tm = DirtParticle.main;
            tm.duration = CurrentFill;
            DirtParticle.Play();
            // Sent only when this call brought gold in.
            if (CurrentFill > 0 && goldCount > 0)
            {
                Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.MagnetiteSeparatorFilled);
            }
        }

        /// <summary>
        /// Wheels and tape move only with power (or ForcePower) and the switch on. The early return
        /// keeps the release parameter below from being set while running.
        /// </summary>
        void MoveEngine()
        {
            if (PowerConsumer.HavePower || ForcePower)
            {
                if (SwitchEnabled)
                {
                    Wheel.Rotate(new Vector3(1, 0, 0) * Time.deltaTime * RotationSpeed);
                    Wheel2.Rotate(new Vector3(1, 0, 0) * Time.deltaTime * RotationSpeed);
                    // With RotationSpeed -10 and TapeSpeed 1 the offset moves by -1/36 per second,
                    // one full texture repeat every 36 seconds. Adding 1 at -1 keeps the offset
                    // small.
                    TapeMaterial.mainTextureOffset += new Vector2(0, 1) * Time.deltaTime * RotationSpeed * TapeSpeed/360;
                    if (TapeMaterial.mainTextureOffset.y <= -1) TapeMaterial.mainTextureOffset += Vector2.up;
                    if(EngineEmiter)
                        if(!EngineEmiter.IsPlaying())
                        {
                            EngineEmiter.Play();
                            EngineEmiter.SetParameter("Release", 0);
                        }
                    return;
                }
            }
            // Sets the Release parameter on the still-playing engine sound instead of stopping it.
            if (EngineEmiter)
                if (EngineEmiter.IsPlaying())
                {
                    EngineEmiter.SetParameter("Release", 1);
                }
        }
        /// <summary>
        /// Places the two water planes from the fill fraction. Below 20% both position and x/y
        /// scale grow; above 20% only the position moves.
        /// </summary>
        void FillControll()
        {
            float FillPerc = CurrentFill / MaxFill;
            if (FillPerc < 0.2f)
            {
                // Square root makes the planes grow fast at first. At 5% fill, sqrt(0.25) = 0.5,
                // so each plane is midway to the 20% position with x/y scale 0.595.
                FillPerc = Mathf.Sqrt(FillPerc * 5);
                WaterPlane1.localPosition = Vector3.Lerp(_Plane1MinFillPosition, _Plane1ScaleStopScalePosition, FillPerc);
                WaterPlane1.localScale = Vector3.Lerp(MinScale * (Vector3.up + Vector3.right)+Vector3.forward, Vector3.up + Vector3.right+Vector3.forward, FillPerc);
                WaterPlane2.localPosition = Vector3.Lerp(_Plane2MinFillPosition, _Plane2ScaleStopScalePosition, FillPerc);
                WaterPlane2.localScale = Vector3.Lerp(MinScale * (Vector3.up + Vector3.right)+Vector3.forward, Vector3.up + Vector3.right+Vector3.forward, FillPerc);
                WaterPlane1.gameObject.SetActive(true);
                WaterPlane2.gameObject.SetActive(true);
            }
            else
            {
                WaterPlane1.gameObject.SetActive(true);
                WaterPlane2.gameObject.SetActive(true);
                // Maps 20%..100% onto 0..1. At 60% fill, (0.6 - 0.2) * 1.25 = 0.5, midway between
                // the stop-scale and full positions.
                WaterPlane1.localPosition = Vector3.Lerp(_Plane1ScaleStopScalePosition, _Plane1ScaleMaxFillPosition, (FillPerc - 0.2f) * 1.25f);
                WaterPlane2.localPosition = Vector3.Lerp(_Plane2ScaleStopScalePosition, _Plane2ScaleMaxFillPosition, (FillPerc - 0.2f) * 1.25f);
                WaterPlane1.localScale = Vector3.one;
                WaterPlane2.localScale = Vector3.one;
            }
            // Planes are hidden once less than one second's drain remains.
            if(CurrentFill < FillOutSpeed)
            {
                WaterPlane1.gameObject.SetActive(false);
                WaterPlane2.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Runs the drain each frame and sets the power and water flags shared with the indicators.
        /// </summary>
        void OutControll()
        {
            float _FillOut = FillOutSpeed * Time.deltaTime;
            _hasWater = (WaterConsumer.HaveWater || ForceWater);
            _hasPower = (PowerConsumer.HavePower || ForcePower);
            // Water particle 0 plays while water is supplied. Without a supply, particle 1 plays
            // only while the switch is on.
            if (!_hasWater)
            {
                if (WaterParticle[0].isPlaying)
                    WaterParticle[0].Stop();
                if (SwitchEnabled)
                {
                    if (!WaterParticle[1].isPlaying)
                        WaterParticle[1].Play();
                }
                else
                {
                    if (WaterParticle[1].isPlaying)
                        WaterParticle[1].Stop();
                }
            }
            else
            {
                if (!WaterParticle[0].isPlaying)
                    WaterParticle[0].Play();
            }
            // Recomputed so that water already stored inside also counts, letting the drain run
            // without a supply.
            _hasWater = (WaterConsumer.HaveWater || ForceWater || CurrentWater > 0);
            bool t = false;
            bool isGold = false;
            if (_hasPower && _hasWater && SwitchEnabled && CurrentFill > 0)
            {
                // Caps the drain at the contents, so a nearly empty machine empties in one frame
                // with perc 1.
                if (CurrentFill < _FillOut) _FillOut = CurrentFill;
                t = true;
                // perc is the fraction drained this frame. With 50 inside and 0.5 drained, 1% of
                // each component leaves, so their ratios stay constant.
                float perc = (_FillOut / CurrentFill);

                float goldbf = perc * GoldInside;
                GoldInside -= goldbf;
                isGold = true;

                // Water goes to no bucket. A missing bucket's share is still removed from the
                // machine.
                if (Bucket2 != null)
                    Bucket2.FillBucket(CurrentMud * perc, goldbf, Bucket.MaterialInBucketType.Ground);

                    
                if (Bucket1 != null)
                    Bucket1.FillBucket(CurrentMagnetite * perc, 0, Bucket.MaterialInBucketType.GroundWithMagnetite);
                CurrentMud -= CurrentMud * perc;
                CurrentMagnetite -= CurrentMagnetite * perc;
                CurrentWater -= CurrentWater * perc;
            }
            // Flags the bucket-filled event only when Bucket2 is over 40% full and nothing drained
            // this frame.
            _sendfillbucket = Bucket2 != null && Bucket2.FillPct > 0.4f;
            if (t)
            {
                _sendfillbucket = false;
                TapGold.SetActive(isGold);
                TapMagnetite.SetActive(true);
                TapMagnetiteonGold.SetActive(!isGold);
                _wasFilling = true;
            }
            else
            {
                TapGold.SetActive(false);
                TapMagnetite.SetActive(false);
                TapMagnetiteonGold.SetActive(false);
                // Shows the done hint once, on the first idle frame after draining.
                if (_wasFilling)
                {
                    _wasFilling = false;
                    Singleton<HUD>.Instance.ShowHint("HINT_MAGNETITE_SEPARATOR_DONE", 5f, "");
                }
            }

        }
        /// <summary>
        /// Updates the indicators every frame. The bucket mission events are checked only every
        /// 10th call.
        /// </summary>
        public void IndicatorControl()
        {
            BucketIndicatorControl(Bucket1, Bucket1Indicator);
            BucketIndicatorControl(Bucket2, Bucket2Indicator);
        
                // once10 counts 10 calls down before the checks below run.
                once10 -= 1;
                if (once10 > 0)
                    return;
                once10 = 10;
                if (Bucket1)
                {
                // Bucket1InMagnetiteSeparator is resent on each check until the mission manager
                // accepts it, then held back until the bucket is removed.
                if (_sendBucketOnce1)
                    if (Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.Bucket1InMagnetiteSeparator))
                        _sendBucketOnce1 = false;
                }
                else
                _sendBucketOnce1 = true;
                // Placing Bucket2 re-arms the picked event and sends Bucket2InMagnetiteSeparator
                // until it is accepted.
                if (Bucket2)
                {
                _sendBucketOnce3 = true;
                if (_sendBucketOnce2)
                        if (Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.Bucket2InMagnetiteSeparator))
                        _sendBucketOnce2 = false;
                }
                else
                {
                    // With no Bucket2, including at start, Bucket2WithGoldPicked is sent until
                    // accepted; placing Bucket2 again re-arms it.
                    _sendBucketOnce2 = true;
                if (_sendBucketOnce3)
                        if (Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.Bucket2WithGoldPicked))
                        _sendBucketOnce3 = false;
                }
            

        }
        /// <summary>
        /// Gray means no bucket and white means no power or water. Green shows how full the bucket
        /// is, as CurrentVolume over MaxVolume.
        /// </summary>
        private void BucketIndicatorControl(Bucket bucket, Indicator ind)
        {
            if (bucket == null)
            {
                ind.SetState(Indicator.State.Gray);
                return;
            }
            if(!_hasPower || !_hasWater)
            {
                ind.SetState(Indicator.State.White);
                return;
            }
            ind.SetState(Indicator.State.Green);
            ind.SetPerc(bucket.CurrentVolume / bucket.MaxVolume);
        }

        /// <summary>
        /// Ignored while carried. Any holder holding an object makes the rigidbody kinematic and
        /// moves the machine to the Default layer; otherwise it goes to the Pickable layer.
        /// </summary>
        private void CheckIsPickable()
        {
            if (gameObject.layer == LayerMask.NameToLayer("PickedObject")) return;
            bool isempty = false;
            foreach (Holder holder in _MyHolders)
            {
                if (!holder.IsEmpty())
                {
                    isempty = true;
                    GetComponent<Rigidbody>().isKinematic = true;
                }
            }
            if (isempty && gameObject.layer != LayerMask.NameToLayer("Default"))
            {
                gameObject.layer = LayerMask.NameToLayer("Default");
            }
            else if (!isempty && gameObject.layer != LayerMask.NameToLayer("Pickable"))
            {
                gameObject.layer = LayerMask.NameToLayer("Pickable");
            }
        }
        /// <summary>
        /// Shifters come in pairs: switchNum * 2 is the enable shifter and switchNum * 2 + 1 the
        /// disable one, so switch 1 uses entries 2 and 3.
        /// </summary>
        public void EnabledSwitch(int switchNum)
        {
            if (!ShifterList[switchNum * 2 + 0].IsOn())
                ShifterList[switchNum * 2 + 0].Toggle(this);
        }
        /// <summary>
        /// Flips the disable shifter and turns the enable shifter off if it is on.
        /// </summary>
        public void DisabledSwitch(int switchNum)
        {
            ShifterList[switchNum * 2 + 1].Toggle(this);
            if (ShifterList[switchNum * 2 + 0].IsOn())
                ShifterList[switchNum * 2 + 0].Toggle(this);
        }
        /// <summary>
        /// On release the machine runs only if it has power; otherwise the enable shifter is
        /// flipped back off.
        /// </summary>
        public void EnabledSwitchRelase(int switchNum)
        {
            if (PowerConsumer.HavePower||ForcePower)
            {
                SwitchEnabled = true;
                Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.MagnetiteSeparatorHasPower);
            }
            else ShifterList[switchNum * 2 + 0].Toggle(this);
        }
        /// <summary>
        /// Flips the disable shifter back and turns the machine off.
        /// </summary>
        public void DisabledSwitchRelase(int switchNum)
        {
            ShifterList[switchNum * 2 + 1].Toggle(this);
            SwitchEnabled = false;
        }

        /// <summary>
        /// Writes the forced-supply flags, contents, switch state, each shifter and the one-shot
        /// mission flags under fixed key names.
        /// </summary>
        public List<SaveSystem.XmlKey> Serialize()
        {
            List<SaveSystem.XmlKey> Keys = new List<SaveSystem.XmlKey>();
            Keys.Add(new SaveSystem.XmlKey("ForceWater", ForceWater));
            Keys.Add(new SaveSystem.XmlKey("ForcePower", ForcePower));

            Keys.Add(new SaveSystem.XmlKey("GoldInside", GoldInside));
            Keys.Add(new SaveSystem.XmlKey("CurrentMagnetite", CurrentMagnetite));
            Keys.Add(new SaveSystem.XmlKey("CurrentMud", CurrentMud));
            Keys.Add(new SaveSystem.XmlKey("CurrentWater", CurrentWater));

            Keys.Add(new SaveSystem.XmlKey("SwitchEnabled", SwitchEnabled));
            for (int i = 0; i < ShifterList.Count; i++)
            {
                // Keys are numbered by list position, ShifterList0, ShifterList1 and so on.
                Keys.Add(new SaveSystem.XmlKey("ShifterList"+i, ShifterList[i]));
            }

            Keys.Add(new SaveSystem.XmlKey("CanOperate", _CanOperate));
            Keys.Add(new SaveSystem.XmlKey("isGrounded", _isGrounded));

            Keys.Add(new SaveSystem.XmlKey("_sendBucketOnce1", _sendBucketOnce1));
            Keys.Add(new SaveSystem.XmlKey("_sendBucketOnce2", _sendBucketOnce2));
            Keys.Add(new SaveSystem.XmlKey("_sendBucketOnce3", _sendBucketOnce3));
            Keys.Add(new SaveSystem.XmlKey("_sendfillbucket", _sendfillbucket));
            Keys.Add(new SaveSystem.XmlKey("_wasFilling", _wasFilling));

            return Keys;
        }

        /// <summary>
        /// Countdown used by IndicatorControl to space out the bucket mission events.
        /// </summary>
        int once10 = 10;
        public void AfterDeserialize()
        {

        }
    }
}
