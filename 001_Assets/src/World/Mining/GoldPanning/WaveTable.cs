/*
 * Runs a powered, water-fed shaking table that turns a load of ground into gold. Update checks
 * each frame whether the table can operate: it must be upright, grounded and not picked up. It
 * then derives the engine and water flags from the shifter, the power consumer and the water
 * consumer. While water flows and the jets are intact and the engine runs, it removes a small
 * random slice of ground at random intervals. The gold in proportion to that slice is credited to
 * several game systems. FixedUpdate shakes Top and toggles the water sources. FillIn loads ground,
 * and Serialize and AfterDeserialize persist the state.
 */
using UnityEngine;
using SaveSystem;
using System.Collections.Generic;

namespace GoldDigger
{

    public class WaveTable : MonoBehaviour, ISerializableComponent
    {
        public Transform Top;
        public Transform DirtPlaneTransform1;
        public Transform DirtPlaneTransform2;

        public Transform DirtPlaneTransform1End, DirtPlaneTransform2End;
        public SkinnedMeshRenderer DirtPlane;

        /// <summary>
        /// MoveDelta is the peak-to-peak travel of the shake, and MoveSpeed scales how fast the
        /// shake time advances.
        /// </summary>
        public float MoveDelta = 0.03f;
        public float MoveSpeed = 0.1f;
        /// <summary>
        /// MaxGroundVolume is the capacity. UpdateDirt divides by it, so it must not be zero.
        /// </summary>
        public float MaxGroundVolume = 0.1f;
        public float GroundRadius = 0.1f;
        public float GroundVolume;
        /// <summary>
        /// Gold is held in proportion to ground, and each throw removes the same fraction of both.
        /// </summary>
        public float GoldVolume;
        public ToggleShifter PowwerShifter;
        public bool ForcePower = false;
        public bool ForceWater = false;
        public List<PanningWaterWaveTable> Water;

        /// <summary>
        /// This counts down to the next throw, and the throw is due once it drops below zero.
        /// </summary>
        private float _ElapsedTimeThrow;
        private float _ElapsedTime;
        private Vector3 StartPos1, StartPos2;
        private Vector3 EndPos1, EndPos2;
        /// <summary>
        /// This starts true, so the first frame the table cannot operate triggers SetHolders.
        /// </summary>
        private bool _CanOperate = true;
        private bool _isGrounded = true;

        internal bool _EngineWorking;
        internal bool _WaterWorking;

        private PowerConsumer _PowerConsumer;
        internal WaterConsumer _WaterConsumer;

        public DirtControler MyDirt;
        public Animation VFXAnim;
        public CheckAndRepair WaterJets;
        public GameObject DirtParcicles;
        public GameObject DirtParcicles2;
        public GameObject DirtParcicles3;
        public GameObject CleanParticles;
        public GameObject GroundParticles;
        public GameObject GoldParticles;
        public Transform[] GroundedTransforms;

        BlockHolder[] _MyHolders;
		/// <summary>
		/// While the table is upright, the raycasts run on every 11th frame. When it is not upright
		/// the counter keeps falling, so it checks immediately once it is upright again.
		/// </summary>
		int _checkGroundedOnce;

		int hitmask;
        Indicator[] _MyIndicators;
		int _pickedobjectlayer;

        public FMODUnity.StudioEventEmitter WaveTableSound;
		public bool SoundIsPlaying;

        /// <summary>
        /// The shifter object is stored under its own key next to the volumes and the two state
        /// flags.
        /// </summary>
        public List<XmlKey> Serialize()
        {
            List<XmlKey> keys = new List<XmlKey>();

            keys.Add(new XmlKey("GroundVolume", GroundVolume));
            keys.Add(new XmlKey("GoldVolume", GoldVolume));
            keys.Add(new XmlKey("PowwerShifter", PowwerShifter));
            keys.Add(new XmlKey("CanOperate", _CanOperate));
            keys.Add(new XmlKey("isGrounded", _isGrounded));

            return keys;
        }

