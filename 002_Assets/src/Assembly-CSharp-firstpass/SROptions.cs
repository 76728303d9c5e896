/*
 * Collects developer debug and cheat settings into one shared instance and exposes them as
 * properties and parameterless methods. Category, sort, range, increment, display-name and tooltip
 * attributes let an options panel list and edit them. Most setters store the value in a private
 * field and then raise an event with no argument, a bool, an int, or an EValueType tag plus a
 * boxed value; subscribed game code does the real work. A few members act on the scene directly
 * through Unity APIs: terrain drawing, vehicle and particle visibility, time scale and one object
 * looked up by name. Update* methods carry game values back into the fields and announce them
 * through PropertyChanged without raising the setter events.
 */
using VehiclePhysics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SaveSystem;
using UnityEngine;

/// <summary>
/// Holds the debug state. Panels and subscribers share only the static instance returned by
/// Current, so handlers attached to any other instance never see changes made through Current.
/// </summary>
public class SROptions
{
	/// <summary>
	/// Hover help text for a member. AttributeTargets.All lets it sit on methods and properties
	/// alike, and the text is kept in the public _tooltip field.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class TooltipAttribute : Attribute
	{
		public readonly string _tooltip;

		public TooltipAttribute(string tooltip)
		{
			_tooltip = tooltip;
		}
	}

	/// <summary>
	/// Declares the editable bounds of a numeric property for the panel. The setters in this class
	/// do not clamp, so a value assigned from code outside the range is stored as it is.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class NumberRangeAttribute : Attribute
	{
		public readonly double Max;

		public readonly double Min;

		public NumberRangeAttribute(double min, double max)
		{
			Min = min;
			Max = max;
		}
	}

	/// <summary>
	/// Step size the panel uses for a numeric property; for example Cash moves in steps of 20000
	/// and TerrianVolumeInShovel in steps of 25 across its 0 to 100 range.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class IncrementAttribute : Attribute
	{
		public readonly double Increment;

		public IncrementAttribute(double increment)
		{
			Increment = increment;
		}
	}

	/// <summary>
	/// Orders members inside a category, lower first. In "Collisions" ShowColliders is 1,
	/// ShowCollidersOnTerrain 2, ShowPhysicColliders 3 and ShowTriggerColliders 4, while ShowLODs
	/// and ShowOnlyActiveColliders both use 5.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
	public sealed class SortAttribute : Attribute
	{
		public readonly int SortPriority;

		public SortAttribute(int priority)
		{
			SortPriority = priority;
		}
	}

	/// <summary>
	/// Label shown in place of the member's own name, used on the shovel and smooth-height
	/// properties.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
	public sealed class DisplayNameAttribute : Attribute
	{
		public readonly string Name;

		public DisplayNameAttribute(string name)
		{
			Name = name;
		}
	}

	/// <summary>
	/// Tag sent as the first argument of OnValueChanged so one subscriber can switch on which value
	/// changed. Within this class only CASH, GOLD, SHOVELVOLUME, GOLDVOLUME, SEASON, HOUR and
	/// WEATHERSTATUS are sent. The boxed value is a float for CASH, GOLD, SHOVELVOLUME, GOLDVOLUME
	/// and HOUR and an int for SEASON and WEATHERSTATUS, so a handler must unbox with the matching
	/// type.
	/// </summary>
	public enum EValueType
	{
		CASH,
		GOLD,
		SHOVELVOLUME,
		GOLDVOLUME,
		RAINONMAP,
		SNOWONMAP,
		TEMPERATURE,
		SEASON,
		HOUR,
		WEATHERSTATUS,
		PROCEDURAL_TEXTURE_REBUILD_IN_ONE_TIME,
		PROCEDURAL_TEXTURES_REBUIILD_DELAY,
		CRITIAS_BIG,
		CRITIAS_MEDIUM,
		DirtLoadValue,
		DRAW_INSTANCED
	}

	/// <summary>
	/// Member order matters: the values 0 to 3 are the same integers stored in _WeatherIndex and
	/// assigned by UpdateWeatherStatus.
	/// </summary>
	public enum WeatherConditions
	{
		Clear,
		PartlyCloudy,
		Overcast,
		Storm
	}

	/// <summary>
	/// Created once during type initialisation and returned by Current.
	/// </summary>
	private static readonly SROptions _current = new SROptions();

	private int _currentObjective;

	private bool _toggleGodMode = true;

	private bool _Weather;

	private bool _makeMachinesFast;

	/// <summary>
	/// Multicast delegate behind OnValueChanged. It is null until a handler is added and goes back
	/// to null when the last one is removed.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action<SROptions.EValueType, object> m_OnValueChanged;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action<bool> m_OnToggleGodMode;

	private bool _goldCheat;

	private bool _timeStatic;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action<bool> m_OnWeatherTypeChange;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action<bool> m_OnTimeMoveChange;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action<bool> m_OnGoldInfoChange;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action<bool> m_OnFly;

	private bool _fly;

	/// <summary>
	/// Panel-side copy of the player's cash. No Update method refreshes it from the game, so the
	/// getter returns the last value set through Cash.
	/// </summary>
	private float _cash;

	private float _gold;

	/// <summary>
	/// Written both by the TerrianVolumeInShovel setter, which tells the game, and by UpdateVolume,
	/// which takes the game's value and only notifies the panel.
	/// </summary>
	private float _volumeShovel;

	/// <summary>
	/// Written by GoldInShovel going out to the game and by UpdateGoldVolume coming back in.
	/// </summary>
	private float _goldShovel;

	private bool _showCollisions;

	private bool _showCollisionsOnTerrain;

