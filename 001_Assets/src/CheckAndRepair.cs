/*
 * Tracks the wear of one repairable part. Every change to CurrLifetime goes through
 * SetCurrLifetime, which sends mission events, recomputes Working, Warning or Destroyed against a
 * per-part random threshold, swaps the mesh and material when the state changes, and refreshes an
 * optional durability label. Debug options from SROptions can repair the part or break it after
 * five seconds. In detective mode the part's use prompt becomes a check action that tints it from
 * red to green by durability. ExitDetectiveMode restores what EnterDetectiveMode saved, so the two
 * calls must come in that order.
 */
using System;
using System.Collections;
using GoldDigger;
using UnityEngine;
using SaveSystem;
using System.Collections.Generic;

public class CheckAndRepair : MonoBehaviour, IPutBack, ISerializableComponent
{
	#region public parameters in editor
	public enum RepairType
	{
		ExcavatorBatter,
		DozerBattery,
		LoaderBattery,
		PickupBattery,

		ExcavatorFuelFilter,
		DozerFuelFilter,
		LoaderFuelFilter,
		PickupFuelFilter,

		ExcavatorCog,
		ExcavatorTooth,
		ExcavatorCaterpilars,

		MobileWashplantWheel,
		DoubleAxisTrailerWheel,
		SingleAxisTrailerWheel,
		FuelTankWheel,
		PickupWheel,

		TrommelChain,
		WaterPumpFilter,
		WaveTableJets,
		DredgeBucket,
		ExcavatorHydraulicHose,
		WashplantHydraulicHose,
		Other,
		ExcavatorCogOuter,
		DozerCaterpilars,
		TrailerWheel
	}
	public RepairType MyRepairType = RepairType.Other;
	public int Price = 10;
	public enum EWearConditions
	{
		EngineWorking,
		Driving,
		DrivingThroughHoles,
		NoFuel,
		Discharging,
		Digging,
		DirtWater,
		ArmMoving,
	}

	public EWearConditions WearingCondition;

	public enum EDestroyedType
	{
		Null,
		LeftTrack,
		Wheel_FL,
		Wheel_FR,
		Wheel_RL,
		Wheel_RR,
		EngineStop,
	}
	public EDestroyedType DestroyedType;
	public Mesh DestroyedMesh, RepairedMesh;
	public Material DestroyedMaterial, RepairedMaterial;
	public string Name;
	public string MyMachineNameLocalizationKey;
	internal string MyMachineName;
	/// <summary>
	/// Width of the warning band, as a fraction of durability, just above RandomDestructionAt.
	/// </summary>
	const float Warning = 0.1f;

	private float _speed;
	public float MaxLifetime = 36000;
	public float CurrLifetime = 36000;
	/// <summary>
	/// Durability fraction at which the part counts as destroyed; 0 means unset, and Awake replaces
	/// it with a drawn value.
	/// </summary>
	public float RandomDestructionAt = 0;
	public GameObject WhatDestroyed;
	public string WhatDestroyedComponentTypeName;

	public State MyState = State.Working;
	public State MyLastState = State.Working;

	public enum State
	{
		Working,Warning,Destroyed
	}
	#endregion
	/// <summary>
	/// MaxLifetime must be nonzero. For example, 9000 of 36000 reads 0.25, and setting 0.5 stores
	/// 18000 through SetCurrLifetime, which also updates the state.
	/// </summary>
	public float Durability
	{
		get
		{
			return CurrLifetime / MaxLifetime;
		}
		set
		{
			SetCurrLifetime(value * MaxLifetime);
		}
	}

