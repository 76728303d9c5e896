/*
 * Controls a fuel-driven water pump that feeds water to the consumers connected to it. Each frame
 * Update refreshes the indicator and the operability check, drives the outlet particles, burns
 * fuel in proportion to elapsed game time while working, and updates engine sound parameters.
 * Operability needs the station upright, resting on the ground and not carried, and it gates rope
 * holders, indicators and the use collider. Pairs of toggle shifters act as on and off switches.
 * Holders attached to the station decide whether it is kinematic and pickable. Serialize writes
 * switch and connection state for the save system.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SaveSystem;

namespace GoldDigger
{
	[BalanceSheet]
	public class WaterStationController : MonoBehaviour, ISerializableComponent
	{
		public List<WaterConsumer> _WaterStationConsumerList = new List<WaterConsumer>();
		[BalanceSheetPropertyDrawerKey]
		[System.Xml.Serialization.XmlIgnore]
		public string FuelConsumptionPropertyDrawerKey;
		[BalanceSheet]
		public float FuelConsumption = 0.001f;
		public bool IsEnabled;
		public float WaterProduced;
		public bool ProduceInfinity;
		public Indicator WaterIndicator;
		public Indicator FuelIndicator;
		public bool SwitchEnabled;
		public List<ToggleShifter> ShifterList;
		public RopeConnectable _ropeWaterIn;
		public ParticleSystem WaterOutParticles;
		public Holder WaterRopeOut;
		public CheckAndRepair WaterFilter;
		public FuelStationController Fuel;
		public bool ForceWater = false;

		public FMODUnity.StudioEventEmitter EngineEmiter;
		[FMODUnity.EventRef]
		public string Engine = string.Empty;
		public Vector2 EngineAttenuation = Vector2.zero;
		Holder[] _MyHolders;
		Rigidbody _MyRigidbody;
		bool _CanOperate = true;
		RopeHolder[] _MyRopeHolders;
		int _checkGroundedOnce = 0;
		bool _isGrounded= true;
		int hitmask;
		Indicator[] _MyIndicators;
		int _pickedobjectlayer;

		public Collider UsabeCollider;
		public Transform[] GroundedTransforms;
		public float GroundRadius=0.1f;
		private void CheckGrounded(bool canOp)
		{
			// Raycasts run only when the station can operate and the countdown has run out, then
			// the result is reused for the next ten calls. The counter keeps decreasing while
			// operation is blocked, so the first call after the station becomes upright again
			// rechecks at once.
			if (canOp && _checkGroundedOnce <= 0) {
				_isGrounded = true;

				foreach(var conn in GroundedTransforms)
				{
					// Every ground point must hit StaticGeometry or DynamicTerrain within
					// GroundRadius. With no GroundedTransforms the station counts as grounded.
					_isGrounded &= Physics.Raycast (conn.position, Vector3.down, GroundRadius, hitmask, QueryTriggerInteraction.Ignore);
					if (!_isGrounded) { break; }
				}
				_checkGroundedOnce = 10;
			} else {
				_checkGroundedOnce--;
			}
		}
		private void CheckCanOperate()
		{
			// The station counts as upright only when its forward axis points noticeably upward (y
			// > 0.2).
			bool canOp = transform.forward.y > 0.2f;
			CheckGrounded (canOp);
			canOp = canOp && _isGrounded && !(gameObject.layer == _pickedobjectlayer);
			// Holders are updated only when the result changes. Because _CanOperate starts true,
			// nothing is disabled until the first failing check.
			if (canOp != _CanOperate) 
			{
				_CanOperate = canOp;
				SetHolders (canOp);
			}

		}
		private void SetHolders(bool canOp)
		{
			foreach(RopeHolder holder in _MyRopeHolders)
			{
				holder.CanOperate = canOp;
			}
			foreach (Indicator indi in _MyIndicators) 
			{
				indi.gameObject.SetActive (canOp);
			}
			if (UsabeCollider) 
			{
				UsabeCollider.enabled = canOp;
			}
		}
		void Awake()
		{
			hitmask = LayerMask.GetMask ("StaticGeometry", "DynamicTerrain");
			_pickedobjectlayer = LayerMask.NameToLayer ("PickedObject");
			_MyRopeHolders = GetComponentsInChildren<RopeHolder> ();
			_MyHolders = GetComponentsInChildren<Holder>();
			_MyIndicators = GetComponentsInChildren<Indicator> ();
			_MyRigidbody = GetComponent<Rigidbody>();
			// Fuel is always replaced by the sibling component here, so any inspector value is
			// overwritten; IsWorking and Update read it.
			Fuel = GetComponent<FuelStationController> ();
			if (!string.IsNullOrEmpty (Engine)) {
				EngineEmiter = gameObject.AddComponent<FMODUnity.StudioEventEmitter> ();
				EngineEmiter.SetEvent (Engine);
				EngineEmiter.SetAttenuation (EngineAttenuation);
			}
			foreach (var holder in _MyHolders) 
			{
				// Attaching or detaching anything on a holder re-evaluates kinematic state and
				// layer through CheckIsPickable.
				holder.OnAttach += CheckIsPickable;
				holder.OnDetach += CheckIsPickable;
			}
		}

        private float lastTimeFuelCheck;

		void Start()
		{
            // This seeds the time base Update uses to meter fuel, so the first frame does not
            // charge for all game time elapsed so far.
            lastTimeFuelCheck = GameStateManager.Instance.GameTime;
            CheckIsPickable();
		}

		public virtual bool IsWorking
		{
			get
			{
				// The pump works only if it is enabled, the switch is on, fuel remains, and the
				// produced amount covers the summed requests of all consumers, or ProduceInfinity
				// is set. For example, consumers asking 3 and 4 need WaterProduced ≥ 7.
				if(IsEnabled && SwitchEnabled && Fuel.HaveFuel)
				{
					float request = 0;
					foreach(WaterConsumer consumer in _WaterStationConsumerList)
					{
						request += consumer.ResourceRequest;
					}
					if (WaterProduced >= request||ProduceInfinity) 
					{
						return true;
					}
				}
				return false;
			}
		}

		public virtual bool HaveWaterIn
		{
			get
			{
				return ForceWater || ((_ropeWaterIn != null) && (_ropeWaterIn.IsInWater));
			}
		}

		public virtual bool HaveFilterIn
		{
			get
			{
				return ForceWater || ((_ropeWaterIn != null) && (_ropeWaterIn.HaveFilter));
			}
		}
		public void OnPicked()
		{
			MissionManager.Instance.OnGameplayEvent (GameplayEvent.WaterStationPicked);
		}

		void Update()
		{
            // The fuel charge uses game time since the previous Update rather than frame time.
            float dtime = GameStateManager.Instance.GameTime - lastTimeFuelCheck;
			CheckIndicator ();
			CheckCanOperate ();
			// When no particle system is assigned, these default structs are never used; they only
			// let the later branches compile.
			ParticleSystem.EmissionModule emissionMain = new ParticleSystem.EmissionModule();
			ParticleSystem.MainModule main = new ParticleSystem.MainModule ();
			if (WaterOutParticles) {
				emissionMain = WaterOutParticles.emission;
				main = WaterOutParticles.main;
			}
			// Outlet particles need water at the intake, a working pump, nothing plugged into the
			// output holder, and a filter that is in place and not destroyed. The colour depends
			// on whether the intake has a filter.
			if (WaterOutParticles && HaveWaterIn && IsWorking && WaterRopeOut.ObjectInHolder == null &&
				WaterFilter != null && WaterFilter.IsInPlace && !WaterFilter.IsDestroyed) {
				emissionMain.enabled = true;
				if (HaveFilterIn) {
					main.startColor = Color.cyan;
				} else {
					main.startColor = new Color (139f / 255, 69f / 255, 19f / 255);
				}
				
			} else if (WaterOutParticles) {
				emissionMain.enabled = false;
			}
			if (IsWorking&&Fuel) 
			{
				// Consumption is dtime * FuelConsumption * FuelConsumptionMultiply; with 10 s,
				// 0.001 and a multiplier of 1 that removes 0.01 fuel and adds the same to the
				// statistics.
				Fuel.CurrentCapacity -= dtime*FuelConsumption*GameStateManager.FuelConsumptionMultiply;
                GameStatistics.Instance.UsedFuel += dtime*FuelConsumption*GameStateManager.FuelConsumptionMultiply;
            }
			if(EngineEmiter)
			{
				EngineEmiter.SetParameter ("Release", IsWorking ? 0.0f : 1.0f);
				EngineEmiter.SetParameter ("Water", HaveWaterIn ? 1.0f : 0.0f);
			}
            lastTimeFuelCheck = GameStateManager.Instance.GameTime;
        }	

		public void AddNewWaterConsumer(WaterConsumer consumer)
		{
			// Connecting a consumer freezes the station's physics.
			GetComponent<Rigidbody>().isKinematic=true;
			if (_WaterStationConsumerList.IndexOf (consumer)==-1)
			{
				_WaterStationConsumerList.Add(consumer);
			}else{
				Debug.Log ("Konsument jest już podłączony do pompy!");
			}
		}

		public void RemoveWaterConsumer(WaterConsumer consumer)
		{
			_WaterStationConsumerList.Remove(consumer);
		}
		public bool IsConnected(WaterConsumer consumer)
		{
			return _WaterStationConsumerList.IndexOf(consumer)>=0;
		}

		public void AddNewWaterSource(Rope rope)
		{
			GetComponent<Rigidbody> ().isKinematic = true;
			// _ropeWaterIn is set to the rope end opposite the one attached to the station's water
			// input.
			if (rope.startRope.ropeConnectedTo == RopeConnectable.RopeConnectedTo.WaterStationIn) 
			{
				_ropeWaterIn = rope.endRope.GetComponent<RopeConnectable> ();
			} else {
				_ropeWaterIn = rope.startRope.GetComponent<RopeConnectable> ();
			}

			MissionManager.Instance.OnGameplayEvent (GameplayEvent.WaterRopeIn);
		}
		public void RemoveWaterSource()
		{
			_ropeWaterIn = null;
		}
		public virtual bool HasWaterSource()
		{
			return _ropeWaterIn != null;
		}

		public void CheckIndicator()
		{
			bool isWorking = IsWorking;
			// Indicator states: gray with no source, red with water but no filter, green with
			// filtered water, white with a source but no water. The output holder is tagged
			// "Water" only while water is present and the pump is working.
			if (!HasWaterSource ()) 
			{
				WaterIndicator.SetState (Indicator.State.Gray);
				if (WaterRopeOut) 
				{
					WaterRopeOut.gameObject.tag = "Untagged";
				}
			}else 
			{
				if (HaveWaterIn && !HaveFilterIn) 
				{														
					WaterIndicator.SetState (Indicator.State.Red);
					if (WaterRopeOut)
					{
						if (isWorking) {
							WaterRopeOut.gameObject.tag = "Water";
						} else {
							WaterRopeOut.gameObject.tag = "Untagged";
						}
					}
				} else	
				if (HaveWaterIn) 
				{
					WaterIndicator.SetState (Indicator.State.Green);
					if (WaterRopeOut)
					{
						if (isWorking) {
							WaterRopeOut.gameObject.tag = "Water";
						} else {
							WaterRopeOut.gameObject.tag = "Untagged";
						}
					}
				} else {
					if (WaterRopeOut) 
					{
						WaterRopeOut.gameObject.tag = "Untagged";
					}
					WaterIndicator.SetState (Indicator.State.White);
				}
			}
		}
		void CheckIsPickable()
		{
			// While the station is carried, the layer and kinematic state are left alone.
			if (this.gameObject.layer != LayerMask.NameToLayer ("PickedObject")) 
			{
				bool anyHolderIsFool = false;
				foreach (Holder holder in _MyHolders) {
					if (!holder.IsEmpty ()) {
						anyHolderIsFool = true;
					}
				}

				// Any occupied holder makes the station kinematic and moves it to "Default". With
				// all holders empty it falls back to a dynamic body on "Pickable".
				GetComponent<Rigidbody> ().isKinematic = anyHolderIsFool;
				if (anyHolderIsFool) {
					if (this.gameObject.layer != LayerMask.NameToLayer ("Default")) {
						this.gameObject.layer = LayerMask.NameToLayer ("Default");
					}
				} else if (!anyHolderIsFool) {
					if (this.gameObject.layer != LayerMask.NameToLayer ("Pickable")) {
						this.gameObject.layer = LayerMask.NameToLayer ("Pickable");
					}
				}
			}
		}

		public void EnabledSwitch(int switchNum)
		{
			// Shifters are used in pairs: index 2n is switch n's on shifter and 2n+1 its off
			// shifter.
			if (!ShifterList [switchNum * 2].IsOn ()) 
			{
				ShifterList [switchNum*2].Toggle (this);
			}
		}

		public void DisabledSwitch(int switchNum)
		{
			ShifterList [switchNum * 2 + 1].Toggle (this);
			if (ShifterList [switchNum*2].IsOn())
			{
				ShifterList [switchNum*2].Toggle (this);
			}

		}
		public void EnabledSwitchRelase(int switchNum)
		{
			// The shifter still toggles without fuel, but SwitchEnabled stays false, so the pump
			// will not run.
			if (Fuel.HaveFuel) {
				SwitchEnabled = true;
				MissionManager.Instance.OnGameplayEvent (GameplayEvent.WaterStationRun);
			}
			ShifterList [switchNum * 2].Toggle (this, true);
			ResreshSound ();
		}

		public void DisabledSwitchRelase(int switchNum)
		{
			ShifterList [switchNum * 2 + 1].Toggle (this);
			SwitchEnabled = false;
			ResreshSound ();
		}
		void ResreshSound()
		{
			if (EngineEmiter == null) {
				return;
			}
			// When working, the engine is restarted with Release 0 whether or not it was already
			// playing. When not working, a playing engine only receives Release 1 and is not
			// stopped here.
			if (IsWorking) {
				if (!EngineEmiter.IsPlaying ()) {
					EngineEmiter.SetParameter ("Release", 0.0f);
					EngineEmiter.Play ();
				} else {
					EngineEmiter.Stop ();
					EngineEmiter.SetParameter ("Release", 0.0f);
					EngineEmiter.Play ();
				}
			} else {
				if (EngineEmiter.IsPlaying ()) {
					EngineEmiter.SetParameter ("Release", 1.0f);
				}
			}
		}
		public List<XmlKey> Serialize()
		{
			List<XmlKey> keys = new List<XmlKey> ();
			keys.Add (new XmlKey("IsEnabled", IsEnabled));
			keys.Add (new XmlKey("SwitchEnabled", SwitchEnabled));
			for (int i = 0; i < ShifterList.Count; i++) {
				// Shifters are written by index, so restoring them depends on ShifterList keeping
				// the same order.
				keys.Add (new XmlKey("ShifterList"+i, ShifterList [i]));
			}
			// The count is written before the entries so a reader knows how many indexed consumer
			// keys follow.
			keys.Add (new XmlKey("_WaterStationConsumerList.Count", _WaterStationConsumerList.Count));
			for (int i = 0; i < _WaterStationConsumerList.Count; i++) {
				keys.Add (new XmlKey ("_WaterStationConsumerList" + i,
					_WaterStationConsumerList[i].gameObject));
			}
			keys.Add (new XmlKey ("ForceWater", ForceWater));
			keys.Add (new XmlKey ("CanOperate", _CanOperate));
			keys.Add (new XmlKey ("isGrounded", _isGrounded));
			return keys;
		}
		public void AfterDeserialize()
		{
			ResreshSound ();
		}
	}
}
