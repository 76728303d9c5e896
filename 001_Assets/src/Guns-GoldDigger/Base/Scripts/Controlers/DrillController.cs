/*
 * Drives a machine's drill rig from one input axis. While the machine is controlled and its engine
 * runs, Update turns the axis into a held direction of -1, 0 or +1, and RotateAll sends it either
 * to the piston (RotateTape) or to the drill's vertical travel and bit spin (RotateDrill). Going
 * down, the piston retracts fully before the drill descends; going up, the drill rises to ground
 * level before the piston extends. Trigger events forwarded from DrillBox record whether a dynamic
 * GoldTerrainDigger or a static TerrainCollider is touched, which decides descent, particles and
 * sound depth.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GoldDigger
{
	/// <summary>
	/// The Start, Update and trigger overrides here each call the base Controller version first;
	/// MyMachineController is inherited from that base.
	/// </summary>
	[System.Serializable]
	public class DrillController : Controller
	{
		/// <summary>
		/// Moved along its local z for the drill's up/down travel; the drill up and down sound
		/// emitters created in Start are added to its GameObject.
		/// </summary>
		public Transform DrillSystem;
		/// <summary>
		/// Spun about its local z by RotateDrill; its transform also places the box CheckGold hands
		/// to the terrain digger.
		/// </summary>
		public Transform DrillBit;
		/// <summary>
		/// Its ContactForwarder supplies the trigger events, and its size sets the dimensions of
		/// the CheckGold box.
		/// </summary>
		public BoxCollider DrillBox;
        /// <summary>
        /// Lerped between DrillPistonMinPos and DrillPistonMaxPos when no Animator is set; the
        /// piston sound emitter goes on its GameObject.
        /// </summary>
        public Transform Drill_Piston_Up;

		/// <summary>
		/// When set, the piston pose is scrubbed from the DrilAnim state at _PistonOffset instead
		/// of moving Drill_Piston_Up.
		/// </summary>
		public Animator DrillSystemAnimation;

        
        /// <summary>
        /// Only z is read: rising below it moves the drill, at or above it extends the piston, and
        /// it is the zero point of GetNormalizedDrillGroundPos.
        /// </summary>
        public Vector3 GoundZeroDrillPos = new Vector3(0f,0.305f,-0.65f);
		/// <summary>
		/// Clamp range for DrillSystem's local z; the minimum is the deepest point, where
		/// GetNormalizedDrillPos is 0 and CheckGold runs.
		/// </summary>
		public float DrillMaxUpDownPos = 0.092f;
		public float DrillMinUpDownPos = -1.886f;
        /// <summary>
        /// Drill_Piston_Up sits at the max pose when _PistonOffset is 1 and at the min pose when it
        /// is 0.
        /// </summary>
        public Vector3 DrillPistonMaxPos = new Vector3(0.0f, 2.876f, 1.666f);
        public Vector3 DrillPistonMinPos = new Vector3(0f, 2.80252f, 1.512608f);
        /// <summary>
        /// Track segments that MoveTracks slides through slots given by their start poses; array
        /// order defines the chain.
        /// </summary>
        public Transform[] DrillTapeTracks;
		/// <summary>
		/// Read raw each Update: a negative value lowers the drill, a positive one raises it.
		/// </summary>
		public string TapeAxis;
        public float DigDepthScale = 0.1f;
        public float DrillUpDownSpeed;
		public float DrillRotationSpeed;
		public float TrackSpeed;
        /// <summary>
        /// Change of _PistonOffset per second at full input.
        /// </summary>
        public float PistonSpeed;

        private FastTransform[] TracksDefaultTransforms;
        /// <summary>
        /// Fraction in [0,1) of the way from one track slot to the next.
        /// </summary>
        private float _trackOffsetPct;
        /// <summary>
        /// How many slots the track chain has shifted, kept in [0, DrillTapeTracks.Length).
        /// </summary>
        private int _trackNumberOffset;
        /// <summary>
        /// Set while DrillBox overlaps a DynamicTerrain-tagged collider; enables particles 0 and 1,
        /// the CheckGold query and a nonzero ground depth.
        /// </summary>
        private GoldTerrainDigger _goldDigger;
        /// <summary>
        /// PlayParticle needs at least four entries: 0 and 1 serve dynamic terrain, 2 and 3 static
        /// terrain.
        /// </summary>
        public ParticleSystem[] DrillDirtPartile;
        /// <summary>
        /// Piston extension from 0, fully retracted, to 1, fully extended; the drill descends only
        /// at 0.
        /// </summary>
        public float _PistonOffset;

        [FMODUnity.EventRef]
        public string DrillUp;
        [FMODUnity.EventRef]
        public string DrillDown;
        [FMODUnity.EventRef]
        public string Piston;

        /// <summary>
        /// Passed to SetAttenuation only when Start creates the matching emitter.
        /// </summary>
        public Vector2 DrillUpAttenuation = Vector2.zero;
        public Vector2 DrillDownAttenuation = Vector2.zero;
        public Vector2 PistonAttenuation = Vector2.zero;

        public FMODUnity.StudioEventEmitter DrillUpSoundEmiter;
        public FMODUnity.StudioEventEmitter DrillDownSoundEmiter;
        public FMODUnity.StudioEventEmitter PistonSoundEmitter;
        /// <summary>
        /// Set by every PlaySoundStopOther call, so StopSounds sends its release once and then
        /// returns early until sound plays again.
        /// </summary>
        public bool _anyPlaying;

        /// <summary>
        /// Set while DrillBox is inside a TerrainCollider; lowering then spins the bit in place
        /// instead of descending.
        /// </summary>
        private TerrainCollider _staticTerrain;
        /// <summary>
        /// Kept between frames: zero input leaves the last direction, so a move continues until
        /// RotateTape, CheckGold, StopDrill, the handbrake check or loss of control sets it to 0.
        /// </summary>
        private float _direction;
        /// <summary>
        /// Non-null while StopDrill is pending, so at most one instance runs at a time.
        /// </summary>
        private Coroutine StopDrillCorountine;

        public override void Start()
		{
			base.Start();
			// A FastTransform is built per track in local space; MoveTracks reads their Position
			// and Rotation as fixed slots, so this must run before any track moves.
			TracksDefaultTransforms = new FastTransform[DrillTapeTracks.Length];

			for(int i = 0; i < DrillTapeTracks.Length ; i++ )
			{
				TracksDefaultTransforms[i] = new FastTransform(DrillTapeTracks[i].transform , Space.Self); 
			}

            // The trigger handlers are hooked only when DrillBox carries a ContactForwarder.
            ContactForwarder forwarder = DrillBox.GetComponent<ContactForwarder>();
            if(forwarder)
            {
                forwarder.TriggerEnterEvent += OnTriggerEnter;
                forwarder.TriggerExitEvent += OnTriggerExit;
            }

            SetSoundEmitters();
            // Applies the current _PistonOffset to the animator or piston transform; with axis 0
            // the offset itself stays unchanged.
            RotateTape(0);
        }

        /// <summary>
        /// An emitter is created only where its event path is set and none is already assigned, and
        /// it takes the matching attenuation.
        /// </summary>
        private void SetSoundEmitters()
        {
            if(!string.IsNullOrEmpty(DrillUp) && DrillUpSoundEmiter == null)
            {
                DrillUpSoundEmiter = DrillSystem.gameObject.AddComponent<FMODUnity.StudioEventEmitter>() as FMODUnity.StudioEventEmitter;
                DrillUpSoundEmiter.SetEvent(DrillUp);
                DrillUpSoundEmiter.SetAttenuation(DrillUpAttenuation);
            }

            if(!string.IsNullOrEmpty(DrillDown) && DrillDownSoundEmiter == null)
            {
                DrillDownSoundEmiter = DrillSystem.gameObject.AddComponent<FMODUnity.StudioEventEmitter>() as FMODUnity.StudioEventEmitter;
                DrillDownSoundEmiter.SetEvent(DrillDown);
                DrillDownSoundEmiter.SetAttenuation(DrillDownAttenuation);
            }

            if(!string.IsNullOrEmpty(Piston) && PistonSoundEmitter == null)
            {
                PistonSoundEmitter = Drill_Piston_Up.gameObject.AddComponent<FMODUnity.StudioEventEmitter>() as FMODUnity.StudioEventEmitter;
                PistonSoundEmitter.SetEvent(Piston);
                PistonSoundEmitter.SetAttenuation(PistonAttenuation);
            }
        }

        public override void Update()
        {
            base.Update();

            // Losing control or stopping the engine clears the held direction and silences sound
            // and particles.
            if (MyMachineController.IsControlled() && MyMachineController.IsEngineStarted)
            {
                float input = InputManager.GetAxisRaw(TapeAxis);
                // Lowering needs the handbrake; without it a hint shows for 5 seconds, the
                // direction is cleared and the frame ends before any move.
                if (input < 0 && MyMachineController.HandbrakeOn == false)
                {
                    Singleton<HUD>.Instance.ShowHint("HANDBRAKE_ON_TO_DRILL", 5f);
                    _direction = 0.0f;
                    return;
                }
              
                // Nonzero input is reduced to its sign, for example 0.3 becomes 1 and -0.7 becomes
                // -1, so travel speed does not depend on how far the axis is pushed.
                if (input != 0.0f)
                {
                    _direction = input;
                    if(_direction > 0)
                    {
                        _direction = 1;
                    }
                    if(_direction < 0)
                    {
                        _direction = -1;
                    }
                }
               
                if (_direction != 0f)
                {
                    RotateAll(_direction);
                    // Normalized 0 means the drill sits at DrillMinUpDownPos, the bottom of its
                    // travel.
                    if(Mathf.Approximately(GetNormalizedDrillPos(), 0))
                    {
                        CheckGold();
                    }
                }
                else
                {
                    StopSounds();
                    StopParticle();
                }
            }
            else
            {
                _direction = 0.0f;
                StopSounds();
                StopParticle();
            }
        }

        /// <summary>
        /// Plays one emitter and stops the other two: drill up for positive drill moves, drill down
        /// for negative ones, and the piston whenever isPiston is true. The up sound's depth is 1
        /// minus the ground depth, the down sound's is the ground depth, and the piston's Speed is
        /// the absolute axis value. Release is set to 0 only when an emitter is started.
        /// </summary>
        private void PlaySoundStopOther(bool isPiston, float axisValue)
        {
            _anyPlaying = true;

            if (isPiston == false && axisValue > 0)
            {
                if (DrillDownSoundEmiter != null && DrillDownSoundEmiter.IsPlaying())
                {
                    DrillDownSoundEmiter.Stop();
                }
                if (PistonSoundEmitter != null && PistonSoundEmitter.IsPlaying())
                {
                    PistonSoundEmitter.Stop();
                }

                float depth = 1.0f - GetNormalizedDrillGroundPos();
                if (DrillUpSoundEmiter != null)
                    DrillUpSoundEmiter.SetParameter("depth", depth);

                if (DrillUpSoundEmiter != null && !DrillUpSoundEmiter.IsPlaying())
                {
                    DrillUpSoundEmiter.SetParameter("Release", 0.0f);
                    DrillUpSoundEmiter.Play();
                }
            }
            else if (isPiston == false && axisValue < 0)
            {
                if (DrillUpSoundEmiter != null && DrillUpSoundEmiter.IsPlaying())
                {
                    DrillUpSoundEmiter.Stop();
                }
                if (PistonSoundEmitter != null && PistonSoundEmitter.IsPlaying())
                {
                    PistonSoundEmitter.Stop();
                }

                float depth = GetNormalizedDrillGroundPos();
                if (DrillDownSoundEmiter != null)
                    DrillDownSoundEmiter.SetParameter("depth", depth);

                if (DrillDownSoundEmiter != null && !DrillDownSoundEmiter.IsPlaying())
                {
                    DrillDownSoundEmiter.SetParameter("Release", 0.0f);
                    DrillDownSoundEmiter.Play();
                }
            }
            else if (isPiston == true)
            {
                if (DrillDownSoundEmiter != null && DrillDownSoundEmiter.IsPlaying())
                {
                    DrillDownSoundEmiter.Stop();
                }
                if (DrillUpSoundEmiter != null && DrillUpSoundEmiter.IsPlaying())
                {
                    DrillUpSoundEmiter.Stop();
                }

                if (PistonSoundEmitter != null)
                    PistonSoundEmitter.SetParameter("Speed", Mathf.Abs(axisValue));

                if (PistonSoundEmitter != null && !PistonSoundEmitter.IsPlaying())
                {
                    PistonSoundEmitter.SetParameter("Release", 0.0f);
                    PistonSoundEmitter.Play();
                }
            }

        }

        /// <summary>
        /// Signals release through the Release parameter on playing emitters instead of calling
        /// Stop.
        /// </summary>
        private void StopSounds()
        {
            if (_anyPlaying == false)
            {
                return;
            }

            if (DrillUpSoundEmiter != null && DrillUpSoundEmiter.IsPlaying())
            {
               DrillUpSoundEmiter.SetParameter("Release", 1.0f);

            }
            if (DrillDownSoundEmiter != null && DrillDownSoundEmiter.IsPlaying())
            {
                DrillDownSoundEmiter.SetParameter("Release", 1.0f);
            }
            if (PistonSoundEmitter != null && PistonSoundEmitter.IsPlaying())
            {
                PistonSoundEmitter.SetParameter("Release", 1.0f);
            }

            _anyPlaying = false;
        }

        /// <summary>
        /// On static terrain, lowering only spins the bit, plays sound and particles, and starts
        /// StopDrill through MyMachineController so the move halts after a second; no travel
        /// happens. Otherwise z moves by DrillUpDownSpeed × axis × deltaTime, clamped to the travel
        /// range.
        /// </summary>
        private void RotateDrill(float axisValue)
        {
            DrillBit.Rotate(0, 0, DrillRotationSpeed * axisValue * Time.deltaTime, Space.Self);

            if(_staticTerrain != null && axisValue < 0)
            {
                PlaySoundStopOther(false, axisValue);
                PlayParticle(axisValue);
                if (StopDrillCorountine == null)
                {
                    StopDrillCorountine = MyMachineController.StartCoroutine(StopDrill());
                }
                return;
            }
            Vector3 localPosition = DrillSystem.localPosition;
            localPosition.z += DrillUpDownSpeed * axisValue * Time.deltaTime;

            localPosition.z = Mathf.Clamp(localPosition.z, DrillMinUpDownPos, DrillMaxUpDownPos);
            // Tracks move only when the clamp let the position change, so the tape halts once the
            // drill reaches either end.
            if(localPosition.z != DrillSystem.localPosition.z)
            {
                // The step is scaled by 10; for example TrackSpeed 2, axis -1 and deltaTime 0.02
                // move the chain back 0.4 of a slot.
                MoveTracks(TrackSpeed * axisValue * Time.deltaTime * 10, DrillTapeTracks, TracksDefaultTransforms, ref _trackOffsetPct, ref _trackNumberOffset);
            }
            DrillSystem.localPosition = localPosition;
            PlaySoundStopOther(false, axisValue);
            PlayParticle(axisValue);
        }

        /// <summary>
        /// Clearing the handle at the end lets a later contact with static terrain start this
        /// again.
        /// </summary>
        private IEnumerator StopDrill()
        {
            Singleton<HUD>.Instance.ShowHint("HINT_DRILLING_IN_HARD", 5.0f);
            yield return new WaitForSeconds(1);
            _direction = 0;


            StopDrillCorountine = null;
        }

        /// <summary>
        /// On static terrain, systems 2 and 3 run only while lowering. On dynamic terrain, system 0
        /// always runs and system 1 runs only while lowering. With neither terrain, all systems
        /// stop.
        /// </summary>
        private void PlayParticle(float axisValue)
        {
            if (DrillDirtPartile == null || DrillDirtPartile.Length < 4)
            {
                return;
            }

            if (_staticTerrain != null)
            {
                if (axisValue < 0)
                {
                    if (DrillDirtPartile[2].isPlaying == false)
                    {
                        DrillDirtPartile[2].Play();
                    }
                    if (DrillDirtPartile[3].isPlaying == false)
                    {
                        DrillDirtPartile[3].Play();
                    }
                }
                else
                {
                    if (DrillDirtPartile[2].isPlaying)
                    {
                        DrillDirtPartile[2].Stop();
                    }
                    if (DrillDirtPartile[3].isPlaying)
                    {
                        DrillDirtPartile[3].Stop();
                    }
                }
                return;
            }

            if (_goldDigger == null)
            {
                StopParticle();
                return;
            }

            if (DrillDirtPartile[0].isPlaying == false)
            {
                DrillDirtPartile[0].Play();
            }

            if (axisValue < 0)
            {
                if (DrillDirtPartile[1].isPlaying == false)
                {
                    DrillDirtPartile[1].Play();
                }
            }
            else
            {
                if (DrillDirtPartile[1].isPlaying)
                {
                    DrillDirtPartile[1].Stop();
                }
            }
        }

        private void StopParticle()
        {
            if (DrillDirtPartile == null)
            {
                return;
            }

            foreach (ParticleSystem particle in DrillDirtPartile)
            {
                if (particle.isPlaying)
                {
                    particle.Stop();
                }
            }
        }

        /// <summary>
        /// Axis 0 matches no branch and does nothing; otherwise exactly one of the four cases below
        /// handles the move.
        /// </summary>
        private void RotateAll(float axisValue)
        {
			if(axisValue > 0)
			{
                if (this.DrillSystem.localPosition.z < this.GoundZeroDrillPos.z)
                {
                    RotateDrill(axisValue);
                    return;
                }
            }

            if (axisValue > 0)
            {
                if (this.DrillSystem.localPosition.z >= this.GoundZeroDrillPos.z)
                {
                    RotateTape(axisValue);
                    return;
                }
            }


            if (axisValue<0 && _PistonOffset>0)
            {
                RotateTape(axisValue);
                return;
            }

            if (axisValue < 0)
            {
                RotateDrill(axisValue);
                return;
            }
            
        }

        private void RotateTape(float axisValue)
        {
            // For example 0.95 + 1 × 0.02 × 5 gives 1.05, which Clamp01 brings back to 1.
            _PistonOffset += (axisValue * Time.deltaTime * PistonSpeed);
            _PistonOffset = Mathf.Clamp01(_PistonOffset);

            if (DrillSystemAnimation)
            {
                // Speed 0 freezes the animator, so Play with a normalized time of _PistonOffset
                // holds the pose at that point of the clip.
                DrillSystemAnimation.speed = 0;
                DrillSystemAnimation.Play("DrilAnim", 0, _PistonOffset);
            }
            else
            {
                Drill_Piston_Up.localPosition = Vector3.Lerp(DrillPistonMinPos , DrillPistonMaxPos , _PistonOffset);
            }

            // Full extension clears the held direction; full retraction does not, so a downward
            // move carries on into drill descent on the next frame.
            if (_PistonOffset == 1)
            {
                this._direction = 0;
            }
            PlaySoundStopOther(true, axisValue);
            



        }




        /// <summary>
        /// Clamped to 0 at DrillMinUpDownPos and 1 at DrillMaxUpDownPos; with the defaults, z =
        /// -0.897 gives 0.5.
        /// </summary>
        public float GetNormalizedDrillPos()
        {
            return Mathf.InverseLerp(DrillMinUpDownPos, DrillMaxUpDownPos, DrillSystem.localPosition.z);
        }

        /// <summary>
        /// Clamped to 0 at GoundZeroDrillPos.z and 1 at DrillMinUpDownPos, so anything above ground
        /// is 0; with the defaults, z = -1.268 gives 0.5. Without dynamic terrain it returns 0.
        /// </summary>
        public float GetNormalizedDrillGroundPos()
        {
            if(_goldDigger)
            {
                return Mathf.InverseLerp(GoundZeroDrillPos.z, DrillMinUpDownPos, DrillSystem.localPosition.z);
            }
            return 0;
        }

        /// <summary>
        /// Inverse of GetNormalizedDrillPos; Mathf.Lerp clamps value, so inputs outside 0..1 land
        /// at the travel ends. Tracks are not moved.
        /// </summary>
        public void SetNormalizedDrillPos(float value)
        {
            Vector3 localPosition = DrillSystem.localPosition;
            localPosition.z = Mathf.Lerp(DrillMinUpDownPos, DrillMaxUpDownPos, value);
            DrillSystem.localPosition = localPosition;
        }

        /// <summary>
        /// Runs at the bottom of travel. With dynamic terrain and the piston retracted, it passes
        /// the digger a box that starts one DrillBox depth behind the bit along its local z, with
        /// half extents along the bit's up and right, depth size.z and DigDepthScale, and then
        /// queries gold at the same start point.
        /// </summary>
        private void CheckGold()
        {

            if (_goldDigger && _PistonOffset == 0.0f)
            {
                Vector3 startPos = DrillBit.TransformPoint(0f, 0f, -DrillBox.size.z);
                bool check = _goldDigger.CalculateBox(startPos, DrillBit.up * DrillBox.size.y * 0.5f, DrillBit.right * DrillBox.size.x * 0.5f, 1.0f, DrillBox.size.z, DigDepthScale);

                int fullCount;
                int goldCount;

                float[] res = _goldDigger.CheckGold(startPos, out fullCount, out goldCount);
            }

            // Ends the held move at the bottom whenever the piston is retracted, whether or not
            // terrain is touched.
            if (_PistonOffset == 0f)
            {
                _direction = 0f;
            }
        }

        /// <summary>
        /// Adds trackRpm to the fraction and wraps it with Mathf.Repeat; a forward wrap shifts the
        /// chain one slot up and a backward wrap one slot down, modulo the track count. Each track
        /// i then lerps between the default poses at slots i+shift and i+1+shift. With 3 tracks,
        /// fraction 0.9 and step 0.2 give sum 1.1, fraction 0.1 and shift 1, so track 0 sits 10% of
        /// the way from slot 1 to slot 2.
        /// </summary>
        protected virtual void MoveTracks(float trackRpm , Transform[] tracks, FastTransform[] tracksDefaults, ref float tracksOffsetPct , ref int trackNumberOffset)
		{
			float tracksSum = tracksOffsetPct + trackRpm;
			tracksOffsetPct = Mathf.Repeat(tracksSum, 1);
			if(tracksSum != tracksOffsetPct)
			{
				if(tracksSum > tracksOffsetPct)
				{
					trackNumberOffset++;
					if(trackNumberOffset >= tracks.Length)
					{
						trackNumberOffset = 0;
					}
				}
				else
				{
					trackNumberOffset--;
					if(trackNumberOffset < 0)
					{
						trackNumberOffset = tracks.Length - 1;
					}
				}
			}

			for(int i = 0; i < tracks.Length; i++)
			{
				int index1 = i + trackNumberOffset;
				int index2 = i + 1 + trackNumberOffset;
				// Both indices stay below twice the count, so one subtraction wraps them; the last
				// track's next slot becomes slot 0.
				if(index2 >= tracks.Length)
				{
					index2 -= tracks.Length;
				}
				if(index1 >= tracks.Length)
				{
					index1 -= tracks.Length;
				}
				tracks[i].localPosition = Vector3.Lerp(tracksDefaults[index1].Position, tracksDefaults[index2].Position, tracksOffsetPct);
				tracks[i].localRotation = Quaternion.Lerp(tracksDefaults[index1].Rotation, tracksDefaults[index2].Rotation, tracksOffsetPct);
			}

			
		}

		public override void OnTriggerEnter(Collider collider)
		{
			base.OnTriggerEnter(collider);

            // A DynamicTerrain-tagged collider only sets _goldDigger and returns, even when it is
            // a TerrainCollider; the component is looked up again only when the stored digger's
            // name differs.
            if (collider.gameObject.CompareTag("DynamicTerrain"))
            {
                if(_goldDigger == null || _goldDigger.name != collider.gameObject.name)
                    _goldDigger = collider.gameObject.GetComponent<GoldTerrainDigger>();
                return;
            }

            if (collider is TerrainCollider)
            {
                _staticTerrain = collider as TerrainCollider;
            }
        }

        public override void OnTriggerExit(Collider collider)
        {
            base.OnTriggerExit(collider);

            // Leaving any DynamicTerrain-tagged collider clears _goldDigger without comparing it
            // to the stored one.
            if (_goldDigger != null && collider.gameObject.CompareTag("DynamicTerrain"))
            {
                if(_goldDigger != null)
                    _goldDigger = null;
                return;
            }

            if (collider is TerrainCollider)
            {
                _staticTerrain = null;
            }
        }

        public List<SaveSystem.XmlKey> Serialize()
        {
            List<SaveSystem.XmlKey> keys = new List<SaveSystem.XmlKey>();
         
            keys.Add(new SaveSystem.XmlKey("PistonOffset", _PistonOffset));
            // The drill position is saved in normalized form and restored through
            // SetNormalizedDrillPos.
            keys.Add(new SaveSystem.XmlKey("DrillOffset", GetNormalizedDrillPos()));
            keys.Add(new SaveSystem.XmlKey("trackNumberOffset", _trackNumberOffset));
            keys.Add(new SaveSystem.XmlKey("tracksOffsetPct", _trackOffsetPct));

            return keys;
        }

        public void Deserialize(List<SaveSystem.XmlKey> data)
        {
            // Keys are matched exactly, unknown keys are ignored and absent keys leave current
            // values. The piston offset is only stored here; its pose follows the next time
            // RotateTape runs.
            foreach (SaveSystem.XmlKey key in data)
            {
                if (key.Key == "PistonOffset") _PistonOffset = key.GetFloat();
                else if (key.Key == "DrillOffset") SetNormalizedDrillPos(key.GetFloat());
                else if (key.Key == "trackNumberOffset") _trackNumberOffset = key.GetInt();
                else if (key.Key == "tracksOffsetPct") _trackOffsetPct = key.GetFloat();
            }
        }
    }
}