	internal Component WhatDestroyedComponent;
	[HideInInspector]
	public bool IsDestroyed = false;
	[HideInInspector]
	public bool IsCloseToDestruction = false;
	[HideInInspector]
	public bool NoRepairGroup = false;
	public event Action<EDestroyedType> OnDestroyItem;
	public event Action OnFixed;
	private UseAction _myUseAction;
	private Renderer _myRenderer;
	private Color _oldColor;
	public bool SendEventOnDestroy = false;
	public bool SendEventOnRepair = false;
	public GameplayEvent DestroyGameplayEvent, RepairGameplayEvent;
	private bool _enableRepairOnExitDetective = false;
	private BoxCollider _myBoxCollider;
	private PromptLabel _oldlabel;
	private string _oldUseFunctionName;
	private int _oldLayer;
	private bool _oldBoxEnabled;
	public bool IsInPlace
	{
		get
		{
			if (gameObject)
			{
				return gameObject.activeSelf;
			}
			return false;
		}
	}
	private MeshFilter _myMeshFilter;
	public MachineController _myMachine;
	RepairHoldable _myRepairHoldable;
	private TextMesh _tooltiptextmesh;
	private Trailer _myTrailer;
	private void Awake()
	{
		_myMachine = GetComponentInParent<MachineController>();
		_myTrailer = GetComponentInParent<Trailer>();
		if (RandomDestructionAt == 0)
		{
			// Only a zero value is replaced, so a threshold set in the inspector is kept; Abs
			// keeps a drawn value non-negative.
			RandomDestructionAt = Mathf.Abs(Nrand.NextValue()/5f);
		}
		_myUseAction = GetComponent<UseAction>();
		_myRenderer = GetComponent<Renderer>();
		if (_myRenderer == null)
		{
			_myRenderer = GetComponentInChildren<Renderer>();
		}
		_oldColor = _myRenderer.material.color;
		_myBoxCollider = GetComponent<BoxCollider>();
		if (WhatDestroyed != null && !string.IsNullOrEmpty(WhatDestroyedComponentTypeName))
		{
			// The component is looked up by its type name string, so a name that matches nothing
			// leaves this null.
			WhatDestroyedComponent = WhatDestroyed.GetComponent(WhatDestroyedComponentTypeName);
		}

		_myMeshFilter = GetComponent<MeshFilter>();
		// Keeping the starting mesh and material as the repaired look lets SetMatAndMesh switch
		// back after the destroyed look has been shown.
		if (RepairedMesh == null && _myMeshFilter != null)
		{
			RepairedMesh = _myMeshFilter.mesh;
		}
		if (RepairedMaterial == null && _myRenderer != null && _myRenderer.material != null)
		{
			RepairedMaterial = _myRenderer.material;
		}
		_myRepairHoldable = GetComponent<RepairHoldable>();
		if (!string.IsNullOrEmpty(MyMachineNameLocalizationKey))
		{
			MyMachineName = new LocalizationKey(MyMachineNameLocalizationKey).GetLocalized();
		}
		else if (_myMachine)
		{
			DisplayParameters param = _myMachine.GetDisplayParameters();
			if (param!=null)
			{
				MyMachineName = param.MachineName;
			}
		}
	}

	private void OnDisable()
	{
		SROptions.Current.BreakObjectCheckAndRepairIn5Sec -= Current_BreakObjectCheckAndRepairIn5Sec;
		SROptions.Current.RepairCheckAndRepair -= Repair;
		SetState();
		SROptions.Current.OnShowDurability -= Current_OnShowDurability;
	}

	

	private void OnEnable()
	{
		SROptions.Current.BreakObjectCheckAndRepairIn5Sec += Current_BreakObjectCheckAndRepairIn5Sec;
		SROptions.Current.RepairCheckAndRepair += Repair;
		// Running SetState here makes the flags and visuals match the current lifetime as soon as
		// the part is enabled.
		SetState();
		SROptions.Current.OnShowDurability += Current_OnShowDurability;
	}


	/// <summary>
	/// Acts only when the cheat manager has a tooltip prefab. Turning the option on creates one
	/// label under this part, unless one already exists. Turning it off destroys the TextMesh and
	/// clears the reference, so the next toggle creates a fresh label.
	/// </summary>
	private void Current_OnShowDurability()
	{
		if (Singleton<CheatManager>.Instance.ToolTipPrefab)
		{
			if (SROptions.Current.ShowDurability)
			{
				if (_tooltiptextmesh)
				{
					return;
				}
				GameObject tooltiprnder = GameObject.Instantiate(Singleton<CheatManager>.Instance.ToolTipPrefab);
				tooltiprnder.transform.SetParent(transform);
				tooltiprnder.transform.localPosition = Vector3.zero;
				tooltiprnder.transform.rotation = Quaternion.identity;
				_tooltiptextmesh = tooltiprnder.GetComponent<TextMesh>();
				UpdateToolTip();
			}
			else
			{
				if (_tooltiptextmesh)
				{
					GameObject.Destroy(_tooltiptextmesh);
					_tooltiptextmesh = null;
				}
			}
		}
	}

	/// <summary>
	/// Type 0 breaks every part, 1 only parts on a machine the player currently controls, and 2
	/// only parts under a Trailer; other values are ignored.
	/// </summary>
	private void Current_BreakObjectCheckAndRepairIn5Sec(int type)
	{
		switch (type)
		{
			case 0:
				StartCoroutine(DestroyObjectIn5Sec());
				break;
			case 1:
				if (_myMachine && _myMachine.IsControlled())
				{
					StartCoroutine(DestroyObjectIn5Sec());
				}
				break;
			case 2:
				if (_myTrailer)
				{
					StartCoroutine(DestroyObjectIn5Sec());
				}
				break;
			default:
				break;
		}
	}

