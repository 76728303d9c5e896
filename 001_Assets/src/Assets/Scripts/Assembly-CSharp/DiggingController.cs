/*
 * Tracks how much material a machine's shovel holds and fills it by carving terrain under a blade
 * trigger box. Blade trigger events attach a GoldTerrainDigger when a DynamicTerrain object is
 * touched. Each FixedUpdate then runs CheckDiggingConditions and, if digging is allowed, digs with
 * the blade box and feeds the returned volume, gold and magnetite into the shovel totals through
 * AddToShovel. Emptying arrives from Dirt through WysypEvent, which lowers the total and queues a
 * DropDirt coroutine that spawns a VirtualVolumeDirt carrying a proportional share of gold and
 * magnetite; the shovel trigger can pick such objects up again. Start must run first, since it
 * computes the blade footprint and the capacity reciprocal that later steps use.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using DebugPlugin;
using FMODUnity;
using UnityEngine;

[Serializable]
[BalanceSheet]
public class DiggingController : Controller
{
	[BalanceSheetPropertyDrawerKey]
	[XmlIgnore]
	public string _maxShovelVolumePropertyDrawerKey;

	[XmlIgnore]
	public BoxCollider BladesBoxCollider;

	[XmlIgnore]
	public BoxCollider ShovelBoxCollider;

	[XmlIgnore]
	public DirtBase Dirt;

	/// <summary>
	/// Backing value for DirtActive, used only when no Dirt object is assigned.
	/// </summary>
	private bool _dirtActive;

	public float Collider2VolumeTerrainRatio = 0.5f;

	public bool DisableShovelColOnDigging;

	[XmlIgnore]
	public ParticleSystem[] DirtPartice;

	[XmlIgnore]
	public ParticleSystem[] DigDirtPartice;

	private float[] _defaultDirtEmission;

	private float[] _defaultDigEmission;

	[XmlIgnore]
	public Transform ParticleAnchor;

	/// <summary>
	/// Multipliers applied in Start to the blade collider's world size; a DigScaleY of zero or less
	/// makes the second dimension come from the collider's z extent times DigScaleZ.
	/// </summary>
	public float DigScaleX = 1.1f;

	public float DigScaleY = 4f;

	public float DigScaleZ = 1.2f;

	/// <summary>
	/// Passed unchanged to every DigWithBox, RandomizeTerrain and TryMove call.
	/// </summary>
	public float DigDepth = 0.25f;

	public float MaxDigDepth = 1f;

	/// <summary>
	/// Cleared on the first enabled FixedUpdate, which hides the Dirt visual once.
	/// </summary>
	[HideInInspector]
	public bool isFirst = true;

	public float ShovelTilt = 0.9f;

	/// <summary>
	/// World-space blade footprint computed in Start and passed to every terrain call.
	/// </summary>
	private float _bladeSizex;

	private float _bladeSizey;

	/// <summary>
	/// Terrain digger the blade currently touches; null means not digging, which is what IsDigging
	/// reports.
	/// </summary>
	private GoldTerrainDigger _goldDigger;

	private ContactForwarder _shovelForwarder;

	/// <summary>
	/// Capacity in the same units that DigWithBox returns; it must be set before Start, which
	/// caches its reciprocal.
	/// </summary>
	[SerializeField]
	[XmlIgnore]
	[BalanceSheet]
	public float _maxShovelVolume;

	public float MaxShovelVolumeOffset;

	/// <summary>
	/// Total held, including magnetite; AddToShovel clamps it to _maxShovelVolume.
	/// </summary>
	public float _currShovelTotalVolume;

	public float _currGold;

	public float _currMag;

	[XmlIgnore]
	public GameObject volumeDirt;

	/// <summary>
	/// Volume emptied since the last spawned dirt object; DropDirt spawns all of it as one object
	/// and then resets it.
	/// </summary>
	private float _stackedVolume;

	public float ThrowDirtDelay = 0.1f;

	/// <summary>
	/// Keeps a single DropDirt coroutine running at a time.
	/// </summary>
	private bool _dropDirtIsWorking;

	public bool DontDigWhenFull;

	public bool DigOnlyWhenFlat;

	public bool DigOnlyWhenMoving;

	public bool DigOnlyWhenAccelerating;

	public bool DontDigWhenFrozen;

	public bool TurnOffWhenFull;

	public bool DigOnlySoft;

	public bool CanPushDirt;

	public float ThrowDirtDelayRandomRange;

	[XmlIgnore]
	public Collider RubberDetector;

	/// <summary>
	/// Seconds of zero-volume steps tolerated before CheckDiggingConditions detaches the digger;
	/// _delay counts down from it.
	/// </summary>
	private float _startdelay = 1f;

	private TerrainCollider _goldTCollider;

	[HideInInspector]
	public float _terrainVolume;

	private float _delay;

	private Vector3 _lastpos2 = Vector3.zero;

	/// <summary>
	/// Both flags are recomputed from scratch at the start of every CheckDiggingConditions call.
	/// </summary>
	private bool _dontdig;

	private bool _dontpush;

	public bool IsReaper;

	/// <summary>
	/// Reciprocal of capacity, set in Start only when ShovelBoxCollider is assigned.
	/// </summary>
	private float _invmaxShovelVolume;

	private bool ShowRipperMessageOnce;

	/// <summary>
	/// Blade position from the previous step, used to detect a blade that has not moved.
	/// </summary>
	private Vector3 _lastpos;

	[XmlIgnore]
	public Collider[] CollidersToIgnore;

	/// <summary>
	/// Disabled while the shovel is full, when DontDigWhenFull is set.
	/// </summary>
	[XmlIgnore]
	public Collider[] CollidersToIgnoreWhenFull;

	private CheckAndRepair[] _myCheckAndRepair;

	/// <summary>
	/// A joint counts as moving when its AxisValue is nonzero; the joint at index 1 also gates
	/// pushing.
	/// </summary>
	internal Backhoe[] JointToCheck;

	private int _IgnoreWheels;

	/// <summary>
	/// Countdown in seconds, set to 0.3 on each empty; while positive, DirtPartice and the throw
	/// sound play.
	/// </summary>
	private float _wysypujParticle;

	[Header("Sound")]
	[XmlIgnore]
	public StudioEventEmitter ShovelEmitterDig;

	[XmlIgnore]
	public StudioEventEmitter ShovelEmitterThrow;

	/// <summary>
	/// Reset to 1 s on each step that dug volume, which keeps the dig sound alive for that long.
	/// </summary>
	private float _digsoundtimer;

	public bool JointsMoving;

	private bool IsExcavator;

	public bool DigDisabled;

	public bool DestroyDirtAfterOverflow;

	/// <summary>
	/// Remembers the previous full state so that the colliders are toggled only when the full state
	/// changes.
	/// </summary>
	private bool _wasFull;

	/// <summary>
	/// Reads and writes the Dirt object's active state when Dirt exists, otherwise only the plain
	/// field.
	/// </summary>
	public bool DirtActive
	{
		get
		{
			if (Dirt != null)
			{
				return Dirt.gameObject.activeSelf;
			}
			return _dirtActive;
		}
		set
		{
			if (Dirt != null)
			{
				Dirt.gameObject.SetActive(value);
			}
			else
			{
				_dirtActive = value;
			}
		}
	}

	/// <summary>
	/// Load without magnetite: a total of 10 with magnetite 2 gives 8.
	/// </summary>
	public float _currDirtVolume => _currShovelTotalVolume - _currMag;

	public override void Start()
	{
		// Layer looked up once and applied to every spawned dirt object.
		_IgnoreWheels = LayerMask.NameToLayer("IgnoreWheels");
		// Local box size times lossy scale gives world extent: size (2, 0.5, 1) at scale 1 with
		// DigScaleX 1.1 and DigScaleY 4 gives a footprint of 2.2 by 2.
		Vector3 vector = Vector3.Scale(BladesBoxCollider.transform.lossyScale, BladesBoxCollider.size);
		_bladeSizex = vector.x * DigScaleX;
		if (DigScaleY > 0f)
		{
			_bladeSizey = vector.y * DigScaleY;
		}
		else
		{
			_bladeSizey = vector.z * DigScaleZ;
		}
		// Stay events reuse OnTriggerEnter, so a digger dropped by DisableDigging is attached
		// again while contact continues.
		ContactForwarder component = BladesBoxCollider.GetComponent<ContactForwarder>();
		if ((bool)component)
		{
			component.TriggerEnterEvent += OnTriggerEnter;
			component.TriggerExitEvent += OnTriggerExit;
			component.TriggerStayEvent += Blades_TriggerStayEvent;
		}
		if ((bool)ShovelBoxCollider)
		{
			Vector3 vector2 = Vector3.Scale(ShovelBoxCollider.transform.lossyScale, ShovelBoxCollider.size);
			// Wear parts, the capacity reciprocal and dirt pickup are set up only when a shovel
			// box exists.
			_myCheckAndRepair = ShovelBoxCollider.GetComponentsInChildren<CheckAndRepair>();
			_invmaxShovelVolume = 1f / _maxShovelVolume;
			_shovelForwarder = ShovelBoxCollider.GetComponent<ContactForwarder>();
			_shovelForwarder.TriggerEnterEvent += _shovelForwarder_TriggerEnterEvent;
		}
		_currShovelTotalVolume = 0f;
		// Publishes the empty starting state to SROptions.
		UpdateCheats();
		if (Dirt != null)
		{
			// Dirt calls Wysyp with the fraction of capacity it released.
			Dirt.WysypEvent = Wysyp;
		}
		if (volumeDirt == null)
		{
			volumeDirt = (GameObject)Resources.Load("Prefabs/VolumeDirt");
		}
		_delay = _startdelay;
		if (SROptions.Current != null)
		{
			SROptions.Current.OnValueChanged += SROptions_OnValueChanged;
		}
		// Stores each particle system's starting constant emission rate.
		_defaultDigEmission = new float[DigDirtPartice.Length];
		for (int i = 0; i < DigDirtPartice.Length; i++)
		{
			_defaultDigEmission[i] = DigDirtPartice[i].emission.rateOverTime.constant;
		}
		_defaultDirtEmission = new float[DirtPartice.Length];
		for (int j = 0; j < DirtPartice.Length; j++)
		{
			_defaultDirtEmission[j] = DirtPartice[j].emission.rateOverTime.constant;
		}
		IsExcavator = MyMachineController is Koparka;
	}

	/// <summary>
	/// Applies slider values given as percentages, only for the machine currently controlled:
	/// SHOVELVOLUME 50 with capacity 4 sets the total to 2, and GOLDVOLUME is a percentage of the
	/// current total.
	/// </summary>
	private void SROptions_OnValueChanged(SROptions.EValueType arg1, object arg2)
	{
		if (!(MyMachineController == null) && MyMachineController.IsControlled())
		{
			if (arg1 == SROptions.EValueType.SHOVELVOLUME)
			{
				_currShovelTotalVolume = (float)arg2 * 0.01f * _maxShovelVolume;
				// Adding zero reapplies clamping, the Dirt visual and the events for the new
				// total.
				AddToShovel(0f);
			}
			if (arg1 == SROptions.EValueType.GOLDVOLUME)
			{
				_currGold = (float)arg2 * 0.01f * _currShovelTotalVolume;
			}
		}
	}

	/// <summary>
	/// Below capacity, touching dirt moves its volume, gold and magnetite into the shovel and
	/// destroys the object after 0.1 s. When full, overflow dirt is destroyed only if
	/// DestroyDirtAfterOverflow is set. Rock objects are destroyed on any contact.
	/// </summary>
	private void _shovelForwarder_TriggerEnterEvent(Collider collider)
	{
		if (collider.tag == "VolumeDirt" && _currShovelTotalVolume / _maxShovelVolume < 1f)
		{
			GameObject gameObject = collider.gameObject;
			VirtualVolumeDirt component = gameObject.GetComponent<VirtualVolumeDirt>();
			float dirtVolume = component.DirtVolume;
			AddToShovel(dirtVolume);
			AddGoldToShovel(component.Gold);
			AddMagnetiteShovel(component.Magnetite);
			UnityEngine.Object.Destroy(gameObject, 0.1f);
		}
		else if (collider.tag == "VolumeDirt" && DestroyDirtAfterOverflow)
		{
			GameObject gameObject2 = collider.gameObject;
			UnityEngine.Object.Destroy(gameObject2, 0.1f);
		}
		if (collider.tag == "Rock")
		{
			GameObject gameObject3 = collider.gameObject;
			UnityEngine.Object.Destroy(gameObject3);
		}
	}

	/// <summary>
	/// The input is a fraction of capacity: 0.25 of capacity 4 removes 1 and spawns it as dirt.
	/// Gold and magnetite stay until DropDirt takes its share of them.
	/// </summary>
	private void Wysyp(float normalized_volume)
	{
		float num = normalized_volume * _maxShovelVolume;
		_currShovelTotalVolume -= num;
		WysypEffects(num);
		// A remainder below 1% of capacity is zeroed and the visual hidden, so a small leftover
		// does not keep the Dirt visible.
		if (_currShovelTotalVolume < _maxShovelVolume * 0.01f)
		{
			_currShovelTotalVolume = 0f;
			if ((bool)Dirt)
			{
				Dirt.gameObject.SetActive(value: false);
			}
		}
		UpdateCheats();
	}

	private void WysypEffects(float volume)
	{
		_wysypujParticle = 0.3f;
		CreateVirtualDirt(volume);
	}

	/// <summary>
	/// Runs each FixedUpdate; it plays DirtPartice while the empty window lasts and stops them
	/// afterwards.
	/// </summary>
	private void PlayParticle()
	{
		if (_wysypujParticle > 0f)
		{
			ParticleSystem[] dirtPartice = DirtPartice;
			foreach (ParticleSystem particleSystem in dirtPartice)
			{
				particleSystem.Play();
			}
		}
		else
		{
			ParticleSystem[] dirtPartice2 = DirtPartice;
			foreach (ParticleSystem particleSystem2 in dirtPartice2)
			{
				particleSystem2.Stop();
			}
		}
		_wysypujParticle -= Time.fixedDeltaTime;
	}

	/// <summary>
	/// Several empties that fall within the throw delay are merged into one spawned object; the
	/// coroutine runs on _parent.
	/// </summary>
	private void CreateVirtualDirt(float volume)
	{
		_stackedVolume += volume;
		if (!_dropDirtIsWorking)
		{
			_parent.StartCoroutine(DropDirt());
		}
	}

	/// <summary>
	/// After ThrowDirtDelay, plus a random extra when ThrowDirtDelayRandomRange is positive, spawns
	/// one dirt object with all stacked volume at a random point in the lower half of the blade
	/// box.
	/// </summary>
	public IEnumerator DropDirt()
	{
		_dropDirtIsWorking = true;
		float delay = ThrowDirtDelay;
		if (ThrowDirtDelayRandomRange > 0f)
		{
			delay += ThrowDirtDelayRandomRange * Nrand.NextValue();
		}
		yield return new WaitForSeconds(delay);
		GameObject newVolumeDirt = UnityEngine.Object.Instantiate(volumeDirt);
		newVolumeDirt.layer = _IgnoreWheels;
		// Half extents are converted to world space; the y offset ranges only below the box
		// centre.
		Vector3 halfSize = BladesBoxCollider.size / 2f;
		halfSize = BladesBoxCollider.transform.TransformVector(halfSize);
		Vector3 offset = new Vector3(UnityEngine.Random.Range(0f - halfSize.x, halfSize.x), UnityEngine.Random.Range(0f - halfSize.y, 0f), UnityEngine.Random.Range(0f - halfSize.z, halfSize.z));
		newVolumeDirt.transform.position = BladesBoxCollider.transform.position + offset;
		VirtualVolumeDirt dirtComponent = newVolumeDirt.GetComponent<VirtualVolumeDirt>();
		dirtComponent.DirtVolume = _stackedVolume;
		if (_currGold > 0f)
		{
			// The total has already been reduced, so the share is dropped volume over the
			// pre-empty load: 1 dropped with 3 left and gold 2 gives share 0.25, and 0.5 gold
			// leaves with the object.
			float goldShare = _stackedVolume / (_stackedVolume + _currShovelTotalVolume);
			dirtComponent.Gold = _currGold * goldShare;
			_currGold -= dirtComponent.Gold;
		}
		else
		{
			dirtComponent.Gold = 0f;
		}
		if (_currMag > 0f)
		{
			// Magnetite is split the same way and taken out of the object's DirtVolume.
			float magShare = _stackedVolume / (_stackedVolume + _currShovelTotalVolume);
			dirtComponent.Magnetite = _currMag * magShare;
			_currMag -= dirtComponent.Magnetite;
			dirtComponent.DirtVolume -= dirtComponent.Magnetite;
		}
		else
		{
			dirtComponent.Magnetite = 0f;
		}
		// Keeps the new object from colliding with the shovel box and with every collider in
		// CollidersToIgnore.
		Collider[] dirtColliders = newVolumeDirt.GetComponents<Collider>();
		foreach (Collider dirtCollider in dirtColliders)
		{
			if ((bool)ShovelBoxCollider)
			{
				Physics.IgnoreCollision(dirtCollider, ShovelBoxCollider);
			}
			foreach (Collider ignored in CollidersToIgnore)
			{
				Physics.IgnoreCollision(dirtCollider, ignored);
			}
		}
		if (SaveSystem.Singleton<ColliderCheatDraw>.Instance != null)
		{
			SaveSystem.Singleton<ColliderCheatDraw>.Instance.AddGameObject(newVolumeDirt);
		}
		// Resetting here lets the next empty start a new stack and a new coroutine.
		_stackedVolume = 0f;
		_dropDirtIsWorking = false;
	}

	public override void FixedUpdate()
	{
		if (Enabled)
		{
			// The first enabled step hides the Dirt visual.
			if (isFirst)
			{
				if ((bool)Dirt)
				{
					Dirt.gameObject.SetActive(value: false);
				}
				isFirst = false;
			}
			PlayParticle();
			PlayThrowSound();
			base.FixedUpdate();
			// The digger's result is read as x = volume, y = gold and z = magnetite; it stays zero
			// when nothing digs.
			Vector3 a = new Vector3(0f, 0f);
			CheckDiggingConditions();
			if (_goldDigger != null && !_dontdig && !DigDisabled)
			{
				// Reaper mode only reshapes terrain and never fills the shovel.
				if (IsReaper)
				{
					_goldDigger.RandomizeTerrain(BladesBoxCollider, _bladeSizex, _bladeSizey, DigDepth, true);
				}
				else
				{
					a = _goldDigger.DigWithBox(ref _lastpos2, BladesBoxCollider, _bladeSizex, _bladeSizey, DigDepth, MaxDigDepth, DigOnlySoft);
					_terrainVolume = a.x;
					if (a.x > 0f)
					{
						// Any nonzero dug volume triggers particles, updates the totals and
						// applies one step of digging wear to each CheckAndRepair.
						EmitParticles(_terrainVolume / _maxShovelVolume);
						AddMagnetiteShovel(a.z);
						AddToShovel(a.x);
						AddGoldToShovel(a.y);
						if (_myCheckAndRepair != null && _myCheckAndRepair.Length > 0)
						{
							CheckAndRepair[] myCheckAndRepair = _myCheckAndRepair;
							foreach (CheckAndRepair checkAndRepair in myCheckAndRepair)
							{
								checkAndRepair.UpdateDurability(Time.fixedDeltaTime, CheckAndRepair.EWearConditions.Digging);
							}
						}
					}
				}
			}
			// With CanPushDirt set, a full shovel pushes terrain instead, and that result drives
			// the sound.
			if (CanPushDirt && _goldDigger != null && !_dontpush && IsFull())
			{
				a = _goldDigger.TryMove(ref _lastpos2, BladesBoxCollider, _bladeSizex, _bladeSizey, DigDepth, MaxDigDepth, DigOnlySoft);
			}
			EmittDigSound(a.x);
		}
	}

	/// <summary>
	/// Keeps the dig sound playing for 1 s after the last step that moved volume, then sets Release
	/// to 1. The timer runs even without an emitter, and emitter exceptions are logged so
	/// FixedUpdate continues.
	/// </summary>
	private void EmittDigSound(float volume)
	{
		if (volume > 0f)
		{
			_digsoundtimer = 1f;
		}
		_digsoundtimer -= Time.fixedDeltaTime;
		if (!ShovelEmitterDig)
		{
			return;
		}
		try
		{
			if (_digsoundtimer > 0f)
			{
				ShovelEmitterDig.SetParameter("Release", 0f);
				if (!ShovelEmitterDig.IsPlaying())
				{
					ShovelEmitterDig.Play();
				}
			}
			else
			{
				ShovelEmitterDig.SetParameter("Release", 1f);
			}
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.LogException(ex);
		}
	}

	/// <summary>
	/// Same pattern as the dig sound, driven by the empty window in _wysypujParticle.
	/// </summary>
	private void PlayThrowSound()
	{
		if (!ShovelEmitterThrow)
		{
			return;
		}
		try
		{
			if (_wysypujParticle > 0f)
			{
				ShovelEmitterThrow.SetParameter("Release", 0f);
				if (!ShovelEmitterThrow.IsPlaying())
				{
					ShovelEmitterThrow.Play();
				}
			}
			else
			{
				ShovelEmitterThrow.SetParameter("Release", 1f);
			}
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.LogException(ex);
		}
	}

	/// <summary>
	/// Plays every DigDirtPartice system; a null array does nothing.
	/// </summary>
	private void EmitParticles(float ratio)
	{
		if (DigDirtPartice == null)
		{
			return;
		}
		for (int i = 0; i < DigDirtPartice.Length; i++)
		{
			ParticleSystem par = DigDirtPartice[i];
			par.Play();
		}
	}

	private void SetEmission(ParticleSystem par, float ratio)
	{
		ParticleSystem.EmissionModule emission = par.emission;
		ParticleSystem.MinMaxCurve rateOverTime = emission.rateOverTime;
		rateOverTime.constant = ratio;
		emission.rateOverTime = rateOverTime;
	}

	private void AddGoldToShovel(float volume)
	{
		_currGold += volume;
	}

	private void AddMagnetiteShovel(float volume)
	{
		_currMag += volume;
	}

	/// <summary>
	/// Full means above 95%: with capacity 4, a total of 3.9 is full and 3.7 is not.
	/// </summary>
	public bool IsFull()
	{
		return (double)_currShovelTotalVolume > (double)_maxShovelVolume * 0.95;
	}

	/// <summary>
	/// Recomputes _dontdig and _dontpush each step through a chain of checks. Several checks return
	/// early once digging is blocked, which also skips the later checks and the idle timeout at the
	/// end.
	/// </summary>
	private void CheckDiggingConditions()
	{
		bool flag = true;
		_dontdig = false;
		_dontpush = false;
		if (JointToCheck != null)
		{
			// With two or more joints, pushing also needs the second joint to be moving.
			JointsMoving = false;
			Backhoe[] jointToCheck = JointToCheck;
			foreach (Backhoe backhoe in jointToCheck)
			{
				if (backhoe.AxisValue != 0f)
				{
					JointsMoving = true;
				}
			}
			if (JointToCheck.Length >= 2)
			{
				_dontpush |= (JointToCheck[1].AxisValue == 0f);
			}
		}
		// A blade that has not moved since the previous step can neither dig nor push.
		if (BladesBoxCollider.transform.position == _lastpos)
		{
			_dontdig |= flag;
			_dontpush |= flag;
			_lastpos = BladesBoxCollider.transform.position;
		}
		_lastpos = BladesBoxCollider.transform.position;
		// Crossing the 95% mark toggles CollidersToIgnoreWhenFull once per transition.
		if (DontDigWhenFull)
		{
			bool flag2 = IsFull();
			if (flag2)
			{
				if (!_wasFull)
				{
					_wasFull = true;
					SetColliders(CollidersToIgnoreWhenFull, v: true);
				}
			}
			else if (_wasFull)
			{
				_wasFull = false;
				SetColliders(CollidersToIgnoreWhenFull, v: false);
			}
			_dontdig |= flag2;
			if (_dontdig && _dontpush)
			{
				return;
			}
		}
		// Broken or missing parts block work with a probability equal to their share: 1 of 4 gives
		// a 25% chance per step, and all 4 always block.
		if (_myCheckAndRepair != null && _myCheckAndRepair.Length > 0)
		{
			int num = 0;
			CheckAndRepair[] myCheckAndRepair = _myCheckAndRepair;
			foreach (CheckAndRepair checkAndRepair in myCheckAndRepair)
			{
				if (checkAndRepair.IsDestroyed || !checkAndRepair.IsInPlace)
				{
					num++;
				}
			}
			if (num == _myCheckAndRepair.Length)
			{
				_dontdig |= flag;
				_dontpush |= flag;
				return;
			}
			if (num > 0)
			{
				float num2 = (float)num / (float)_myCheckAndRepair.Length;
				if (num2 > UnityEngine.Random.value)
				{
					_dontdig |= flag;
					_dontpush |= flag;
					return;
				}
			}
		}
		if (JointToCheck != null)
		{
			_dontdig |= !JointsMoving;
			_dontpush |= !JointsMoving;
			if (_dontdig)
			{
				return;
			}
		}
		// DigEverywhere skips the frozen check.
		if (DontDigWhenFrozen && !SROptions.Current.DigEverywhere && _goldDigger != null)
		{
			bool flag3 = _goldDigger.CheckFrozen(BladesBoxCollider, _bladeSizex, _bladeSizey);
			_dontdig |= flag3;
			_dontpush |= flag3;
			if (_dontdig && !ShowRipperMessageOnce)
			{
				ShowRipperMessageOnce = true;
			}
			if (_dontdig)
			{
				return;
			}
		}
		// The shovel's forward direction must point mostly along the machine's local up axis (y at
		// least 0.9), otherwise the blade trigger is disabled.
		if (DigOnlyWhenFlat)
		{
			Vector3 forward = ShovelBoxCollider.transform.forward;
			if (MyMachineController.transform.InverseTransformDirection(forward).y < 0.9)
			{
				BladesBoxCollider.enabled = false;
				_dontdig |= flag;
				_dontpush |= flag;
			}
			else
			{
				BladesBoxCollider.enabled = true;
			}
		}
		if (DigOnlyWhenMoving)
		{
			// A negative gear disables the blade and detaches the digger.
			if (MyMachineController.Gear < 0)
			{
				BladesBoxCollider.enabled = false;
				DisableDigging();
				_dontdig |= flag;
				_dontpush |= flag;
				return;
			}
			BladesBoxCollider.enabled = true;
		}
		if (DigOnlyWhenAccelerating && MyMachineController.Accelerate == 0f)
		{
			_dontdig |= flag;
			_dontpush |= flag;
		}
		// After _startdelay seconds of steps in which the last dig returned nothing, the digger is
		// detached and the timer restarts.
		if (_terrainVolume == 0f)
		{
			_delay -= Time.fixedDeltaTime;
			if (_delay <= 0f)
			{
				_dontdig |= flag;
				_dontpush |= flag;
				DisableDigging();
				_delay = _startdelay;
			}
		}
	}

	/// <summary>
	/// Disables the colliders when v is true and enables them otherwise.
	/// </summary>
	private void SetColliders(Collider[] collidersToIgnoreWhenFull, bool v)
	{
		foreach (Collider collider in collidersToIgnoreWhenFull)
		{
			collider.enabled = !v;
		}
	}

	// Drops the scene references ([XmlIgnore]) of a copy read back from a save.
	public void ClearIgnores() { foreach (var f in GetType().GetFields()) if (!f.FieldType.IsValueType && f.IsDefined(typeof(XmlIgnoreAttribute), true)) f.SetValue(this, null); }

	/// <summary>
	/// Reapplies clamping, the visual and the events without changing the load.
	/// </summary>
	public void RefreshDirt()
	{
		AddToShovel(0f);
	}

	/// <summary>
	/// Central update after any change to the total. It clamps to capacity, hides Dirt at exactly
	/// zero or scales it to the fill ratio, pushes SROptions values only when volume was added, and
	/// then checks the mission threshold.
	/// </summary>
	private void AddToShovel(float terrainVolume)
	{
		_currShovelTotalVolume += terrainVolume;
		if (_currShovelTotalVolume > _maxShovelVolume)
		{
			UnityEngine.Debug.Log("try add more... " + (_currShovelTotalVolume - _maxShovelVolume) + " : " + terrainVolume);
			_currShovelTotalVolume = _maxShovelVolume;
		}
		if ((bool)Dirt)
		{
			if (_currShovelTotalVolume == 0f)
			{
				Dirt.gameObject.SetActive(value: false);
			}
			if (_currShovelTotalVolume > 0f)
			{
				Dirt.gameObject.SetActive(value: true);
				float rel_volume = _currShovelTotalVolume / _maxShovelVolume;
				Dirt.SetDirtVolume(rel_volume);
			}
		}
		if (terrainVolume > 0f)
		{
			UpdateCheats();
		}
		SendGameplayEvent();
	}

	/// <summary>
	/// Above 80% fill, reports shovel full for loaders or excavators on every call while the load
	/// stays above, not just once.
	/// </summary>
	private void SendGameplayEvent()
	{
		if (_currShovelTotalVolume * _invmaxShovelVolume > 0.8f)
		{
			if (MyMachineController.Type == MachineType.Loader)
			{
				Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.LoaderShovelFull);
			}
			else if (MyMachineController.Type == MachineType.Excavator)
			{
				Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.ExcavatorShovelFull);
			}
		}
	}

	/// <summary>
	/// Attaches a digger only for DynamicTerrain, and only when none is attached or the touched
	/// object's name differs from the current one. It then locks Dirt and optionally disables the
	/// shovel collider.
	/// </summary>
	public override void OnTriggerEnter(Collider collider)
	{
		base.OnTriggerEnter(collider);
		if (!(collider.gameObject.tag == "DynamicTerrain") || (!(_goldDigger == null) && !(_goldDigger.name != collider.gameObject.name)))
		{
			return;
		}
		_goldDigger = collider.gameObject.GetComponent<GoldTerrainDigger>();
		_goldTCollider = _goldDigger.GetComponent<TerrainCollider>();
		if ((bool)Dirt)
		{
			Dirt.Locked = true;
		}
		if (DisableShovelColOnDigging && (bool)ShovelBoxCollider)
		{
			ShovelBoxCollider.enabled = false;
		}
	}

	private void Blades_TriggerStayEvent(Collider collider)
	{
		OnTriggerEnter(collider);
	}

	/// <summary>
	/// Leaving any DynamicTerrain object detaches the current digger.
	/// </summary>
	public override void OnTriggerExit(Collider collider)
	{
		base.OnTriggerExit(collider);
		if (!(_goldDigger == null) && collider.gameObject.tag == "DynamicTerrain")
		{
			DisableDigging();
		}
	}

	/// <summary>
	/// Reverses what OnTriggerEnter set up.
	/// </summary>
	private void DisableDigging()
	{
		if (_goldDigger != null)
		{
			_goldDigger = null;
			_goldTCollider = null;
		}
		if (DisableShovelColOnDigging && (bool)ShovelBoxCollider)
		{
			ShovelBoxCollider.enabled = true;
		}
		if ((bool)Dirt)
		{
			Dirt.Locked = false;
		}
	}

	public bool IsDigging()
	{
		return _goldDigger != null;
	}

	/// <summary>
	/// Reports fill and gold as percentages for the controlled machine only: 2 of 4 sends 50, and
	/// gold 0.5 in a total of 2 sends 25. An empty shovel sends gold 0 and avoids dividing by zero.
	/// </summary>
	private void UpdateCheats()
	{
		if ((bool)MyMachineController && MyMachineController.IsControlled() && SROptions.Current != null)
		{
			SROptions.Current.UpdateVolume(_currShovelTotalVolume * _invmaxShovelVolume * 100f);
			if (_currShovelTotalVolume > 0f)
			{
				SROptions.Current.UpdateGoldVolume(_currGold / _currShovelTotalVolume * 100f);
			}
			else
			{
				SROptions.Current.UpdateGoldVolume(0f);
			}
		}
	}

	/// <summary>
	/// Sets the load as a fraction of capacity (0.5 of 4 gives 2) and refreshes through
	/// AddToShovel; gold and magnetite are left unchanged.
	/// </summary>
	public void SetDirtVolume(float rel_volume)
	{
		_currShovelTotalVolume = rel_volume * _maxShovelVolume;
		AddToShovel(0f);
	}
}