	private bool _showLODs;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action m_OnSetFullGoldShovel;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action m_OnResetMachine;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action m_OnRespawnMachine;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action m_OnRespawnPlayer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action m_OnTeleportToLot;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action m_OnShowCollisions;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action m_OnShowLODs;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action m_OnFillWater;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action m_OnSetAllMachinesOnPlace;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action m_OnUnscrew;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action m_RepairCheckAndRepair;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action m_OnShowDurability;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action m_OnSkipObjectve;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action m_ShowCollisionsOnTerrain;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action m_OnRangeChange;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action m_ShowSpawnMenu;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action m_OnSetMaxFuelEveryWhere;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action m_OnSetMaxFuelInMachine;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action m_OnSmoothHeightChanged;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action m_OnShowGoldMap;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action m_RandomizeTexturesOnTruck;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action<int> m_BreakObjectCheckAndRepairIn5Sec;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action<int> m_OnObjectiveStageChange;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action<bool> m_OnMachineTurbo;

	/// <summary>
	/// Defaults to 1 and pairs with _rangeMax; both feed OnRangeChange.
	/// </summary>
	private float _rangeMin = 1f;

	/// <summary>
	/// Default of 400 sits at the upper end of RangeMax's declared 0 to 400 range.
	/// </summary>
	private float _rangeMax = 400f;

	private bool _dynamicWeather;

	private float _snowOnMap;

	private float _rainOnMap;

	private bool _TurboMode;

	private float _Temperature;

	private float _Hour;

	/// <summary>
	/// Weather kept as an int and cast to WeatherConditions by Weather_Conditions, so 0 reads as
	/// Clear and 3 as Storm.
	/// </summary>
	private int _WeatherIndex;

	/// <summary>
	/// Cache for the object found by name in WeatherEnabled.
	/// </summary>
	private GameObject EG;

	private bool _SuperManMode;

	private bool _EnableScreenshot;

	private bool _showDurability;

	/// <summary>
	/// Holds 1 or 2 and is read through Season2.
	/// </summary>
	private int _Season = 1;

	private int _ProceduralTexturesRebuildInOneTime = 1;

	private float _ProceduralTextutreUpdateDelay = 1f;

	private ProceduralProcessorUsage _ProceduralTexturesProcessorUsage = ProceduralProcessorUsage.One;

	private float _LoadingRange = 0.5f;

	private bool _CritiasMedium = true;

	private bool _CritiasBig = true;

	private bool _InstanceShader = true;

	/// <summary>
	/// Starts at 0.3, inside SmoothTerrainMaxHeight's 0 to 3 range; _smoothHeightMin starts at 0.1,
	/// inside its 0 to 1 range.
	/// </summary>
	private float _smoothHeight = 0.3f;

	private float _smoothHeightMin = 0.1f;

	private bool _ShowTrees = true;

	private bool _DrawTerrain = true;

	private bool _ViewMachines = true;

	/// <summary>
	/// Snapshot of vehicle controllers taken when ViewMachines is turned off. Unity's
	/// FindObjectsOfType skips inactive objects, so the deactivated vehicles can be turned back on
	/// only through this stored array.
	/// </summary>
	private VPVehicleController[] _machines;

	/// <summary>
	/// Default terrain pixel error. It reaches the terrains only once TerrainPixelError is set.
	/// </summary>
	private int _TerrainPixelError = 5;

	private bool _ShowTerrain = true;

	private bool _showParticle = true;

	/// <summary>
	/// Particle systems that ShowParticle switched off, kept so they can be switched back on for
	/// the same reason as _machines.
	/// </summary>
	private List<ParticleSystem> allParticles = new List<ParticleSystem>();

	public static SROptions Current
	{
		get
		{
			// Shared instance used by the panel and by every subscriber.
			return _current;
		}
	}

	/// <summary>
	/// Raises the shared break event with code 2. It does nothing when no handler is attached.
	/// </summary>
	[SROptions.TooltipAttribute("Zepsuj we wszystkich przyczepkach")]
	[CategoryAttribute("Repair")]
	public void DestroyTrailers()
	{
		if (this.m_BreakObjectCheckAndRepairIn5Sec != null)
		{
			this.m_BreakObjectCheckAndRepairIn5Sec(2);
		}
	}