	public IEnumerator DestroyObjectIn5Sec()
	{
		yield return new WaitForSeconds(5f);
		// Subtracting the whole remaining lifetime drops durability to 0. With a threshold of 0 or
		// above, as Awake draws it, SetState then lands on Destroyed.
		UpdateDurability(CurrLifetime, WearingCondition);
	}


	private void CheckStart()
	{


	}

	public void Repair()
	{
		SetCurrLifetime(MaxLifetime);
	}
	private IEnumerator SetColor()
	{
		yield return new WaitForSeconds(0.5f);
		_myRenderer.material.color = _oldColor;
	}

	/// <summary>
	/// Subtracts deltaT with no lower clamp, so the lifetime can go negative and still reads as
	/// destroyed.
	/// </summary>
	public void UpdateDurability(float deltaT, EWearConditions reason)
	{
		SetCurrLifetime(CurrLifetime - deltaT);
	}

	private void UpdateToolTip()
	{
		if (_tooltiptextmesh)
		{
			_tooltiptextmesh.text = Durability.ToString("p1");
			_tooltiptextmesh.color = Color.Lerp(Color.red, Color.white, Durability);
		}
	}

	/// <summary>
	/// Example with RandomDestructionAt 0.05: durability 0.3 is above 0.15 and reads Working, 0.1
	/// reads Warning, and 0.03 reads Destroyed. A value exactly equal to either bound fails both
	/// strict tests and also reads Destroyed.
	/// </summary>
	private void SetState()
	{
		float durab = Durability;
		
		if (durab > RandomDestructionAt + Warning)
		{
			IsCloseToDestruction = false;
			IsDestroyed = false;
			// OnFixed is raised on every call that finds the part working, not only on a change
			// back to Working.
			if (OnFixed != null)
			{
				OnFixed(); 
			}
			MyState = State.Working;
		}
		else if (durab < RandomDestructionAt + Warning && durab > RandomDestructionAt)
		{
			IsCloseToDestruction = true;
			IsDestroyed = false;
			MyState = State.Warning;
		}
		else
		{
			IsCloseToDestruction = false;
			IsDestroyed = true;
			MyState = State.Destroyed;
		}
		// Mesh and material change only on a state transition, so frequent wear updates don't
		// reassign them.
		if (MyState != MyLastState)
		{
			SetMatAndMesh();
		}
		MyLastState = MyState;
	}

	/// <summary>
	/// Working and Warning both lie above the threshold and get the repaired look. Only durability
	/// strictly below the threshold gets the destroyed look, and a value exactly at it changes
	/// neither. Each swap is skipped when its asset or target is missing.
	/// </summary>
	private void SetMatAndMesh()
	{
		if (Durability > RandomDestructionAt)
		{
			if (_myMeshFilter != null)
			{
				_myMeshFilter.mesh = RepairedMesh;
			}
			if (_myRenderer && RepairedMaterial)
			{
				_myRenderer.material = RepairedMaterial;
			}
		}

		if (Durability < RandomDestructionAt)
		{
			if (DestroyedMesh && _myMeshFilter != null)
			{
				_myMeshFilter.mesh = DestroyedMesh;
			}
			if (DestroyedMaterial && _myRenderer)
			{
				_myRenderer.material = DestroyedMaterial;
			}
		}

	}