        public void AfterDeserialize()
        {
            // The layer and kinematic state are not saved, so they are rebuilt from the loaded
            // holders.
            CheckIsPickable();
        }

        private void CheckGrounded(bool canOp)
        {
			if (canOp && _checkGroundedOnce <= 0) {
				_isGrounded = true;
				foreach (var groundedTransform in GroundedTransforms) {
					// The table is grounded only if every point hits StaticGeometry or
					// DynamicTerrain within GroundRadius below it. The loop stops at the first
					// miss, and an empty array counts as grounded.
					_isGrounded &= Physics.Raycast (groundedTransform.position, Vector3.down, GroundRadius, hitmask, QueryTriggerInteraction.Ignore);
					if (!_isGrounded) {
						break;
					}
				}
				_checkGroundedOnce = 10;
			} else {
				_checkGroundedOnce--;
			}
        }

        private void CheckCanOperate()
        {
            // up.y above 0.3 means the table is tilted less than about 72.5 degrees.
            bool canOp = transform.up.y > 0.3f;
            CheckGrounded(canOp);
            // _isGrounded can be up to 10 frames old here.
            canOp = canOp && _isGrounded && !(gameObject.layer == _pickedobjectlayer);

            // Holders and indicators are updated only when the result changes.
            if(canOp != _CanOperate)
            {
                _CanOperate = canOp;
                SetHolders(canOp);
            }
            
        }

        private void SetHolders(bool canOp)
        {
            foreach(var holder in _MyHolders)
            {
                holder.CanOperate = canOp;
            }
            foreach (var ind in _MyIndicators)
            {
                ind.gameObject.SetActive(canOp);
            }
        }

        private void CheckIsPickable()
        {
            // The layer is left alone while the table is being carried. Any attached holder makes
            // the table kinematic and puts it on Default, and no attached holders make it
            // Pickable.
            if (gameObject.layer != LayerMask.NameToLayer("PickedObject"))
            {
                bool hasWeight = false;
                foreach (var holder in _MyHolders)
                {
                    if (!holder.IsEmpty())
                    {
                        hasWeight = true;
                        GetComponent<Rigidbody>().isKinematic = true;
                    }
                }

                if (hasWeight && gameObject.layer != LayerMask.NameToLayer("Default"))
                {
                    gameObject.layer = LayerMask.NameToLayer("Default");
                }

                else if (!hasWeight && gameObject.layer != LayerMask.NameToLayer("Pickable"))
                {
                    gameObject.layer = LayerMask.NameToLayer("Pickable");
                }
            }
        }

        private void Awake()
        {
			// Holders and indicators are gathered once. The holder events keep the layer in sync
			// whenever a rope attaches or detaches.
			_MyHolders = GetComponentsInChildren<RopeHolder>();

			hitmask = LayerMask.GetMask("StaticGeometry" ,"DynamicTerrain");

			_MyIndicators = GetComponentsInChildren<Indicator>();
			_pickedobjectlayer = LayerMask.NameToLayer("PickedObject");

            foreach (var holder in _MyHolders)
            {
                holder.OnAttach += () => { CheckIsPickable(); };
                holder.OnDetach += () => { CheckIsPickable(); };
            }

            _PowerConsumer = GetComponent<PowerConsumer>();
            _WaterConsumer = GetComponent<WaterConsumer>();
        }

        void Start()
        {
            // The end positions must be captured before UpdateDirt moves the End transforms,
            // because UpdateDirt overwrites them.
            StartPos1 = DirtPlaneTransform1.localPosition;
            StartPos2 = DirtPlaneTransform2.localPosition;
            EndPos1 = DirtPlaneTransform1End.localPosition;
            EndPos2 = DirtPlaneTransform2End.localPosition;
            UpdateDirt();
        }

