/*
 * A held pan that spawns gold and ground pieces when filled and plays panning sounds from its
 * motion. FillIn caps ground at PanMaxFill and calls FillPan, which frees existing pieces and
 * instantiates new ones into _CreatedObjects; a second later LockObjectInside parents them to the
 * pan and strips their colliders. While the pan is held, FixedUpdate derives velocity and
 * acceleration relative to the PanningSystem stored by Attach and picks a water, dirt or dry
 * moving sound. LateUpdate records the pose that the trigger callbacks restore when the pan
 * touches the big bowl collider.
 */
using SaveSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GoldDigger
{
    public class GoldPan : Holdable
    {
        public float PanMaxFill = 15;
        public Transform SpawnPoint;
        public int GoldCount = 10;
        public int GroundCount = 70;
        public GameObject GoldPrefab;
        public GameObject GroundPrefab;
        public Vector3 SpawnPositionDiff = Vector3.one;
        public float _GoldVolume;
        public float _GroundVolume;
        public MeshCollider MeshColliderToBigBowlCollision;
        /// <summary>
        /// Pieces this pan spawned; entries can become destroyed objects and are pruned in
        /// FixedUpdate, LockObjectInside and UnLockObjectInside.
        /// </summary>
        public List<PanningVolume> _CreatedObjects = new List<PanningVolume>();
        /// <summary>
        /// Pose from the last LateUpdate, restored by OnTriggerEnter and OnTriggerStay.
        /// </summary>
        protected Vector3 _LastPosition;
        protected Quaternion _LastRotation;
        public Transform CameraPosition;
        public PanningCamera _Cam;
        private WaterInPan _MyWaterInPan;

        [Header("Sounds")]
        public FMODUnity.StudioEventEmitter Moving;
        public FMODUnity.StudioEventEmitter Diving;
        public FMODUnity.StudioEventEmitter PouringOut;
        public FMODUnity.StudioEventEmitter MovingDirtWithWater;
        public FMODUnity.StudioEventEmitter MovingWater;
        public FMODUnity.StudioEventEmitter PickGoldTweezer;
        public FMODUnity.StudioEventEmitter PickGoldSnuffer;
        public FMODUnity.StudioEventEmitter PutGoldVial;
        public SnufferBottle SnufferBottleObject;
        public Tweezers TweezersObject;

        private PanningSystem _panningsystem;
        public BucketHolderMagnetiteSeparator BucketHolder;

        /// <summary>
        /// Pan offset from the panning system at the previous physics step; RefSpeed and RefAcc are
        /// the finite-difference velocity and acceleration built from it.
        /// </summary>
        public Vector3 Panrefpos = Vector2.zero;
        public Vector3 RefSpeed = Vector3.zero;
        public Vector3 RefAcc = Vector3.zero;
        public float AngularVelocitySoundScale = 15;
        public float DirtNumblerSoundScale = 40;
        public float SoundDistanceTraveled = 5;
        public float RefAccMaxAmplitudeSound = 1;
        public float AngularSpeed;
        /// <summary>
        /// Path length summed while water is enabled; it resets to 0 each time it passes
        /// SoundDistanceTraveled.
        /// </summary>
        public float _distancetraveled;
        /// <summary>
        /// Value sent as the side parameter: 0.5 when a water sound starts, then flipped between 0
        /// and 1 on each later trigger.
        /// </summary>
        private float _paramwater = 0.5f;
        // Use this for initialization
        void Awake()
        {
            _MyWaterInPan = GetComponentInChildren<WaterInPan>();
            // Searches inactive children too, since Update switches this holder's GameObject on
            // and off.
            this.BucketHolder = GetComponentInChildren<BucketHolderMagnetiteSeparator>(true);
        }

        void Start()
        {
            if (_Cam == null)
            {
                _Cam = this.gameObject.AddComponent<PanningCamera>();
            }
        }

        public override void Attach(GameObject obj)
        {
            // The PanningSystem above the attaching object is cached here; FixedUpdate reads it
            // whenever MyHolder is set, so it must exist there.
            obj.GetComponentInParent<PanningSystem>().StartPanning(this);
            _panningsystem = obj.GetComponentInParent<PanningSystem>();
        }

        public void ExitPanning()
        {
            // Pieces are locked to the pan, and the dirt, water and moving emitters are stopped if
            // they are playing.
            LockObjectInside();
            if (MovingDirtWithWater && MovingDirtWithWater.IsPlaying())
            {
                MovingDirtWithWater.Stop();
            }
            if (MovingWater && MovingWater.IsPlaying())
            {
                MovingWater.Stop();
            }
            if (Moving && Moving.IsPlaying())
            {
                Moving.Stop();
            }
        }

        void FixedUpdate()
        {
            int partition = -1;
            bool canPlayMoving = false;
            Vector3 panpos = Vector3.zero;

            if (MyHolder != null)
            {
                // Speed is displacement over the fixed step: moving 0.01 in 0.02 s gives 0.5 per
                // second, and RefAcc is the change in that speed over the same step.
                panpos = transform.position - _panningsystem.transform.position;
                Vector3 speed = (panpos - Panrefpos) / Time.fixedDeltaTime;
                RefAcc = (speed - RefSpeed) / Time.fixedDeltaTime;
                RefSpeed = speed;
            }

            // Sound logic runs only while the pan is held and IsUnderWater is 0 or less.
            if (MyHolder != null && _MyWaterInPan.IsUnderWater <= 0)
            {

                // Walks backward so RemoveAt does not skip the entry after a removed one.
                for (int i = _CreatedObjects.Count - 1; i >= 0; i--)
                {
                    if (_CreatedObjects[i] == null) _CreatedObjects.RemoveAt(i);
                }

                float movingObjectCount = 0;
                float angularspeedlocal = 0;
                // With water on, the dry Moving sound is stopped, and a water sound is triggered
                // once enough path is covered or acceleration exceeds RefAccMaxAmplitudeSound.
                if (_MyWaterInPan.WaterIsEnabled)
                {
                    if (Moving && Moving.IsPlaying())
                    {
                        Moving.Stop();
                    }
                    // Panrefpos still holds last step's offset here, so this adds the distance
                    // moved in this step.
                    _distancetraveled += (Panrefpos - panpos).magnitude;
                    bool shoulPlay = false;
                    if (_distancetraveled > SoundDistanceTraveled)
                    {
                        _distancetraveled = 0;
                        shoulPlay = true;
                    }
                    if (RefAcc.magnitude > RefAccMaxAmplitudeSound)
                    {
                        shoulPlay = true;
                    }
                    if (shoulPlay)
                    {
                        // Pieces in the pan select the dirt-with-water sound; an empty pan selects
                        // plain water.
                        if (_CreatedObjects.Count > 0)
                        {
                            if (MovingDirtWithWater)
                            {
                                if (!MovingDirtWithWater.IsPlaying())
                                {
                                    _paramwater = 0.5f;
                                    MovingDirtWithWater.SetParameter("side", _paramwater);
                                    MovingDirtWithWater.Play();
                                }
                                else
                                {
                                    // Starting from 0.5, successive triggers give 0, 1, 0, 1,
                                    // alternating the side.
                                    _paramwater = _paramwater > 0 ? 0 : 1;
                                    MovingDirtWithWater.SetParameter("side", _paramwater);
                                }
                            }
                        }
                        else if (MovingWater)
                        {
                            if (!MovingWater.IsPlaying())
                            {
                                _paramwater = 0.5f;
                                MovingWater.SetParameter("side", _paramwater);
                                MovingWater.Play();
                            }
                            else
                            {
                                _paramwater = _paramwater > 0 ? 0 : 1;
                                MovingWater.SetParameter("side", _paramwater);
                            }
                        }
                    }
                }
                else if (Moving && !_MyWaterInPan.WaterIsEnabled)
                {
                    // Without water, the Moving sound follows how fast the first 50 list entries
                    // spin, skipping destroyed and kinematic pieces.
                    if (_CreatedObjects.Count > 0)
                    {
                        for (int i = 0; i < _CreatedObjects.Count && i < 50; i++)
                        {
                            if (_CreatedObjects[i] == null)
                            {
                                continue;
                            }
                            else if (_CreatedObjects[i].MyRigidbody.isKinematic) continue;
                            else
                            {
                                movingObjectCount++;
                                angularspeedlocal += _CreatedObjects[i].MyRigidbody.angularVelocity.magnitude;
                            }
                        }
                        if (movingObjectCount > 0 && angularspeedlocal > 0)
                        {
                            // Average spin is capped at AngularVelocitySoundScale and piece count
                            // at DirtNumblerSoundScale, each is scaled to 0..1, and the two are
                            // multiplied. For example, an average of 30 with scale 15 gives 1 and
                            // 20 pieces with scale 40 give 0.5, so Speed is 0.5.
                            angularspeedlocal = Mathf.Min(angularspeedlocal / movingObjectCount, AngularVelocitySoundScale);
                            angularspeedlocal /= AngularVelocitySoundScale;
                            movingObjectCount = Mathf.Min(movingObjectCount, DirtNumblerSoundScale);
                            angularspeedlocal *= movingObjectCount / DirtNumblerSoundScale;
                        }
                        AngularSpeed = angularspeedlocal;
                        if (angularspeedlocal > 0) canPlayMoving = true;
                        Moving.SetParameter("Speed", angularspeedlocal);
                    }
                }
            }
            Panrefpos = panpos;
            // canPlayMoving is set only in the dry branch, so any other path stops Moving if it is
            // playing.
            if (Moving && canPlayMoving && !Moving.IsPlaying())
            {
                Moving.Play();
            }
            if (Moving && !canPlayMoving && Moving.IsPlaying())
            {
                Moving.Stop();
            }
        }

        void Update()
        {
            // The bucket holder is hidden while the pan has pieces and nothing is in the holder,
            // and shown otherwise.
            bool showbucket = _CreatedObjects.Count > 0 && BucketHolder.ObjectInHolder == null;
            BucketHolder.gameObject.SetActive(!showbucket);
        }

        public virtual void LateUpdate()
        {
            _LastPosition = this.transform.position;
            _LastRotation = this.transform.rotation;
        }

        /// <summary>
        /// Spawns pieces at random offsets within SpawnPositionDiff around SpawnPoint and adds the
        /// requested volumes to the running totals.
        /// </summary>
        protected virtual void FillPan(float GroundVolume, float GoldVolume)
        {
            if (GoldVolume > 0f)
            {
                Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.GoldPanFilled, null);
            }
            float timer = 0f;
            // Existing pieces are unparented and given colliders again before new ones are added,
            // so all of them move freely.
            UnLockObjectInside();
            // The number of gold pieces scales with GoldVolume over 0..20: 10 with GoldCount 10
            // gives 5 pieces, and any ground forces at least one piece even without gold.
            int count = Mathf.CeilToInt(Mathf.InverseLerp(0, 20, GoldVolume) * GoldCount);
            if (GroundVolume > 0)
            {
                count = Mathf.Max(count, 1);
            }
            // One share per piece comes from Utils.GiveMeNRandomNumbersWithSum; each share is then
            // raised to a floor, so the spawned gold can total more than requested.
            var goldper = Utils.GiveMeNRandomNumbersWithSum(count, GoldVolume);
            for (int i = 0; i < count; i++)
            {
                goldper[i] = Mathf.Max(goldper[i], 0.0015f / GameStateManager.gram2oz);
                // The timer grows by 0.8 to 1.5 per piece, so the third piece gets between 2.4 and
                // 4.5 in SetDirt.
                timer += UnityEngine.Random.Range(0.8f, 1.5f);
                GameObject obj = Instantiate(GoldPrefab, SpawnPoint.position + new Vector3(UnityEngine.Random.Range(-SpawnPositionDiff.x, SpawnPositionDiff.x), UnityEngine.Random.Range(-SpawnPositionDiff.y, SpawnPositionDiff.y), UnityEngine.Random.Range(-SpawnPositionDiff.z, SpawnPositionDiff.z)), Quaternion.identity);
                PanningVolume pv = obj.GetComponent<PanningVolume>();
                pv.SetDirt(timer);
                pv.GoldVolume = goldper[i];
                _CreatedObjects.Add(pv);
            }

            // The number of ground pieces scales with GroundVolume over 0..PanMaxFill: 7.5 of 15
            // with GroundCount 70 gives 35 pieces.
            int countg = Mathf.CeilToInt(Mathf.InverseLerp(0, PanMaxFill, GroundVolume) * GroundCount);
            List<float> groundper = Utils.GiveMeNRandomNumbersWithSum(countg, GroundVolume);
            for (int i = 0; i < countg; i++)
            {

                GameObject obj = Instantiate(GroundPrefab, SpawnPoint.position + new Vector3(UnityEngine.Random.Range(-SpawnPositionDiff.x, SpawnPositionDiff.x), UnityEngine.Random.Range(-SpawnPositionDiff.y, SpawnPositionDiff.y), UnityEngine.Random.Range(-SpawnPositionDiff.z, SpawnPositionDiff.z)), Quaternion.identity);
                PanningVolume pv = obj.GetComponent<PanningVolume>();
                pv.GroundVolume = groundper[i];
                _CreatedObjects.Add(pv);
            }
            if (GetComponentInChildren<PanningWater>() != null)
            {
                GetComponentInChildren<PanningWater>().Reset();
            }
            // These running sums are replaced on the next FillIn, which recounts them from live
            // pieces.
            _GoldVolume += GoldVolume;
            _GroundVolume += GroundVolume;
        }

        /// <summary>
        /// Recounts from live pieces, then adds only what fits. With 12 of 15 held and Volume 6,
        /// the room of 3 is half the volume, so 3 ground and half the gold go in and a full hint
        /// shows; a full pan gets nothing.
        /// </summary>
        public virtual void FillIn(float Volume, float GoldVolume)
        {
            UpdateFillCount();
            if ((_GroundVolume + Volume) > PanMaxFill && (_GroundVolume < PanMaxFill))
            {
                float count = (PanMaxFill - _GroundVolume) / Volume;
                if ((PanMaxFill - _GroundVolume) <= PanMaxFill)
                    FillPan(PanMaxFill - _GroundVolume, GoldVolume * count);
                Singleton<HUD>.Instance.ShowHint("PLACE_TO_FILL_IS_FULL", 4f, string.Empty);
            }
            else if (_GroundVolume < PanMaxFill)
                FillPan(Volume, GoldVolume);

            // Pieces move under physics for one second before being parented and losing their
            // colliders; this runs even when nothing was added.
            StartCoroutine(LockObjectInsideDelayed(1f));
        }

        public IEnumerator LockObjectInsideDelayed(float delay = 1f)
        {
            yield return new WaitForSeconds(delay);
            LockObjectInside();
        }

        /// <summary>
        /// Forward loop that steps i back after each RemoveAt so no entry is skipped; pieces
        /// flagged ToDestroy lose their PanningVolume component and leave the list.
        /// </summary>
        public void LockObjectInside()
        {
            for (int i = 0; i < _CreatedObjects.Count; i++)
            {
                if (_CreatedObjects[i] != null)
                {
                    if (!_CreatedObjects[i].ToDestroy)
                    {
                        _CreatedObjects[i].transform.SetParent(this.transform);
                        _CreatedObjects[i].DestroyCollider(true);
                    }
                    else
                    {
                        Destroy(_CreatedObjects[i]);
                        _CreatedObjects.RemoveAt(i);
                        i--;
                    }
                }
                else
                {
                    _CreatedObjects.RemoveAt(i);
                    i--;
                }
            }
        }

        public void UnLockObjectInside()
        {
            if (GetComponentInChildren<PanningWater>() != null)
            {
                GetComponentInChildren<PanningWater>().Reset();
            }
            for (int i = 0; i < _CreatedObjects.Count; i++)
            {
                if (_CreatedObjects[i] != null)
                {
                    // Unparented and given a collider again so the piece takes part in physics.
                    _CreatedObjects[i].transform.SetParent(null);
                    _CreatedObjects[i].AddCollider();
                }
                else
                {
                    _CreatedObjects.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Rebuilds both totals from scratch, ignoring destroyed entries.
        /// </summary>
        protected void UpdateFillCount()
        {
            _GoldVolume = 0;
            _GroundVolume = 0;
            for (int i = 0; i < _CreatedObjects.Count; i++)
            {
                if (_CreatedObjects[i] != null)
                {
                    PanningVolume pv = _CreatedObjects[i];
                    _GoldVolume += pv.GoldVolume;
                    _GroundVolume += pv.GroundVolume;
                }
            }
        }

        public virtual void OnTriggerEnter(Collider col)
        {
            // Touching the panning system's big bowl collision object while held snaps the pan
            // back to the pose from the last LateUpdate.
            if (MyHolder != null && col.transform.parent && col.transform.parent.gameObject == MyHolder.GetComponentInParent<PanningSystem>().MeshColliderToBigBowlCollision)
            {
                this.transform.position = _LastPosition;
                this.transform.rotation = _LastRotation;
            }
        }

        public virtual void OnTriggerStay(Collider col)
        {
            // Repeats the push-back on every step while the contact persists.
            if (MyHolder != null && col.transform.parent && col.transform.parent.gameObject == MyHolder.GetComponentInParent<PanningSystem>().MeshColliderToBigBowlCollision)
            {

                this.transform.position = _LastPosition;
                this.transform.rotation = _LastRotation;
            }
        }

        public override List<XmlKey> Serialize()
        {
            List<XmlKey> toSave = base.Serialize();
            // After the base data and the count, keys for live pieces are numbered consecutively
            // from 0.
            toSave.Add(new XmlKey("ObjectsC", _CreatedObjects.Count));
            int i = 0;
            foreach (PanningVolume pv in _CreatedObjects)
            {
                if (pv)
                {
                    toSave.Add(new XmlKey("PanningVolume" + i, pv.gameObject));
                    i++;
                }
            }
            return toSave;
        }
    }
}