	/// <summary>
	/// Lock-free add/remove used by every event in this class. It reads the current delegate,
	/// builds a new combined or reduced delegate (delegates are immutable), and CompareExchange
	/// installs it only if the field still holds the snapshot. If another thread changed the field
	/// in between, the returned value differs and the loop retries with that newer value.
	/// </summary>
	public event Action<SROptions.EValueType, object> OnValueChanged
	{
		add
		{
			Action<SROptions.EValueType, object> action = this.m_OnValueChanged;
			Action<SROptions.EValueType, object> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnValueChanged, (Action<SROptions.EValueType, object>)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action<SROptions.EValueType, object> action = this.m_OnValueChanged;
			Action<SROptions.EValueType, object> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnValueChanged, (Action<SROptions.EValueType, object>)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Stores the flag before raising the parameterless event, so a handler learns the new state by
	/// reading ShowDurability.
	/// </summary>
	[SROptions.TooltipAttribute("Pokaż stopień zniszczenia wszystkich obiektów do naprawy")]
	[CategoryAttribute("Repair")]
	public bool ShowDurability
	{
		get
		{
			return this._showDurability;
		}
		set
		{
			this._showDurability = value;
			if (this.m_OnShowDurability != null)
			{
				this.m_OnShowDurability();
			}
		}
	}

	/// <summary>
	/// Raises RepairCheckAndRepair when a handler exists.
	/// </summary>
	[SROptions.TooltipAttribute("Napraw wszystkie obiekty")]
	[CategoryAttribute("Repair")]
	public void RepairAllObjectsNow()
	{
		if (this.m_RepairCheckAndRepair != null)
		{
			this.m_RepairCheckAndRepair();
		}
	}

	/// <summary>
	/// Wraps m_OnFly using the same compare-and-swap loop.
	/// </summary>
	public event Action<bool> OnFly
	{
		add
		{
			Action<bool> action = this.m_OnFly;
			Action<bool> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnFly, (Action<bool>)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action<bool> action = this.m_OnFly;
			Action<bool> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnFly, (Action<bool>)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Raised by SetMaxFuelInMachine.
	/// </summary>
	public event Action OnSetMaxFuelInMachine
	{
		add
		{
			Action action = this.m_OnSetMaxFuelInMachine;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnSetMaxFuelInMachine, (Action)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action action = this.m_OnSetMaxFuelInMachine;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnSetMaxFuelInMachine, (Action)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Raised by the CurrentObjective setter with the newly assigned stage number.
	/// </summary>
	public event Action<int> OnObjectiveStageChange
	{
		add
		{
			Action<int> action = this.m_OnObjectiveStageChange;
			Action<int> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnObjectiveStageChange, (Action<int>)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action<int> action = this.m_OnObjectiveStageChange;
			Action<int> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnObjectiveStageChange, (Action<int>)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Raised by the MachinesTurbo setter with the new flag.
	/// </summary>
	public event Action<bool> OnMachineTurbo
	{
		add
		{
			Action<bool> action = this.m_OnMachineTurbo;
			Action<bool> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnMachineTurbo, (Action<bool>)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action<bool> action = this.m_OnMachineTurbo;
			Action<bool> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnMachineTurbo, (Action<bool>)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Same store-then-notify pattern as ShowDurability; handlers of OnShowLODs read this property
	/// for the state.
	/// </summary>
	[CategoryAttribute("Collisions")]
	[SROptions.SortAttribute(5)]
	public bool ShowLODs
	{
		get
		{
			return this._showLODs;
		}
		set
		{
			this._showLODs = value;
			if (this.m_OnShowLODs != null)
			{
				this.m_OnShowLODs();
			}
		}
	}

	/// <summary>
	/// Raises OnShowCollisions after storing the flag.
	/// </summary>
	[SROptions.SortAttribute(1)]
	[CategoryAttribute("Collisions")]
	public bool ShowColliders
	{
		get
		{
			return this._showCollisions;
		}
		set
		{
			this._showCollisions = value;
			if (this.m_OnShowCollisions != null)
			{
				this.m_OnShowCollisions();
			}
		}
	}

	/// <summary>
	/// Raises m_ShowCollisionsOnTerrain, which is the field behind the event named
	/// OnShowCollisionsOnTerrain.
	/// </summary>
	[SROptions.SortAttribute(2)]
	[CategoryAttribute("Collisions")]
	public bool ShowCollidersOnTerrain
	{
		get
		{
			return this._showCollisionsOnTerrain;
		}
		set
		{
			this._showCollisionsOnTerrain = value;
			if (this.m_ShowCollisionsOnTerrain != null)
			{
				this.m_ShowCollisionsOnTerrain();
			}
		}
	}

	/// <summary>
	/// Plain auto-properties with no event; consumers have to read them when they need the value.
	/// Their starting values come from the constructor.
	/// </summary>
	[SROptions.SortAttribute(3)]
	[CategoryAttribute("Collisions")]
	public bool ShowPhysicColliders { get; set; }

	[SROptions.SortAttribute(4)]
	[CategoryAttribute("Collisions")]
	public bool ShowTriggerColliders { get; set; }

	[SROptions.SortAttribute(5)]
	[CategoryAttribute("Collisions")]
	public bool ShowOnlyActiveColliders { get; set; }

	/// <summary>
	/// The collider auto-properties have no initialisers, so their starting values are set here:
	/// all three start true. DigEverywhere is set to false, which is already a bool's default.
	/// </summary>
	public SROptions()
	{
		DigEverywhere = false;
		ShowOnlyActiveColliders = true;
		ShowPhysicColliders = true;
		ShowTriggerColliders = true;
	}

	/// <summary>
	/// Raised by ResetMachine.
	/// </summary>
	public event Action OnResetMachine
	{
		add
		{
			Action action = this.m_OnResetMachine;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnResetMachine, (Action)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action action = this.m_OnResetMachine;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnResetMachine, (Action)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Raised by RespawnMachine.
	/// </summary>
	public event Action OnRespawnMachine
	{
		add
		{
			Action action = this.m_OnRespawnMachine;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnRespawnMachine, (Action)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action action = this.m_OnRespawnMachine;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnRespawnMachine, (Action)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Wraps m_OnRespawnPlayer.
	/// </summary>
	public event Action OnRespawnPlayer
	{
		add
		{
			Action action = this.m_OnRespawnPlayer;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnRespawnPlayer, (Action)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action action = this.m_OnRespawnPlayer;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnRespawnPlayer, (Action)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Wraps m_OnTeleportToLot.
	/// </summary>
	public event Action OnTeleportToLot
	{
		add
		{
			Action action = this.m_OnTeleportToLot;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnTeleportToLot, (Action)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action action = this.m_OnTeleportToLot;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnTeleportToLot, (Action)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Raised by the ShowColliders setter.
	/// </summary>
	public event Action OnShowCollisions
	{
		add
		{
			Action action = this.m_OnShowCollisions;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnShowCollisions, (Action)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action action = this.m_OnShowCollisions;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnShowCollisions, (Action)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Raised by the ShowLODs setter.
	/// </summary>
	public event Action OnShowLODs
	{
		add
		{
			Action action = this.m_OnShowLODs;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnShowLODs, (Action)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action action = this.m_OnShowLODs;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnShowLODs, (Action)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Raised by FillWaterBigBowl.
	/// </summary>
	public event Action OnFillWater
	{
		add
		{
			Action action = this.m_OnFillWater;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnFillWater, (Action)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action action = this.m_OnFillWater;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnFillWater, (Action)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Raised by SetWashplantOnPlace, whose name differs from the event's.
	/// </summary>
	public event Action OnSetAllMachinesOnPlace
	{
		add
		{
			Action action = this.m_OnSetAllMachinesOnPlace;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnSetAllMachinesOnPlace, (Action)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action action = this.m_OnSetAllMachinesOnPlace;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnSetAllMachinesOnPlace, (Action)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Raised by UnscrewScrews.
	/// </summary>
	public event Action OnUnscrew
	{
		add
		{
			Action action = this.m_OnUnscrew;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnUnscrew, (Action)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action action = this.m_OnUnscrew;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnUnscrew, (Action)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Raised by RepairAllObjectsNow.
	/// </summary>
	public event Action RepairCheckAndRepair
	{
		add
		{
			Action action = this.m_RepairCheckAndRepair;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_RepairCheckAndRepair, (Action)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action action = this.m_RepairCheckAndRepair;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_RepairCheckAndRepair, (Action)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Raised by the ShowDurability setter.
	/// </summary>
	public event Action OnShowDurability
	{
		add
		{
			Action action = this.m_OnShowDurability;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnShowDurability, (Action)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action action = this.m_OnShowDurability;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnShowDurability, (Action)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Wraps m_OnSkipObjectve.
	/// </summary>
	public event Action OnSkipObjectve
	{
		add
		{
			Action action = this.m_OnSkipObjectve;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnSkipObjectve, (Action)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action action = this.m_OnSkipObjectve;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnSkipObjectve, (Action)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Backed by m_ShowCollisionsOnTerrain and raised by the ShowCollidersOnTerrain setter.
	/// </summary>
	public event Action OnShowCollisionsOnTerrain
	{
		add
		{
			Action action = this.m_ShowCollisionsOnTerrain;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_ShowCollisionsOnTerrain, (Action)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action action = this.m_ShowCollisionsOnTerrain;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_ShowCollisionsOnTerrain, (Action)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Raised by both RangeMin and RangeMax, so a handler cannot tell which one changed and should
	/// read both.
	/// </summary>
	public event Action OnRangeChange
	{
		add
		{
			Action action = this.m_OnRangeChange;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnRangeChange, (Action)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action action = this.m_OnRangeChange;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnRangeChange, (Action)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Backed by m_ShowSpawnMenu and raised by the ShowSpawnMenu method, which is why the event
	/// carries the Event suffix.
	/// </summary>
	public event Action ShowSpawnMenuEvent
	{
		add
		{
			Action action = this.m_ShowSpawnMenu;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_ShowSpawnMenu, (Action)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action action = this.m_ShowSpawnMenu;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_ShowSpawnMenu, (Action)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Raises ShowSpawnMenuEvent when a handler exists.
	/// </summary>
	[CategoryAttribute("General")]
	public void ShowSpawnMenu()
	{
		if (this.m_ShowSpawnMenu != null)
		{
			this.m_ShowSpawnMenu();
		}
	}

	/// <summary>
	/// Raised by SetMaxFuelEverywhere.
	/// </summary>
	public event Action OnSetMaxFuelEveryWhere
	{
		add
		{
			Action action = this.m_OnSetMaxFuelEveryWhere;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnSetMaxFuelEveryWhere, (Action)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action action = this.m_OnSetMaxFuelEveryWhere;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnSetMaxFuelEveryWhere, (Action)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Shared by SmoothTerrainMinHeight and SmoothTerrainMaxHeight; a handler reads both
	/// properties.
	/// </summary>
	public event Action OnSmoothHeightChanged
	{
		add
		{
			Action action = this.m_OnSmoothHeightChanged;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnSmoothHeightChanged, (Action)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action action = this.m_OnSmoothHeightChanged;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnSmoothHeightChanged, (Action)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Raises OnFillWater when a handler exists.
	/// </summary>
	[CategoryAttribute("General")]
	public void FillWaterBigBowl()
	{
		if (this.m_OnFillWater != null)
		{
			this.m_OnFillWater();
		}
	}

	/// <summary>
	/// Checks IsInstanced first, so the reload is skipped while no BalanceSheetManager instance
	/// exists.
	/// </summary>
	[CategoryAttribute("Player")]
	public void ReloadBalance()
	{
		if (Singleton<BalanceSheetManager>.IsInstanced())
		{
			Singleton<BalanceSheetManager>.Instance.ReloadValues();
		}
	}

	/// <summary>
	/// Maps the flag onto the two-season index. For example, setting true stores 2 and sends
	/// (SEASON, 2); setting false stores 1 and sends (SEASON, 1), with the value boxed as an int.
	/// </summary>
	[CategoryAttribute("General")]
	public bool Season2
	{
		get
		{
			return this._Season == 2;
		}
		set
		{
			this._Season = (!value) ? 1 : 2;
			this.m_OnValueChanged(SROptions.EValueType.SEASON, this._Season);
		}
	}

	/// <summary>
	/// Stores the flag and forwards the same value to OnMachineTurbo.
	/// </summary>
	[CategoryAttribute("General")]
	public bool MachinesTurbo
	{
		get
		{
			return this._makeMachinesFast;
		}
		set
		{
			this._makeMachinesFast = value;
			this.m_OnMachineTurbo(value);
		}
	}

	/// <summary>
	/// Percentage of the shovel filled with dirt, sent out as a float tagged SHOVELVOLUME.
	/// UpdateVolume is the reverse path from the game.
	/// </summary>
	[SROptions.DisplayNameAttribute("Dirt in shovel (%)")]
	[CategoryAttribute("Machines Current")]
	[SROptions.TooltipAttribute("Set dirt in shovel (percentrage)")]
	[SROptions.IncrementAttribute(25.0)]
	[SROptions.NumberRangeAttribute(0.0, 100.0)]
	public float TerrianVolumeInShovel
	{
		get
		{
			return this._volumeShovel;
		}
		set
		{
			this._volumeShovel = value;
			this.m_OnValueChanged(SROptions.EValueType.SHOVELVOLUME, this._volumeShovel);
		}
	}

	/// <summary>
	/// Both smooth-height setters raise one parameterless event. Sort values 2 here and 1 on the
	/// minimum put the minimum first in the panel.
	/// </summary>
	[SROptions.DisplayNameAttribute("Smooth Terrain Max Height")]
	[SROptions.SortAttribute(2)]
	[CategoryAttribute("Machines Current")]
	[SROptions.NumberRangeAttribute(0.0, 3.0)]
	[SROptions.IncrementAttribute(0.1)]
	[SROptions.TooltipAttribute("Smooth Terrain Height under vehicle")]
	public float SmoothTerrainMaxHeight
	{
		get
		{
			return this._smoothHeight;
		}
		set
		{
			this._smoothHeight = value;
			if (this.m_OnSmoothHeightChanged != null)
			{
				this.m_OnSmoothHeightChanged();
			}
		}
	}

	/// <summary>
	/// Lower bound paired with SmoothTerrainMaxHeight. The two are stored independently, with
	/// nothing here ordering them against each other.
	/// </summary>
	[CategoryAttribute("Machines Current")]
	[SROptions.NumberRangeAttribute(0.0, 1.0)]
	[SROptions.IncrementAttribute(0.05)]
	[SROptions.DisplayNameAttribute("Smooth Terrain Min Height")]
	[SROptions.SortAttribute(1)]
	[SROptions.TooltipAttribute("Smooth Terrain Height under vehicle")]
	public float SmoothTerrainMinHeight
	{
		get
		{
			return this._smoothHeightMin;
		}
		set
		{
			this._smoothHeightMin = value;
			if (this.m_OnSmoothHeightChanged != null)
			{
				this.m_OnSmoothHeightChanged();
			}
		}
	}

	/// <summary>
	/// Gold-to-dirt ratio in percent, sent as a float tagged GOLDVOLUME. UpdateGoldVolume brings
	/// game changes back.
	/// </summary>
	[CategoryAttribute("Machines Current")]
	[SROptions.NumberRangeAttribute(0.0, 100.0)]
	[SROptions.DisplayNameAttribute("Gold to dirt in shovel ratio(%)")]
	[SROptions.IncrementAttribute(10.0)]
	public float GoldInShovel
	{
		get
		{
			return this._goldShovel;
		}
		set
		{
			this._goldShovel = value;
			this.m_OnValueChanged(SROptions.EValueType.GOLDVOLUME, this._goldShovel);
		}
	}

	/// <summary>
	/// Polled flags for digging; setting them raises no event.
	/// </summary>
	[CategoryAttribute("Digging")]
	public bool DigEverywhere { get; set; }

	[CategoryAttribute("Digging")]
	public bool GoldEverywhere { get; set; }

	[CategoryAttribute("Digging")]
	public bool ShowGoldAreas { get; set; }

	/// <summary>
	/// Wraps m_OnSetFullGoldShovel.
	/// </summary>
	public event Action OnSetFullGoldShovel
	{
		add
		{
			Action action = this.m_OnSetFullGoldShovel;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnSetFullGoldShovel, (Action)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action action = this.m_OnSetFullGoldShovel;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnSetFullGoldShovel, (Action)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Raises OnSetAllMachinesOnPlace when a handler exists.
	/// </summary>
	[CategoryAttribute("General")]
	public void SetWashplantOnPlace()
	{
		if (this.m_OnSetAllMachinesOnPlace != null)
		{
			this.m_OnSetAllMachinesOnPlace();
		}
	}

	/// <summary>
	/// Lower density bound for digging. Changing it raises OnRangeChange, and the pair read by a
	/// handler is whatever was last set on each side.
	/// </summary>
	[CategoryAttribute("Digging")]
	[SROptions.IncrementAttribute(1.0)]
	[SROptions.NumberRangeAttribute(0.0, 100.0)]
	[Description("Range Min Density")]
	public float RangeMin
	{
		get
		{
			return this._rangeMin;
		}
		set
		{
			this._rangeMin = value;
			if (this.m_OnRangeChange != null)
			{
				this.m_OnRangeChange();
			}
		}
	}

	/// <summary>
	/// Upper density bound. Its default of 400 equals the top of its declared range, and it moves
	/// in steps of 2.
	/// </summary>
	[SROptions.NumberRangeAttribute(0.0, 400.0)]
	[SROptions.IncrementAttribute(2.0)]
	[CategoryAttribute("Digging")]
	[Description("Range Max Density")]
	public float RangeMax
	{
		get
		{
			return this._rangeMax;
		}
		set
		{
			this._rangeMax = value;
			if (this.m_OnRangeChange != null)
			{
				this.m_OnRangeChange();
			}
		}
	}

	/// <summary>
	/// Raised by the DynamicWeather setter with the new flag.
	/// </summary>
	public event Action<bool> OnWeatherTypeChange
	{
		add
		{
			Action<bool> action = this.m_OnWeatherTypeChange;
			Action<bool> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnWeatherTypeChange, (Action<bool>)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action<bool> action = this.m_OnWeatherTypeChange;
			Action<bool> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnWeatherTypeChange, (Action<bool>)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Stores the flag, then passes the same value to OnWeatherTypeChange.
	/// </summary>
	[Description("Dynamic Weather")]
	[CategoryAttribute("Weather")]
	public bool DynamicWeather
	{
		get
		{
			return this._dynamicWeather;
		}
		set
		{
			this._dynamicWeather = value;
			if (this.m_OnWeatherTypeChange != null)
			{
				this.m_OnWeatherTypeChange(value);
			}
		}
	}

	/// <summary>
	/// Raises the shared break event with code 0.
	/// </summary>
	[SROptions.TooltipAttribute("Destroy all after 5 seconds")]
	[CategoryAttribute("Repair")]
	public void DestroyAllObjectsIn5Seconds()
	{
		if (this.m_BreakObjectCheckAndRepairIn5Sec != null)
		{
			this.m_BreakObjectCheckAndRepairIn5Sec(0);
		}
	}

	/// <summary>
	/// Raises the shared break event with code 1.
	/// </summary>
	[SROptions.TooltipAttribute("Destroy all in current machine")]
	[CategoryAttribute("Repair")]
	public void DestroyObjectsInMachine()
	{
		if (this.m_BreakObjectCheckAndRepairIn5Sec != null)
		{
			this.m_BreakObjectCheckAndRepairIn5Sec(1);
		}
	}

	/// <summary>
	/// One event serves three panel methods, and the int tells the handler which one fired: 0 from
	/// DestroyAllObjectsIn5Seconds, 1 from DestroyObjectsInMachine, 2 from DestroyTrailers.
	/// </summary>
	public event Action<int> BreakObjectCheckAndRepairIn5Sec
	{
		add
		{
			Action<int> action = this.m_BreakObjectCheckAndRepairIn5Sec;
			Action<int> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_BreakObjectCheckAndRepairIn5Sec, (Action<int>)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action<int> action = this.m_BreakObjectCheckAndRepairIn5Sec;
			Action<int> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_BreakObjectCheckAndRepairIn5Sec, (Action<int>)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Raised by the TimeStatic setter with the stored flag.
	/// </summary>
	public event Action<bool> OnTimeMoveChange
	{
		add
		{
			Action<bool> action = this.m_OnTimeMoveChange;
			Action<bool> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnTimeMoveChange, (Action<bool>)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action<bool> action = this.m_OnTimeMoveChange;
			Action<bool> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnTimeMoveChange, (Action<bool>)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Raised by the ShowGoldCheat setter with the stored flag.
	/// </summary>
	public event Action<bool> OnGoldInfoChange
	{
		add
		{
			Action<bool> action = this.m_OnGoldInfoChange;
			Action<bool> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnGoldInfoChange, (Action<bool>)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action<bool> action = this.m_OnGoldInfoChange;
			Action<bool> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnGoldInfoChange, (Action<bool>)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Has no NumberRange, so the panel imposes no bound. The setter goes through ChangeValue,
	/// which skips the event when nobody is subscribed.
	/// </summary>
	[SROptions.IncrementAttribute(20000.0)]
	[CategoryAttribute("Player")]
	public float Cash
	{
		get
		{
			return this._cash;
		}
		set
		{
			this._cash = value;
			this.ChangeValue(SROptions.EValueType.CASH, this._cash);
		}
	}

	/// <summary>
	/// Same route as Cash, tagged GOLD, with the float boxed.
	/// </summary>
	[CategoryAttribute("Player")]
	public float Gold
	{
		get
		{
			return this._gold;
		}
		set
		{
			this._gold = value;
			this.ChangeValue(SROptions.EValueType.GOLD, this._gold);
		}
	}

	/// <summary>
	/// The stage number is stored even when no handler is attached, and it is passed to
	/// OnObjectiveStageChange otherwise.
	/// </summary>
	[CategoryAttribute("Mission")]
	public int CurrentObjective
	{
		get
		{
			return this._currentObjective;
		}
		set
		{
			this._currentObjective = value;
			if (this.m_OnObjectiveStageChange != null)
			{
				this.m_OnObjectiveStageChange(value);
			}
		}
	}

	/// <summary>
	/// Has no backing field: it reads and writes Unity's Time.timeScale directly, so it also shows
	/// values set by TurboMode. A value of 0 stops time-scaled updates.
	/// </summary>
	[SROptions.NumberRangeAttribute(0.0, 10000.0)]
	[SROptions.IncrementAttribute(0.1)]
	[CategoryAttribute("Time")]
	public float TimeScale
	{
		get
		{
			return Time.timeScale;
		}
		set
		{
			Time.timeScale = value;
		}
	}

	/// <summary>
	/// Polled flag; setting it raises no event.
	/// </summary>
	[CategoryAttribute("General")]
	public bool InfiniteWater { get; set; }

	/// <summary>
	/// Stores the flag, then passes the stored value to OnGoldInfoChange.
	/// </summary>
	[CategoryAttribute("General")]
	public bool ShowGoldCheat
	{
		get
		{
			return this._goldCheat;
		}
		set
		{
			this._goldCheat = value;
			if (this.m_OnGoldInfoChange != null)
			{
				this.m_OnGoldInfoChange(this._goldCheat);
			}
		}
	}

	/// <summary>
	/// Polled flag; setting it raises no event.
	/// </summary>
	[CategoryAttribute("General")]
	public bool InfinitePower { get; set; }

	/// <summary>
	/// Raises OnSetMaxFuelEveryWhere when a handler exists.
	/// </summary>
	[CategoryAttribute("General")]
	public void SetMaxFuelEverywhere()
	{
		if (this.m_OnSetMaxFuelEveryWhere != null)
		{
			this.m_OnSetMaxFuelEveryWhere();
		}
	}

	/// <summary>
	/// Raises OnSetMaxFuelInMachine when a handler exists.
	/// </summary>
	[CategoryAttribute("Machines Current")]
	public void SetMaxFuelInMachine()
	{
		if (this.m_OnSetMaxFuelInMachine != null)
		{
			this.m_OnSetMaxFuelInMachine();
		}
	}

	/// <summary>
	/// Raises OnUnscrew when a handler exists.
	/// </summary>
	[CategoryAttribute("Machines Current")]
	public void UnscrewScrews()
	{
		if (this.m_OnUnscrew != null)
		{
			this.m_OnUnscrew();
		}
	}

	/// <summary>
	/// Raises OnResetMachine when a handler exists.
	/// </summary>
	[SROptions.TooltipAttribute("Reset machine in current location")]
	[CategoryAttribute("Machines Current")]
	public void ResetMachine()
	{
		if (this.m_OnResetMachine != null)
		{
			this.m_OnResetMachine();
		}
	}

	/// <summary>
	/// Only stored, with no event; code that cares must read it.
	/// </summary>
	[CategoryAttribute("Player")]
	public bool SuperManMode
	{
		get
		{
			return this._SuperManMode;
		}
		set
		{
			this._SuperManMode = value;
		}
	}

	/// <summary>
	/// Raises OnRespawnMachine when a handler exists.
	/// </summary>
	[SROptions.TooltipAttribute("Reset machine to starting location")]
	[CategoryAttribute("Machines Current")]
	public void RespawnMachine()
	{
		if (this.m_OnRespawnMachine != null)
		{
			this.m_OnRespawnMachine();
		}
	}

	/// <summary>
	/// Wraps m_OnToggleGodMode.
	/// </summary>
	public event Action<bool> OnToggleGodMode
	{
		add
		{
			Action<bool> action = this.m_OnToggleGodMode;
			Action<bool> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnToggleGodMode, (Action<bool>)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action<bool> action = this.m_OnToggleGodMode;
			Action<bool> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnToggleGodMode, (Action<bool>)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Applied at the moment of setting to every active Terrain found. A terrain that becomes
	/// active later keeps its own drawHeightmap value.
	/// </summary>
	[CategoryAttribute("Rendering")]
	public bool DrawTerrain
	{
		get
		{
			return this._DrawTerrain;
		}
		set
		{
			this._DrawTerrain = value;
			Terrain[] array = UnityEngine.Object.FindObjectsOfType<Terrain>();
			foreach (Terrain terrain in array)
			{
				terrain.drawHeightmap = value;
			}
		}
	}

	/// <summary>
	/// Turning the flag off first snapshots all active vehicle controllers, then deactivates them.
	/// Turning it on reactivates that same snapshot rather than searching again, since inactive
	/// vehicles would no longer be found.
	/// </summary>
	[CategoryAttribute("Rendering")]
	public bool ViewMachines
	{
		get
		{
			return this._ViewMachines;
		}
		set
		{
			this._ViewMachines = value;
			if (!value)
			{
				this._machines = UnityEngine.Object.FindObjectsOfType<VPVehicleController>();
			}
			foreach (VPVehicleController vPVehicleController in this._machines)
			{
				vPVehicleController.gameObject.SetActive(value);
			}
		}
	}

	/// <summary>
	/// Pushes the value, converted to float, to every active Terrain's heightmapPixelError. Higher
	/// values let Unity use a coarser terrain mesh; for example 200 is far coarser than the default
	/// 5.
	/// </summary>
	[SROptions.NumberRangeAttribute(0.0, 200.0)]
	[CategoryAttribute("Rendering")]
	public int TerrainPixelError
	{
		get
		{
			return this._TerrainPixelError;
		}
		set
		{
			this._TerrainPixelError = value;
			Terrain[] array = UnityEngine.Object.FindObjectsOfType<Terrain>();
			foreach (Terrain terrain in array)
			{
				terrain.heightmapPixelError = (float)value;
			}
		}
	}

	/// <summary>
	/// Switching off clears the remembered list, then deactivates and records only the particle
	/// systems that are playing, leaving stopped ones alone. Switching on reactivates the recorded
	/// ones but keeps the list. For example, if 3 of 5 systems are playing when turned off, those 3
	/// are hidden and later restored.
	/// </summary>
	[CategoryAttribute("Rendering")]
	public bool ShowParticle
	{
		get
		{
			return this._showParticle;
		}
		set
		{
			this._showParticle = value;
			if (this._showParticle)
			{
				foreach (ParticleSystem particleSystem in this.allParticles)
				{
					particleSystem.gameObject.SetActive(true);
				}
			}
			else
			{
				this.allParticles.Clear();
				ParticleSystem[] array = UnityEngine.Object.FindObjectsOfType<ParticleSystem>();
				foreach (ParticleSystem particleSystem2 in array)
				{
					if (particleSystem2.isPlaying)
					{
						particleSystem2.gameObject.SetActive(false);
						this.allParticles.Add(particleSystem2);
					}
				}
			}
		}
	}

	/// <summary>
	/// FindObjectsOfTypeAll also returns inactive systems. Each one has emission disabled, its rate
	/// set to 0 and its object deactivated, and none is added to allParticles, so ShowParticle
	/// cannot bring them back.
	/// </summary>
	[CategoryAttribute("Rendering")]
	public void DestroyAllParticles()
	{
		ParticleSystem[] array = UnityEngine.Object.FindObjectsOfTypeAll(typeof(ParticleSystem)) as ParticleSystem[];
		for (int i = 0; i < array.Length; i++)
		{
			array[i].enableEmission = false;
			array[i].emissionRate = 0f;
			array[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Raises RandomizeTexturesOnTruck when a handler exists.
	/// </summary>
	[CategoryAttribute("Rendering")]
	public void RandomTextureOnPickup()
	{
		if (this.m_RandomizeTexturesOnTruck != null)
		{
			this.m_RandomizeTexturesOnTruck();
		}
	}

	/// <summary>
	/// Raised by ShowGoldMap.
	/// </summary>
	public event Action OnShowGoldMap
	{
		add
		{
			Action action = this.m_OnShowGoldMap;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnShowGoldMap, (Action)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action action = this.m_OnShowGoldMap;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_OnShowGoldMap, (Action)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Raised by RandomTextureOnPickup.
	/// </summary>
	public event Action RandomizeTexturesOnTruck
	{
		add
		{
			Action action = this.m_RandomizeTexturesOnTruck;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_RandomizeTexturesOnTruck, (Action)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action action = this.m_RandomizeTexturesOnTruck;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref this.m_RandomizeTexturesOnTruck, (Action)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	/// <summary>
	/// Raises OnShowGoldMap when a handler exists.
	/// </summary>
	[CategoryAttribute("Digging")]
	public void ShowGoldMap()
	{
		if (this.m_OnShowGoldMap != null)
		{
			this.m_OnShowGoldMap();
		}
	}

	/// <summary>
	/// Reverse path from the game: it writes the field directly instead of using the setter, so
	/// OnValueChanged does not echo the value back to the game. The name string must match the
	/// property exactly, including the spelling "Terrian".
	/// </summary>
	public void UpdateVolume(float value)
	{
		this._volumeShovel = value;
		this.OnPropertyChanged("TerrianVolumeInShovel");
	}

	/// <summary>
	/// Writes _Hour directly and announces "Hour", without raising the HOUR value event.
	/// </summary>
	public void UpdateHour(float hour)
	{
		this._Hour = hour;
		this.OnPropertyChanged("Hour");
	}

	/// <summary>
	/// Maps a weather name to the index that matches WeatherConditions; for example "Storm" gives
	/// 3. A null or unmatched string leaves the index unchanged, and PropertyChanged is still
	/// raised either way.
	/// </summary>
	public void UpdateWeatherStatus(string value)
	{
		if (value != null)
		{
			switch (value)
			{
				case "Clear":
					this._WeatherIndex = 0;
					break;
				case "PartlyCloudy":
					this._WeatherIndex = 1;
					break;
				case "Overcast":
					this._WeatherIndex = 2;
					break;
				case "Storm":
					this._WeatherIndex = 3;
					break;
			}
		}
		this.OnPropertyChanged("Weather_Conditions");
	}

	/// <summary>
	/// Writes _goldShovel directly and announces "GoldInShovel" without sending GOLDVOLUME back
	/// out.
	/// </summary>
	public void UpdateGoldVolume(float value)
	{
		this._goldShovel = value;
		this.OnPropertyChanged("GoldInShovel");
	}

	/// <summary>
	/// Null-checked raise of OnValueChanged, used by the Cash and Gold setters.
	/// </summary>
	private void ChangeValue(SROptions.EValueType vtype, object obj)
	{
		if (this.m_OnValueChanged != null)
		{
			this.m_OnValueChanged(vtype, obj);
		}
	}

	/// <summary>
	/// Lets the panel hear about values the game pushed in through the Update* methods. Handlers
	/// receive this instance and the property name.
	/// </summary>
	public event SROptionsPropertyChanged PropertyChanged
	{
		add
		{
			SROptionsPropertyChanged sROptionsPropertyChanged = this.m_PropertyChanged;
			SROptionsPropertyChanged sROptionsPropertyChanged2;
			do
			{
				sROptionsPropertyChanged2 = sROptionsPropertyChanged;
				sROptionsPropertyChanged = Interlocked.CompareExchange<SROptionsPropertyChanged>(ref this.m_PropertyChanged, (SROptionsPropertyChanged)Delegate.Combine(sROptionsPropertyChanged2, value), sROptionsPropertyChanged);
			}
			while (sROptionsPropertyChanged != sROptionsPropertyChanged2);
		}
		remove
		{
			SROptionsPropertyChanged sROptionsPropertyChanged = this.m_PropertyChanged;
			SROptionsPropertyChanged sROptionsPropertyChanged2;
			do
			{
				sROptionsPropertyChanged2 = sROptionsPropertyChanged;
				sROptionsPropertyChanged = Interlocked.CompareExchange<SROptionsPropertyChanged>(ref this.m_PropertyChanged, (SROptionsPropertyChanged)Delegate.Remove(sROptionsPropertyChanged2, value), sROptionsPropertyChanged);
			}
			while (sROptionsPropertyChanged != sROptionsPropertyChanged2);
		}
	}

	/// <summary>
	/// Backing delegate for PropertyChanged; it is null while nobody listens.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private SROptionsPropertyChanged m_PropertyChanged;

	/// <summary>
	/// Public, so other code can also ask the panel to refresh a property by name. It does nothing
	/// when no handler is attached.
	/// </summary>
	public void OnPropertyChanged(string propertyName)
	{
		if (this.m_PropertyChanged != null)
		{
			this.m_PropertyChanged(this, propertyName);
		}
	}

	/// <summary>
	/// Hour of day from 0 to 23 in whole steps, sent as a float tagged HOUR. UpdateHour is the way
	/// back in.
	/// </summary>
	[SROptions.IncrementAttribute(1.0)]
	[CategoryAttribute("Weather")]
	[SROptions.NumberRangeAttribute(0.0, 23.0)]
	public float Hour
	{
		get
		{
			return this._Hour;
		}
		set
		{
			this._Hour = value;
			if (this.m_OnValueChanged != null)
			{
				this.m_OnValueChanged(SROptions.EValueType.HOUR, this._Hour);
			}
		}
	}

	/// <summary>
	/// Sends the int index, not the enum value, with WEATHERSTATUS. For example, choosing Overcast
	/// stores and sends 2.
	/// </summary>
	[CategoryAttribute("Weather")]
	public SROptions.WeatherConditions Weather_Conditions
	{
		get
		{
			return (SROptions.WeatherConditions)this._WeatherIndex;
		}
		set
		{
			this._WeatherIndex = (int)value;
			if (this.m_OnValueChanged != null)
			{
				this.m_OnValueChanged(SROptions.EValueType.WEATHERSTATUS, this._WeatherIndex);
			}
		}
	}

	/// <summary>
	/// Overwrites Time.timeScale with 10 when on and 1 when off. Turning it off therefore resets to
	/// 1 rather than to any TimeScale value set earlier; for example 0.5, then turbo on, then off,
	/// ends at 1.
	/// </summary>
	[CategoryAttribute("Time")]
	public bool TurboMode
	{
		get
		{
			return this._TurboMode;
		}
		set
		{
			this._TurboMode = value;
			Time.timeScale = ((!this._TurboMode) ? 1f : 10f);
		}
	}

	/// <summary>
	/// Stores the flag, then passes it to OnTimeMoveChange.
	/// </summary>
	[CategoryAttribute("Time")]
	public bool TimeStatic
	{
		get
		{
			return this._timeStatic;
		}
		set
		{
			this._timeStatic = value;
			if (this.m_OnTimeMoveChange != null)
			{
				this.m_OnTimeMoveChange(this._timeStatic);
			}
		}
	}

	/// <summary>
	/// Looks up the object named "EG" once and caches it. GameObject.Find only returns active
	/// objects, so after it is deactivated a fresh lookup would not find it again; the cache is
	/// what lets the flag turn it back on.
	/// </summary>
	[CategoryAttribute("Weather")]
	public bool WeatherEnabled
	{
		get
		{
			return this._Weather;
		}
		set
		{
			this._Weather = value;
			if (this.EG == null)
			{
				this.EG = GameObject.Find("EG");
			}
			this.EG.SetActive(value);
		}
	}

	/// <summary>
	/// Only stored, with no event; screenshot code must read it.
	/// </summary>
	[CategoryAttribute("General")]
	public bool MakeScreenshotKeypadMinusButton
	{
		get
		{
			return this._EnableScreenshot;
		}
		set
		{
			this._EnableScreenshot = value;
		}
	}
}