        private void FixedUpdate()
        {
            if (_EngineWorking || ForcePower)
            {
                // PingPong keeps Top within ±MoveDelta/2. With the defaults that is ±0.015, and
                // one full cycle takes 0.06 / 0.1 = 0.6 s.
                Top.localPosition = new Vector3(0, Mathf.PingPong(_ElapsedTime, MoveDelta) - MoveDelta / 2, Top.localPosition.z);
                _ElapsedTime += Time.fixedDeltaTime * MoveSpeed;

                // The water sources that push the panning volumes exist only while the table
                // shakes. ForcePower shakes the table even without the engine.
                foreach (var water in Water)
                {
                    water.gameObject.SetActive(true);
                }
            }
            else {
                foreach (var water in Water) {
                    water.gameObject.SetActive(false);
                }
            }
        }

        void Update()
        {
            CheckCanOperate();

            // These flags feed the next FixedUpdate and WaterInWaveTableControler.
            _EngineWorking = PowwerShifter.IsOn() && _PowerConsumer.HavePower;
            _WaterWorking = _WaterConsumer.HaveWater;

            if (_WaterWorking || ForceWater)
            {
                // Processing needs the jets active and not destroyed. Otherwise the VFX and dirt
                // particles are switched off.
                if (WaterJets.gameObject.activeSelf && !WaterJets.IsDestroyed)
                {
                    if (!VFXAnim.isPlaying)
                    {
                        VFXAnim.gameObject.SetActive(true);
                        VFXAnim.Play();
                    }

                    // Only the real engine flag allows a throw, so ForcePower does not.
                    if (_EngineWorking && _ElapsedTimeThrow < 0)
                    {
                        // Each due throw has an 80% chance to process ground.
                        bool noNaNs = UnityEngine.Random.Range(0f, 1f) > 0.2f;
                        if (noNaNs && GroundVolume > 0)
                        {


                            // The slice is capped by the remaining ground. For example, with
                            // ground 0.05, gold 0.01 and a slice of 0.001, the ratio is 0.02 and
                            // gold 0.0002 is credited, which leaves 0.049 and 0.0098.
                            var rnd = Mathf.Min(GroundVolume, UnityEngine.Random.Range(0.002f, 0.00005f));
                            var rndRatio = rnd / GroundVolume;

                            GroundVolume -= rnd;
                            if (MyDirt)
                                MyDirt.AddDirt(rnd);

                            var gold = rndRatio * GoldVolume;
                            GoldVolume -= gold;

                            if (gold > 0)
                            {
                                GameStateManager.Instance.Gold += gold;
                                // The gold goes to the game state, to the finance record of the
                                // terrain nearest the player, and to the statistics of the nearest
                                // lot if one exists.
                                Finance.Instance.AddGold(Finance.Instance.FindNearestTerrain(Player.Instance.transform), gold);

                                var lot = LaptopGlobalManager.Instance.FindClosestLot(transform.position);

                                if (lot != null)
                                {
                                    GameStatistics.Instance.AddGold(lot, gold);
                                }
                            }
                            UpdateDirt();

                            if (GroundVolume < 0.0001f)
                            {
                                HUD.Instance.ShowHint("HINT_WAVE_TABLE_DONE", string.Empty);
                            }


                        }
                        // The next throw is scheduled 0.3 to 1 s later, even when the roll fails.
                        _ElapsedTimeThrow = UnityEngine.Random.Range(0.3f, 1f);
                    }

                    DirtParcicles.SetActive(true);
                    // The jets wear only while water runs through intact jets, and always under
                    // the EngineWorking condition.
                    WaterJets.UpdateDurability(Time.deltaTime, CheckAndRepair.EWearConditions.EngineWorking);
                }
                else
                {
                    DirtParcicles.SetActive(false);

                    if (VFXAnim.isPlaying)
                    {
                        VFXAnim.gameObject.SetActive(false);
                        VFXAnim.Stop();
                    }
                }
            }
            else {
                DirtParcicles.SetActive(false);

                if (VFXAnim.isPlaying)
                {
                    VFXAnim.gameObject.SetActive(false);
                    VFXAnim.Stop();
                }
            }

            if (GroundVolume > 0)
            {
                DirtParcicles2.SetActive(true);
                if (_WaterWorking || ForceWater)
                {
                    DirtParcicles3.SetActive(true);
                    CleanParticles.SetActive(false);
                    // The dirt, clean, ground and gold particles follow whether load remains. The
                    // clean and dirt-3 effects change only while water flows.
                    GroundParticles.GetComponent<ParticleSystem>().enableEmission = true;
                    GoldParticles.GetComponent<ParticleSystem>().enableEmission = true;
                }
            }
            else
            {
                DirtParcicles2.SetActive(false);
                if (_WaterWorking || ForceWater)
                {
                    DirtParcicles3.SetActive(false);
                    CleanParticles.SetActive(true);
                }

                GroundParticles.GetComponent<ParticleSystem>().enableEmission = false;
                GoldParticles.GetComponent<ParticleSystem>().enableEmission = false;
            }

            // The countdown runs every frame, so after an idle spell a throw fires as soon as the
            // engine runs.
            _ElapsedTimeThrow -= Time.deltaTime;

			// SoundIsPlaying makes Play and Stop run only on a change.
			if (_EngineWorking && !SoundIsPlaying) {
				WaveTableSound.Play ();
				SoundIsPlaying = true;
			} else if (!_EngineWorking && SoundIsPlaying) {
				WaveTableSound.Stop ();
				SoundIsPlaying = false;
			}
			WaveTableSound.SetParameter ("Water", _WaterWorking ? 1f : 0f);
        }

