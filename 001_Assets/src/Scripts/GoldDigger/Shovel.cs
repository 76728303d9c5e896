/*
 * Runs a handheld shovel that digs dirt, gold and magnetite out of the terrain and throws the load
 * back out as physics dirt objects. Mouse input sets animator flags, and the animator state then
 * drives everything else. FixedUpdate digs only while the base layer is in "TryTakeGround", and
 * Update turns particle emission on and off from the same state. Trigger callbacks from a child
 * ContactForwarder keep track of which terrain digger is in reach. A throw starts a coroutine that
 * spawns the load over ten physics steps and then empties the shovel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
	[BalanceSheet]
	public class Shovel : PlayerTool
	{
		[BalanceSheetPropertyDrawerKey]
		[System.Xml.Serialization.XmlIgnore]
		public string MaxVolumePropertyDrawerKey;

		public BoxCollider HeapBox;
		public BoxCollider BigBox;
		public BoxCollider BladesBoxCollider;

		public Transform ShovelPoint;

		public float DigScaleX=1;
		public float DigScaleZ=-1;
		public float DigDepth =0.01f;
		public float RoofScale =1.2f;

		[BalanceSheet]
		public float MaxVolume = 0.1f;
		public float CurrentVolume;
		public float Gold;
		public float Magnetite;
		
		OutlineData MyOutlineData;

		GoldTerrainDigger _goldDigger;
		int NoColMask;

		float rest = 0f;

		float _bladeSizex;
		float _bladeSizez;

		bool _dontDig = false;

		Vector3 _lastpos = Vector3.zero;

		public bool IsDown = false;

		public GameObject volumeDirtPrefab;
		// Particles
		public Coroutine DropCorutine;
		// Animator
		public Animator animator;
		public List<ParticleSystem> DirtOutParticles;
		public List<ParticleSystem> DigParticles;
		public Transform DirtPlane;
		//Sound
		public FMODUnity.StudioEventEmitter SoundEmiter;
		public FMODUnity.StudioEventEmitter SoundThrowGround;
		public FMODUnity.StudioEventEmitter SoundThrowBucket;
		public FMODUnity.StudioEventEmitter SoundThrowHog;

		public bool NoSound=false;

		public float PickOffsetOnDig = -0.6f;
		public List<Collider> CollidersToIgnore = new List<Collider>();

		public void Start()
		{
			NoColMask = LayerMask.GetMask ("NoColisions");
			// The blade footprint is cached once here, so changing DigScaleX or DigScaleZ after
			// Start has no effect on digging; with the default DigScaleZ of -1 the z extent is
			// negative.
			_bladeSizex = BladesBoxCollider.size.x*DigScaleX;
			_bladeSizez = BladesBoxCollider.size.z*DigScaleZ;

			MyOutlineData = GetComponent<OutlineData> ();
			// Both handlers go to the first ContactForwarder found under this object, so the
			// terrain trigger must live on that child.
			GetComponentInChildren<ContactForwarder>().TriggerEnterEvent += OnTriggerEnterTerrain;
			GetComponentInChildren<ContactForwarder>().TriggerExitEvent += OnTriggerExitTerrain;
		}

		public override void MouseLeft()
		{
			animator.SetBool ("TryTakeDirt", true);
			animator.SetBool ("ThrowOut", false);
			if (animator.GetCurrentAnimatorStateInfo (animator.GetLayerIndex("Base Layer")).IsName ("Ilde")) {
				PlayDigSound();
			}
		}

		public override void MouseRight()
		{
			// A throw is accepted only when no drop coroutine is running, the shovel holds
			// something, and the "GetOutDirt" animation is past 95%, so the load cannot be thrown
			// twice or mid-scoop.
			if((DropCorutine == null) && CurrentVolume>0)
			{
				if(animator.GetCurrentAnimatorStateInfo (animator.GetLayerIndex ("Base Layer")).IsName ("GetOutDirt"))
				{
					if (animator.GetCurrentAnimatorStateInfo (animator.GetLayerIndex("Base Layer")).normalizedTime > 0.95f) {
						animator.SetBool ("ThrowOut", true);
						DropCorutine = StartCoroutine (DropDirtCorutine ());
						if(!NoSound)
						{
							PlayThrowGroundSound ();
						}
					}
				}
			}
		}
		public void Update()
		{
			AnimatorStateInfo currentAnimat = animator.GetCurrentAnimatorStateInfo (animator.GetLayerIndex ("Base Layer"));
			foreach(ParticleSystem dirt in DirtOutParticles)
			{	
				// Dirt-out particles emit only during the first 30% of "ThrowOut"; dig particles
				// emit during "TryTakeGround" once HasDirt is set and before 90% of that state.
				dirt.enableEmission = currentAnimat.IsName("ThrowOut")&&currentAnimat.normalizedTime < 0.3f;
			}
			foreach(ParticleSystem dig in DigParticles)
			{
				dig.enableEmission = (currentAnimat.IsName("TryTakeGround") && animator.GetBool("HasDirt"))&& (currentAnimat.normalizedTime < 0.9f);
			}
		}
		public override void MouseLeftUp()
		{
			animator.SetBool ("TryTakeDirt", false);
		}
		public override void MouseRightUp()
		{
			animator.SetBool ("ThrowOut", false);
		}
		public void FixedUpdate()
		{
			Vector3 dug=Vector3.zero;
			if (_goldDigger != null) {
				if (animator.GetCurrentAnimatorStateInfo (animator.GetLayerIndex ("Base Layer")).IsName ("TryTakeGround")&&CurrentVolume<MaxVolume) {
					// Digging is skipped silently while the terrain digger reports no ownership,
					// and also while anything on the "NoColisions" layer overlaps the heap box.
					if (!_goldDigger.CheckOwnership ()) {
						return;
					}
					// HeapBox.size / 4 is passed as half-extents, so the probe covers a box half
					// the size of the heap collider.
					if (Physics.CheckBox (HeapBox.transform.TransformPoint (HeapBox.center), HeapBox.size / 4, HeapBox.transform.rotation, NoColMask)) {
						return;
					}
					// The returned vector is read as x = dug volume, y = gold, z = magnetite.
					dug = _goldDigger.DigWithBox (ref _lastpos, BladesBoxCollider, _bladeSizex, _bladeSizez, DigDepth, 100, false);
					if (!float.IsNaN (dug.x) && !float.IsNaN (dug.y)) 
					{
						if(dug.x>0)
						{
							float last = CurrentVolume;
							CurrentVolume += dug.x;
							CurrentVolume = Mathf.Clamp (CurrentVolume, 0, MaxVolume);
							// The dirt plane slides forward in proportion to fill: with MaxVolume
							// 0.1 and CurrentVolume 0.05 it sits at z = 0.25 * 0.5 = 0.125.
							DirtPlane.localPosition = Vector3.forward * 0.25f*(CurrentVolume / MaxVolume);
							float minus = (CurrentVolume - last) / dug.x;
							Gold += dug.y ;
							Magnetite += dug.z ;
							_dontDig = CurrentVolume > MaxVolume;
            
							animator.SetBool ("HasDirt", true);
						}
					}
				}
			}
		}

		public void OnTriggerEnterTerrain(Collider collider)
		{
			if(collider.gameObject.tag == "DynamicTerrain")
			{
				// Switching to a new digger is keyed on the GameObject name, so two terrains with
				// the same name are treated as one.
				if(_goldDigger == null || _goldDigger.name != collider.gameObject.name)
				{
						_goldDigger = collider.gameObject.GetComponent<GoldTerrainDigger>();
				}
			}
		}

		public void OnTriggerExitTerrain(Collider collider)
		{
			// Leaving any DynamicTerrain trigger drops the current digger, even if it is a
			// different terrain from the one entered.
			if(_goldDigger!=null&&collider.gameObject.tag == "DynamicTerrain")
			{
				DisableDigging ();	
			}
		}
		void DisableDigging()
		{
			if (_goldDigger != null)
			{	
				_goldDigger = null;
			}
		}
		public IEnumerator DropDirtCorutine()
		{
			int iterations = 10;
			for(int i = 0; i < iterations ;++i)
			{
				// CurrentVolume, Gold and Magnetite are not reduced inside the loop, so each of
				// the ten drops receives an equal tenth of the totals; 0.1 volume becomes ten
				// pieces of 0.01.
				DropDirt (CurrentVolume/iterations, Gold /iterations, Magnetite/iterations);
				yield return new WaitForFixedUpdate ();
			}
			CurrentVolume = 0;
			DirtPlane.localPosition = new Vector3(DirtPlane.localPosition.x, DirtPlane.localPosition.y, 0.25f*(CurrentVolume / MaxVolume));
			Gold = 0;
			Magnetite = 0;
			// Clearing the handle re-allows MouseRight to start another throw.
			DropCorutine = null;
			animator.SetBool ("HasDirt", false);
		}
		public void DropDirt(float dirtCount, float goldCount, float magnetite)
		{
			GameObject dirt = Instantiate (volumeDirtPrefab);
			dirt.layer = LayerMask.NameToLayer ("IgnoreWheels");
			// Half the blade box size is converted to a world-space vector, so the spawn spread
			// follows the blade's scale and rotation.
			Vector3 occup = BladesBoxCollider.size/2;
			occup = BladesBoxCollider.transform.TransformVector (occup);
			// The y range stops at 0, so pieces spawn only in the lower half of the blade box.
			Vector3 pos = new Vector3(UnityEngine.Random.Range(-occup.x,occup.x), 
									  UnityEngine.Random.Range(-occup.y,0),
									  UnityEngine.Random.Range(-occup.z,occup.z));
			dirt.transform.position = BladesBoxCollider.transform.position + pos;
			VirtualVolumeDirt script = dirt.GetComponent<VirtualVolumeDirt> ();
			dirt.transform.localScale = Vector3.one * UnityEngine.Random.Range (0.1f, 0.3f);
			script.DirtVolume = dirtCount;
			script.Gold = goldCount;
			script.Magnetite = magnetite;
			Collider dirtCollider = dirt.GetComponent<Collider> ();
			// Each spawned piece ignores collisions with every collider in CollidersToIgnore.
			foreach (Collider ignored in CollidersToIgnore)
			{
				Physics.IgnoreCollision (dirtCollider, ignored);
			}
		}

		public override bool CanHide()
		{
			// The tool may be hidden when idle, or when the animator's object is inactive and so
			// cannot report a state.
			return animator.GetCurrentAnimatorStateInfo (animator.GetLayerIndex ("Base Layer")).IsName ("Ilde")
				|| !animator.gameObject.activeSelf;
		}

		public void PlayDigSound()
		{
			SoundEmiter.Play ();
		}

		public void PlayThrowGroundSound()
		{
			SoundThrowGround.Play ();
		}

		public void PlayThrowBucketSound()
		{
			SoundThrowBucket.Play ();
		}

		public void PlayThrowHogPanSound()
		{
			SoundThrowHog.Play ();
		}
	}
}