	private void SendGameplayEvent()
	{
		
		// Sends on every lifetime update while above 90% of the maximum (e.g. above 32400 of
		// 36000), not just on crossing. Only the loader battery and loader fuel filter send
		// anything.
		if (CurrLifetime > MaxLifetime * 0.9f)
		{
			if (MyRepairType == RepairType.LoaderBattery)
			{
				Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.BatteryAttachedLoader);
			}
			if (MyRepairType == RepairType.LoaderFuelFilter)
			{
				Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.LoaderFuelFilterRepair);
			}
		}
	}
	/// <summary>
	/// The value is stored first so that the event check, SetState and the tooltip all read it.
	/// </summary>
	internal void SetCurrLifetime(float currLifetime)
	{
		CurrLifetime = currLifetime;
		SendGameplayEvent();
		SetState();
		UpdateToolTip();
	}
		
	/// <summary>
	/// Needs a UseAction and a BoxCollider on this object. Entering twice without exiting would
	/// overwrite the saved values with the detective ones.
	/// </summary>
	internal void EnterDetectiveMode()
	{
		_oldlabel = _myUseAction.Label;
		_myUseAction.SetLabel(PromptLabel.Check);
		_oldUseFunctionName = _myUseAction.UseFunctionName;
		// This name matches CheckObject, so using the part in detective mode runs that method.
		_myUseAction.UseFunctionName = "CheckObject";
		_oldLayer = gameObject.layer;
		gameObject.layer = LayerMask.NameToLayer("Usable");
		_oldBoxEnabled = gameObject.GetComponent<BoxCollider>().enabled;
		gameObject.GetComponent<BoxCollider>().enabled = true;
	}
	internal void ExitDetectiveMode()
	{
		gameObject.layer = _oldLayer;
		gameObject.GetComponent<BoxCollider>().enabled = _oldBoxEnabled;
		_myUseAction.SetLabel(_oldlabel);
		_myUseAction.UseFunctionName = _oldUseFunctionName;
	}
	public void CheckObject()
	{
		gameObject.layer = LayerMask.NameToLayer("Default");
		gameObject.GetComponent<BoxCollider>().enabled = false;
		StartCoroutine(MakeChecked());
	}

	internal void OnCoverDetachEnd()
	{
		gameObject.layer = LayerMask.NameToLayer("Usable");
		if (_myBoxCollider)
		{
			_myBoxCollider.enabled = true;
		}
	}

	IEnumerator MakeChecked()
	{
		yield return new WaitForSeconds(0.3f);
		Color newColor;
		// Example: durability 0.75 gives t = 0.5 between yellow and green, and 0.25 gives t = 0.5
		// between red and yellow.
		float dur = CurrLifetime / MaxLifetime;
		if (dur>0.5f)
		{
			newColor = Color.Lerp(Color.yellow,Color.green,(dur-0.5f)*2f);
		}
		else
		{
			newColor = Color.Lerp(Color.red,Color.yellow,dur*2f);
		}
		_myRenderer.material.color = newColor;
		_enableRepairOnExitDetective = true;
	}

	/// <summary>
	/// Shows the localized name plus the destroyed suffix as a five-second hint. If DestroyedMesh
	/// is set, a MeshFilter is needed. Then raises OnDestroyItem with DestroyedType and,
	/// optionally, a mission event.
	/// </summary>
	public void Destroyed()
	{
		LocalizationKey k = new LocalizationKey(Name);
		string name = k.GetLocalized();
		name = name + " " + new LocalizationKey("UI_DESTROYED").GetLocalized();
		Singleton<HUD>.Instance.ShowHint(name,5f,string.Empty);
		if (DestroyedMesh)
		{
			_myMeshFilter.mesh = DestroyedMesh;
		}
		if (OnDestroyItem!=null)
		{
			OnDestroyItem(DestroyedType);
		}
		if (SendEventOnDestroy)
		{
			Singleton<MissionManager>.Instance.OnGameplayEvent(DestroyGameplayEvent);
		}
	}

	public void PutBack()
	{
		gameObject.layer = LayerMask.NameToLayer("Default");
		gameObject.GetComponent<BoxCollider>().enabled = false;
	}

	/// <summary>
	/// For parts without a repair group, detaching puts the machine and the player into repair
	/// mode; OnAttachEnd switches both back.
	/// </summary>
	private void OnDetachEnd()
	{
		if (NoRepairGroup && _myMachine != null)
		{
			_myMachine.SetReapair(true);
			Singleton<Player>.Instance.RepairMode = true;
			if (MyRepairType == RepairType.LoaderFuelFilter)
			{
				Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.LoaderFuelDetached);
			}

		}

	}
	private void OnAttachEnd()
	{
		if (NoRepairGroup && _myMachine != null)
		{
			_myMachine.SetReapair(false);
			Singleton<Player>.Instance.RepairMode = false;
		}
		// The repair event needs durability above 0.5, so reattaching a worn part does not count.
		if (SendEventOnRepair && Durability > 0.5f)
		{
			Singleton<MissionManager>.Instance.OnGameplayEvent(RepairGameplayEvent);
		}
	}

	/// <summary>
	/// Only the three lifetime values are written; states and flags are not.
	/// </summary>
	public System.Collections.Generic.List<XmlKey> Serialize()
	{
		List<XmlKey> res = new List<XmlKey>();
		res.Add(new XmlKey("CurrLifetime", CurrLifetime));
		res.Add(new XmlKey("MaxLifetime", MaxLifetime));
		res.Add(new XmlKey("RandomDestructionAt", RandomDestructionAt));
		return res;
	}

	public void AfterDeserialize()
	{
	}

	private void OnDestroy()
	{
		SROptions.Current.RepairCheckAndRepair -= Repair;
	}
}