        private void UpdateDirt()
        {
            // A coef of 1 puts the End transforms at the start positions and 0 puts them at the
            // end positions. The plane is hidden below 1%.
            float coef = GroundVolume / MaxGroundVolume;
            DirtPlaneTransform1End.localPosition = Vector3.Lerp(EndPos1, StartPos1, coef);
            DirtPlaneTransform2End.localPosition = Vector3.Lerp(EndPos2, StartPos2, coef);

            if (coef < 0.01f) {
                DirtPlane.enabled = false;
            }
            else {
                DirtPlane.enabled = true;
            }
        }

        public void FillIn(float addVolume, float addGold)
        {
            // Overflow fills the table to capacity and scales the gold by the accepted fraction.
            // For example, with Max 0.1, ground 0.08, an add of 0.05 and gold 0.01, delta is 0.4,
            // so 0.02 ground and 0.004 gold are added. A full table takes nothing and shows no
            // hint.
            if(GroundVolume + addVolume > MaxGroundVolume && GroundVolume < MaxGroundVolume)
            {
                float delta = (MaxGroundVolume - GroundVolume) / addVolume;
                if(MaxGroundVolume - GroundVolume <= MaxGroundVolume)
                {
                    Fill(MaxGroundVolume - GroundVolume, addGold * delta); 
                }

                HUD.Instance.ShowHint("PLACE_TO_FILL_IS_FULL", 4f, string.Empty);
            }
            else if (GroundVolume < MaxGroundVolume)
            {
                Fill(addVolume, addGold); 
            }

        }

        private void Fill(float addVolume, float addGold)
        {
            GroundVolume += addVolume;
            GoldVolume += addGold;
            UpdateDirt();
        }

        public void OnShifterPress()
        {
            PowwerShifter.Toggle(this, false);
        }

        /// <summary>
        /// The shifter is switched back off if there is no power, so it cannot stay on unpowered.
        /// </summary>
        public void OnShifterRelase()
        {
            if (!_PowerConsumer.HavePower && PowwerShifter.IsOn())
            {
                PowwerShifter.Toggle(this, false);
            }
        }
    }

}
