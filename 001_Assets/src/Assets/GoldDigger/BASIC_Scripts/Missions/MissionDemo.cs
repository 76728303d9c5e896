/*
 * Builds the demo mission's guided walkthrough. In Awake it resolves scene references, presets the
 * loader's fuel and filter state, fills a 64-slot marker table with scene objects, and then
 * appends objectives; most objectives point at a marker slot and wait for a gameplay event, a
 * pick-up or a flatbed load. The static ShouldRunDemo switch gates all of this setup. The
 * final-message objective is kept in Last so that ApplyStage can record the time when that stage
 * is reached. The destroy and quit handlers read the current objective's text key from
 * Objectives[Stage] behind bounds and null checks, and a coroutine moves to the next stage after a
 * one-second wait.
 */
using UnityEngine;
using System.Collections;
using GoldDigger;

/// <summary>
/// Everything is set up in Awake through the Markers, Objectives, Stage and Add/GoTo members
/// inherited from Mission. The objectives only exist after this component has woken with
/// ShouldRunDemo still true.
/// </summary>
public class MissionDemo : Mission
{
	/// <summary>
	/// This is static, so one value is shared by every instance and lasts across scene loads in the
	/// same run. Awake reads it once, so it must be set before this component wakes. OnDestroy and
	/// OnApplicationQuit also read it to choose the "MissionDemo" or "FreeMode" label.
	/// </summary>
	public static bool ShouldRunDemo = true;

	/// <summary>
	/// These are scene references assigned in the Inspector. Apart from FuelTank, Awake
	/// dereferences them without null checks, so an empty slot throws a NullReferenceException
	/// partway through Awake and leaves the objective list half built.
	/// </summary>
	public Pickup MyPickup;
	public GameObject Allotment1Marker;

	public MobileWashplant MyMobileWashplant;
	public PutItemMarker MobileWashplantPlace;

	public GameObject PowerGenerator;
	public GameObject WaterStation;

	public Koparka MyExcavator;
	public MagnetiteSeparator MyMagnetiteSeparator;

	public GoldPan MyGoldPan;
	public PanningSystem MyPanningSystem;

	public GameObject WarehouseMarker;
	/// <summary>
	/// FuelTank may be left empty here, because Awake falls back to FuelTankQuest.questinstance and
	/// then to a scene search.
	/// </summary>
	public FuelTankQuest FuelTank;
	public PutItemMarker FuelTankPlace;

	public Ladowarka MyLoader;
	public Transform DirtToLoaderPlace;

	public Marker Town;
	public Marker Smith;
	public Marker TentRiverMarker;
	public GameObject FactoryMarker;
	public GameObject TentMarker;

	public GameObject PowerRopeFat;
	public GameObject WaterRopeFat;
	public GameObject WaterRopeThin1;
	public GameObject WaterRopeThin2;
	public GameObject Bucket1;
	public GameObject Bucket2;
	public GameObject Bucket3;
	public GameObject PowerRopeThin;
	/// <summary>
	/// This bucket is used twice: as the object behind marker slot 61 and as the target of the
	/// matching pick objective.
	/// </summary>
	public Bucket BucketWithGold;
	public GameObject NearMobileWashplant;
	public PutItemMarker MobileGeneratorPlace;
	public PutItemMarker MagnetiteSeparatorPlace;
	public GameObject  MyWaterFilter;
	public Marker NearWater;
	public PutItemMarker NearWaterWaterStationPlace;
	public GameObject WaterRopeInWater;
	public Marker NearFuelTank;
	/// <summary>
	/// Only SteelRope1 is read, through its FixedObject, which becomes marker slot 51 and the pick
	/// target for the first hook step.
	/// </summary>
	public Hook_Rope SteelRope1;
	public Hook_Rope SteelRope2;
	public Hook_Rope SteelRope3;
	public Hook_Rope SteelRope4;
	/// <summary>
	/// The filter's own GameObject is both marker slot 59 and the object the player must pick
	/// during the loader filter chapter.
	/// </summary>
	public CheckAndRepair FuelFilter;
	public GameObject BLACKSMITH_PROPS;
	/// <summary>
	/// This holds the objective returned by the last AddSimpleObjective call in Awake, so that
	/// ApplyStage can compare each stage with Last.Stage.
	/// </summary>
	public Objective Last;
	/// <summary>
	/// Set to Time.time when the Last objective's stage is applied, and left at zero until then.
	/// </summary>
	float _timeFromLast;

	/// <summary>
	/// Unity runs this when it creates the component, before Awake, so Number is already M_Demo
	/// when the setup code runs.
	/// </summary>
	public MissionDemo ()
	{
		this.Number = MissionNumber.M_Demo;
	}

	/// <summary>
	/// Resolves a child by path under root for use as a marker. Because of the fallback it never
	/// returns null for a non-null root, but a path that is wrong or renamed silently puts the
	/// marker on the parent object.
	/// </summary>
	GameObject GetChildSafe (Transform root, string path)
	{
		// Transform.Find accepts slash-separated paths and walks them level by level. For example,
		// "Colliders/BedTrigger" looks for a child named BedTrigger under a child named Colliders.
		Transform t = root.Find(path);
		if(t)
			return t.gameObject;
		return root.gameObject; //Will cause broken markers sometimes, but its better then null.Name errors...
	}

	void Awake ()
	{
		// Returning here skips all setup: Markers is never allocated and no objectives are added,
		// and disabling the component stops its Unity update callbacks.
		if(!ShouldRunDemo)
		{
			enabled = false;
			return;
		}
		// There are 64 slots, so indexes 0 to 63 are valid, and slot 63 is the highest one filled
		// below. The slot numbers are not assigned in play order, and some slots are reused by
		// several chapters. Objectives given -1 use no slot at all.
		Markers = new GameObject[64];
		// FuelTank is resolved in three steps: the Inspector field, then the static questinstance,
		// then FindObjectOfType. If all three come up empty, the next line throws.
		if (FuelTank == null) {
			FuelTank = FuelTankQuest.questinstance;
			if (!FuelTank)
				FuelTank = FindObjectOfType<FuelTankQuest> ();
		}
		FuelTank.MyExcavator = MyExcavator;// links the fuel tank to the excavator shovel
		// Presets the loader's tank to 0.21. The later FillUpLoader objective acts on this loader.
		MyLoader.Fuel.TankPct = 0.21f;
		// GetComponentsInChildren also returns a component on the loader itself, and by default it
		// skips inactive children. Only the components whose type is LoaderFuelFilter get the 0.01
		// lifetime that the LoaderFuelFilterRepair step later acts on.
		CheckAndRepair[] freds = MyLoader.GetComponentsInChildren<CheckAndRepair> ();
		foreach (CheckAndRepair ch in freds) {
			if (ch.MyRepairType == CheckAndRepair.RepairType.LoaderFuelFilter) {
				ch.SetCurrLifetime(0.01f);
			}
		}

		// Slot 0 is the pickup's own "Marker" child. It is reused every time the player is sent
		// back into the pickup.
		Markers[0] = GetChildSafe (MyPickup.gameObject.transform,"Marker");
		// Each chapter opens with a DelayOnly step that carries a MESSAGE key. The steps that
		// follow pass null for the message and give only an objective key, plus the event that
		// completes them.
		AddSimpleObjective (0,"MISSION_DEMO_MESSAGE_01_ARRIVE", "MISSION_DEMO_OBJECTIVE_01_ARRIVE", MachineType.Any, GameplayEvent.DelayOnly, 0.1f);

		AddSimpleObjective (0, null, "MISSION_DEMO_OBJECTIVE_01_PICKUP", MachineType.Any, GameplayEvent.EnterPickup, 0.1f);
		AddSimpleObjective (0, null, "MISSION_DEMO_OBJECTIVE_01_PICKUP_B", MachineType.Any, GameplayEvent.PickupEngineStarted, 0.1f);

		// The factory slot is filled here but not used until the town chapter near the end, where
		// it marks the first leg of the drive.
		Markers[21] = FactoryMarker;

		Markers[1] = Allotment1Marker;
		AddSimpleObjective (1, null, "MISSION_DEMO_OBJECTIVE_01_ARRIVE_B", MachineType.Any, GameplayEvent.EnterMarker, 0.1f);
		
		// Slot 33, near the water, is used here for the first panning trip and again later with
		// MachineType.Pickup when the water station is driven there.
		Markers[33] = NearWater.gameObject;
		AddSimpleObjective (33, "MISSION_DEMO_MESSAGE_01_PAN", "MISSION_DEMO_OBJECTIVE_01_PAN", MachineType.Any, GameplayEvent.DelayOnly, 0.1f);
		AddSimpleObjective (33, null, "MISSION_DEMO_OBJECTIVE_01_PAN_1", MachineType.Any, GameplayEvent.EnterMarker, 0.1f);

		// Slot 12, the panning system marker, is shared by both panning passes: the StartPanning,
		// WaterInPan, WaterOutOfPan and ChangeToGolden steps here and the same steps in chapter
		// 10.
		Markers[12] = GetChildSafe (MyPanningSystem.transform, "Marker");
		AddPickObjective (12, null, "MISSION_DEMO_OBJECTIVE_01_PAN_3_1", MyPanningSystem.gameObject, 1);

		// Slot 36 is reused later for the RopeInWater step, when the water station's hose goes
		// into the water.
		Markers[36] = WaterRopeInWater;
		AddSimpleObjective (36, null, "MISSION_DEMO_OBJECTIVE_01_PAN_3_2", MachineType.Any, GameplayEvent.WaterInPanningSystem, 0.1f);

		Markers[63] = TentRiverMarker.gameObject;
		AddSimpleObjective (63, null, "MISSION_DEMO_OBJECTIVE_01_PAN_3_3", MachineType.Any, GameplayEvent.EnterMarker, 0.1f);

		// Markers[61] is filled first so that the next call can pass that same object as the pick
		// target.
		Markers[61] = BucketWithGold.gameObject;
		AddPickObjective (61, null, "MISSION_DEMO_OBJECTIVE_01_PAN_2", Markers[61], 1);

		// Slot 11, the gold pan marker, is reused in both gold-taking sequences and in the second
		// pan fill.
		Markers[11] = GetChildSafe (MyGoldPan.transform, "Marker");
		AddSimpleObjective (11, null, "MISSION_DEMO_OBJECTIVE_01_PAN_3", MachineType.Any, GameplayEvent.GoldPanFilled, 0.1f);
		AddPickObjective (11, null, "MISSION_DEMO_OBJECTIVE_01_PAN_4", MyGoldPan.gameObject, 1);

		AddSimpleObjective (12, null, "MISSION_DEMO_OBJECTIVE_01_PAN_5", MachineType.Any, GameplayEvent.StartPanning, 0.1f);
		AddSimpleObjective (12, null, "MISSION_DEMO_OBJECTIVE_01_PAN_6", MachineType.Any, GameplayEvent.WaterInPan, 0.1f);
		AddSimpleObjective (12, null, "MISSION_DEMO_OBJECTIVE_01_PAN_7", MachineType.Any, GameplayEvent.WaterOutOfPan, 0.1f);
		AddSimpleObjective (12, null, "MISSION_DEMO_OBJECTIVE_01_PAN_8", MachineType.Any, GameplayEvent.ChangeToGolden, 0.1f);

		AddSimpleObjective (11, null, "MISSION_DEMO_OBJECTIVE_01_PAN_10", MachineType.Any, GameplayEvent.StartTakeGold, 0.1f);
		AddSimpleObjective (11, null, "MISSION_DEMO_OBJECTIVE_01_PAN_11", MachineType.Any, GameplayEvent.TakeGold, 0.1f);
		AddSimpleObjective (11, null, "MISSION_DEMO_OBJECTIVE_01_PAN_12", MachineType.Any, GameplayEvent.EndTakeGold, 0.1f);

		// Slot 2 is the mobile washplant's "Anchor" child. It marks the steps that hitch the plant
		// to the pickup and, further down, the step that unhitches it.
		Markers[2] = GetChildSafe (MyMobileWashplant.transform, "Anchor");
		AddSimpleObjective (2, "MISSION_DEMO_MESSAGE_02_MOBILE_WASHPLANT", "MISSION_DEMO_OBJECTIVE_02_MOBILE_WASHPLANT", MachineType.Any, GameplayEvent.DelayOnly, 0.1f);

		AddSimpleObjective (2, null, "MISSION_DEMO_OBJECTIVE_02_MOBILE_WASHPLANT_A", MachineType.Any, GameplayEvent.PickupInTrailerRange, 0.1f);
		AddSimpleObjective (2, null, "MISSION_DEMO_OBJECTIVE_02_MOBILE_WASHPLANT_B", MachineType.Any, GameplayEvent.ExitPickup, 0.1f);
		AddSimpleObjective (2, null, "MISSION_DEMO_OBJECTIVE_02_MOBILE_WASHPLANT_C", MachineType.Any, GameplayEvent.MobileWashPlantConnectedToPickup, 0.1f);

		Markers[3] = MobileWashplantPlace.gameObject;
		AddSimpleObjective (3, "MISSION_DEMO_MESSAGE_03_MOBILE_WASHPLANT_SETUP", "MISSION_DEMO_OBJECTIVE_03_MOBILE_WASHPLANT_SETUP", MachineType.Any, GameplayEvent.DelayOnly, 0.1f);
		AddSimpleObjective (3, null, "MISSION_DEMO_OBJECTIVE_03_MOBILE_WASHPLANT_SETUP_1", MachineType.Any, GameplayEvent.EnterPutItemMarker, 0.1f);
		AddSimpleObjective (2, null, "MISSION_DEMO_OBJECTIVE_03_MOBILE_WASHPLANT_SETUP_2", MachineType.Any, GameplayEvent.MobileWashPlantDisconnected, 0.1f);


		// The generator chapter mixes several slots. Slot 4 is the generator marker, slot 22 the
		// tent marker, slot 23 the pickup bed trigger that every flatbed objective targets, and
		// slots 24 and 25 the items to load.
		Markers[4] = GetChildSafe (PowerGenerator.transform, "Marker");
		AddSimpleObjective (4, "MISSION_DEMO_MESSAGE_04_MOBILE_GENERATOR", "MISSION_DEMO_OBJECTIVE_04_MOBILE_GENERATOR", MachineType.Any, GameplayEvent.DelayOnly, 0.1f);
		// This EnterPickup step at slot 0 with the WATER_17 text is repeated before each driving
		// leg, so the player is sent back into the pickup every time.
		AddSimpleObjective (0, null, "MISSION_DEMO_OBJECTIVE_06_WATER_17", MachineType.Any, GameplayEvent.EnterPickup, 0.1f);
		Markers[22] = TentMarker;
		AddSimpleObjective (22, null, "MISSION_DEMO_OBJECTIVE_04_MOBILE_GENERATOR_1", MachineType.Any, GameplayEvent.EnterMarker, 0.1f);
		AddSimpleObjective (4, null, "MISSION_DEMO_OBJECTIVE_04_MOBILE_GENERATOR_2", MachineType.Any, GameplayEvent.PowerGeneratorPicked, 0.1f);
		// Every AddFlatbedObjective in this method uses slot 23, this bed trigger. If the
		// "Colliders/BedTrigger" path breaks, all of them mark the pickup root instead.
		Markers[23] = GetChildSafe (MyPickup.gameObject.transform, "Colliders/BedTrigger");
		AddFlatbedObjective (23, null, "MISSION_DEMO_OBJECTIVE_04_MOBILE_GENERATOR_3", PowerGenerator, 1);
		// The marker is the rope's RopeTrommel object, and the same object is the pick and flatbed
		// target. If the RopeType2 component is missing, GetComponent returns null and this line
		// throws.
		Markers[24] = PowerRopeFat.GetComponent<RopeType2> ().RopeTrommel.gameObject;
		AddPickObjective (24, null, "MISSION_DEMO_OBJECTIVE_04_MOBILE_GENERATOR_4", Markers[24], 1);
		AddFlatbedObjective (23, null, "MISSION_DEMO_OBJECTIVE_04_MOBILE_GENERATOR_5", Markers[24], 1);
		Markers[25] = Bucket1;
		AddPickObjective (25, null, "MISSION_DEMO_OBJECTIVE_04_MOBILE_GENERATOR_6", Bucket1, 1);
		AddFlatbedObjective (23, null, "MISSION_DEMO_OBJECTIVE_04_MOBILE_GENERATOR_7", Bucket1, 1);

		AddSimpleObjective (0, null, "MISSION_DEMO_OBJECTIVE_06_WATER_17", MachineType.Any, GameplayEvent.EnterPickup, 0.1f);
		Markers[26] = NearMobileWashplant;
		AddSimpleObjective (26, null, "MISSION_DEMO_OBJECTIVE_04_MOBILE_GENERATOR_8", MachineType.Any, GameplayEvent.EnterMarker, 0.1f);
		Markers[27] = MobileGeneratorPlace.gameObject;
		AddSimpleObjective (27, null, "MISSION_DEMO_OBJECTIVE_04_MOBILE_GENERATOR_9", MachineType.Any, GameplayEvent.EnterPutItemMarker, 0.1f);
		// The "BigFemaleSocket" child of the washplant marks where the generator's cable must
		// connect.
		Markers[28] = GetChildSafe (MyMobileWashplant.transform, "BigFemaleSocket");
		AddSimpleObjective (28, null, "MISSION_DEMO_OBJECTIVE_04_MOBILE_GENERATOR_10", MachineType.Any, GameplayEvent.GeneratorConnectedToWashplant, 0.1f);
		
		Markers[29] = GetChildSafe (PowerGenerator.transform, "on_off_switch");
		AddSimpleObjective (29, null, "MISSION_DEMO_OBJECTIVE_04_MOBILE_GENERATOR_11", MachineType.Any, GameplayEvent.MobilePowerStationOn, 0.1f);
		
		// Slot 5 is the washplant bucket mount. It is reused for disconnecting the bucket and
		// reconnecting it during the magnetite separator chapter.
		Markers[5] = GetChildSafe (MyMobileWashplant.transform, "Bucket_1/Marker");
		// This chapter opens on slot 25, which is Bucket1 itself, rather than on slot 5, because
		// the player first has to pick the bucket up.
		AddSimpleObjective (25, "MISSION_DEMO_MESSAGE_05_BUCKET", "MISSION_DEMO_OBJECTIVE_05_BUCKET", MachineType.Any, GameplayEvent.DelayOnly, 0.1f);
		AddSimpleObjective (25, null, "MISSION_DEMO_OBJECTIVE_05_BUCKET_1", MachineType.Any, GameplayEvent.BuckedPicked, 0.1f);
		AddSimpleObjective ( 5, null, "MISSION_DEMO_OBJECTIVE_05_BUCKET_2", MachineType.Any, GameplayEvent.BuckedConnectedToWashplant, 0.1f);
		
		// Slot 6 is the water station's marker and is used for picking it up. The chapter message
		// itself points at the tent slot 22.
		Markers[6] = GetChildSafe (WaterStation.transform, "Marker");
		AddSimpleObjective (22, "MISSION_DEMO_MESSAGE_06_WATER", "MISSION_DEMO_OBJECTIVE_06_WATER", MachineType.Any, GameplayEvent.DelayOnly, 0.1f);
		AddSimpleObjective (0, null, "MISSION_DEMO_OBJECTIVE_06_WATER_17", MachineType.Any, GameplayEvent.EnterPickup, 0.1f);
		AddSimpleObjective (22, null, "MISSION_DEMO_OBJECTIVE_06_WATER_1", MachineType.Any, GameplayEvent.EnterMarker, 0.1f);
		AddPickObjective (6, null, "MISSION_DEMO_OBJECTIVE_06_WATER_2", WaterStation, 1);
		AddFlatbedObjective (23, null, "MISSION_DEMO_OBJECTIVE_06_WATER_3", WaterStation, 1);
		Markers[30] = WaterRopeFat.GetComponent<RopeType2> ().RopeTrommel.gameObject;
		AddPickObjective (30, null, "MISSION_DEMO_OBJECTIVE_06_WATER_4", Markers[30], 1);
		AddFlatbedObjective (23, null, "MISSION_DEMO_OBJECTIVE_06_WATER_5", Markers[30], 1);
		Markers[31] = WaterRopeThin1.GetComponent<RopeType2> ().RopeTrommel.gameObject;
		AddPickObjective (31, null, "MISSION_DEMO_OBJECTIVE_06_WATER_6", Markers[31], 1);
		AddFlatbedObjective (23, null, "MISSION_DEMO_OBJECTIVE_06_WATER_7", Markers[31], 1);
		Markers[32] = MyWaterFilter;
		AddPickObjective (32, null, "MISSION_DEMO_OBJECTIVE_06_WATER_8", MyWaterFilter, 1);
		AddFlatbedObjective (23, null, "MISSION_DEMO_OBJECTIVE_06_WATER_9", MyWaterFilter, 1);

		AddSimpleObjective (0, null, "MISSION_DEMO_OBJECTIVE_06_WATER_17", MachineType.Any, GameplayEvent.EnterPickup, 0.1f);
		// Passes MachineType.Pickup instead of Any for this drive to the water, and does the same
		// for the later drive-back steps at slots 26, 22, 21, 19 and 62.
		AddSimpleObjective (33, null, "MISSION_DEMO_OBJECTIVE_06_WATER_10", MachineType.Pickup, GameplayEvent.EnterMarker, 0.1f);
		Markers[34] = NearWaterWaterStationPlace.gameObject;
		AddSimpleObjective (34, null, "MISSION_DEMO_OBJECTIVE_06_WATER_11", MachineType.Any, GameplayEvent.EnterPutItemMarker, 0.1f);
		// The water filter is picked a second time at the water site, after being unloaded from
		// the bed, before the WaterFilterIn step.
		AddPickObjective (32, null, "MISSION_DEMO_OBJECTIVE_06_WATER_11b", MyWaterFilter, 1);
		// The WaterFilterIn step is marked on slot 30, the fat water rope's drum, rather than on
		// the filter.
		AddSimpleObjective (30, null, "MISSION_DEMO_OBJECTIVE_06_WATER_12", MachineType.Any, GameplayEvent.WaterFilterIn, 0.1f);
		Markers[35] = GetChildSafe (WaterStation.transform, "WaterBigSocketIn");
		AddSimpleObjective (35, null, "MISSION_DEMO_OBJECTIVE_06_WATER_13", MachineType.Any, GameplayEvent.WaterRopeIn, 0.1f);
		AddSimpleObjective (36, null, "MISSION_DEMO_OBJECTIVE_06_WATER_14", MachineType.Any, GameplayEvent.RopeInWater, 0.1f);
		Markers[37] = GetChildSafe (MyMobileWashplant.transform, "WaterSmallSocket");
		AddSimpleObjective (37, null, "MISSION_DEMO_OBJECTIVE_06_WATER_15",MachineType.Any, GameplayEvent.WaterStationConnectedToWahPlant , 0.1f);
		Markers[38] = GetChildSafe (WaterStation.transform, "Water_Pump/Handle");
		AddSimpleObjective (38, null, "MISSION_DEMO_OBJECTIVE_06_WATER_16", MachineType.Any, GameplayEvent.WaterStationRun, 0.1f);
		AddSimpleObjective (0, null, "MISSION_DEMO_OBJECTIVE_06_WATER_17", MachineType.Any, GameplayEvent.EnterPickup, 0.1f);
		AddSimpleObjective (26, null, "MISSION_DEMO_OBJECTIVE_06_WATER_18", MachineType.Pickup, GameplayEvent.EnterMarker, 0.1f);



		// This chapter has a single step. It carries both the message and the completing
		// MobileWashPlantStarted event, with no separate DelayOnly opener.
		Markers[7] = GetChildSafe (MyMobileWashplant.transform, "Button_OnOff");
		AddSimpleObjective (7, "MISSION_DEMO_MESSAGE_07_START_WASHPLANT", "MISSION_DEMO_OBJECTIVE_07_START_WASHPLANT", MachineType.Any, GameplayEvent.MobileWashPlantStarted, 0.1f);
		
		// The excavator's "Markers/Enter" child is stored both here in slot 8 and later in slot
		// 13.
		Markers[8] = GetChildSafe (MyExcavator.transform, "Markers/Enter");
		AddSimpleObjective (8, "MISSION_DEMO_MESSAGE_08_START_EXCAVATOR", "MISSION_DEMO_OBJECTIVE_08_START_EXCAVATOR", MachineType.Any, GameplayEvent.DelayOnly, 0.1f);
		AddSimpleObjective (8, null, "MISSION_DEMO_OBJECTIVE_08_START_EXCAVATOR_1", MachineType.Any, GameplayEvent.EnterExcavator, 0.1f);
		AddSimpleObjective (8, null, "MISSION_DEMO_OBJECTIVE_08_START_EXCAVATOR_2", MachineType.Any, GameplayEvent.ExcavatorEngineStarted, 0.1f);
		// ExcavatorShovelFull uses slot -1, so this step has no marker.
		AddSimpleObjective (-1, null, "MISSION_DEMO_OBJECTIVE_08_START_EXCAVATOR_3", MachineType.Any, GameplayEvent.ExcavatorShovelFull, 0.1f);
		
		// Slot 9 is the washplant's fill point, reused at the end of the loader chapter for
		// MobileWashplantFilled.
		Markers[9] = GetChildSafe (MyMobileWashplant.transform, "Markers/Fill");
		AddSimpleObjective (9, null, "MISSION_DEMO_OBJECTIVE_08_FILL_BUCKET", MachineType.Any, GameplayEvent.BucketFilled, 0.1f);
		
		Markers[10] = GetChildSafe (MyMagnetiteSeparator.transform, "Marker");
		AddSimpleObjective (10, "MISSION_DEMO_MESSAGE_09_MAGNETITE_SEPARATOR", "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR", MachineType.Any, GameplayEvent.DelayOnly, 0.1f);
		AddSimpleObjective (0, null, "MISSION_DEMO_OBJECTIVE_06_WATER_17", MachineType.Any, GameplayEvent.EnterPickup, 0.1f);
		AddSimpleObjective (22, null, "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR_1", MachineType.Pickup, GameplayEvent.EnterMarker, 0.1f);
		// The magnetite separator goes through the same load-up pattern as the generator: a pick
		// step, then a flatbed step on slot 23, repeated for each rope drum and bucket.
		AddPickObjective (10, null, "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR_2", MyMagnetiteSeparator.gameObject, 1);
		AddFlatbedObjective (23, null, "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR_3", MyMagnetiteSeparator.gameObject, 1 );
		
		Markers[39] = PowerRopeThin.GetComponent<RopeType2> ().RopeTrommel.gameObject;
		AddPickObjective (39, null, "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR_4", Markers[39], 1);
		AddFlatbedObjective (23, null, "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR_5", Markers[39], 1);
		
		Markers[40] = Bucket2;
		AddPickObjective (40, null, "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR_6", Bucket2.gameObject, 1);
		AddFlatbedObjective (23, null, "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR_7", Bucket2.gameObject, 1);
		
		Markers[41] = Bucket3;
		AddPickObjective (41, null, "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR_8", Bucket3.gameObject, 1);
		AddFlatbedObjective (23, null, "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR_9", Bucket3.gameObject, 1);
		
		Markers[42] = WaterRopeThin2.GetComponent<RopeType2> ().RopeTrommel.gameObject;
		AddPickObjective (42, null, "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR_10", Markers[42], 1);
		AddFlatbedObjective (23, null, "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR_11", Markers[42], 1);
		
		AddSimpleObjective (0, null, "MISSION_DEMO_OBJECTIVE_06_WATER_17", MachineType.Any, GameplayEvent.EnterPickup, 0.1f);
		AddSimpleObjective (26, null, "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR_12", MachineType.Pickup, GameplayEvent.EnterMarker, 0.1f);
		Markers[43] = MagnetiteSeparatorPlace.gameObject;
		AddSimpleObjective (43, null, "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR_13", MachineType.Any, GameplayEvent.EnterPutItemMarker, 0.1f);
		Markers[44] = GetChildSafe (MyMagnetiteSeparator.transform, "SmallFemaleSocket");
		AddSimpleObjective (44, null, "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR_14", MachineType.Any, GameplayEvent.GeneratorConnectedToMagnetiteSeparator, 0.1f);
		
		Markers[45] = GetChildSafe (MyMagnetiteSeparator.transform, "WaterSmallSocket");
		AddSimpleObjective (45, null, "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR_15", MachineType.Any, GameplayEvent.WaterStationConnectedToMagnetiteSeparator, 0.1f);
		
		// Slots 46 and 47 are the separator's two bucket mounts. The slot 47 step passes null as
		// its objective text, unlike the steps around it.
		Markers[46] = GetChildSafe (MyMagnetiteSeparator.transform, "Magnetite_Separator/Bucket_1");
		AddSimpleObjective (46, null, "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR_16", MachineType.Any, GameplayEvent.Bucket1InMagnetiteSeparator, 0.1f);
		Markers[47] = GetChildSafe (MyMagnetiteSeparator.transform, "Magnetite_Separator/Bucket_2");
		AddSimpleObjective (47, null, null, MachineType.Any, GameplayEvent.Bucket2InMagnetiteSeparator, 0.1f);
		
		Markers[48] = GetChildSafe (MyMagnetiteSeparator.transform, "Switches/Power_Generator_Switch_Shaker");
		AddSimpleObjective (48, null, "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR_17", MachineType.Any, GameplayEvent.MagnetiteSeparatorHasPower, 0.1f);
		
		// The washplant bucket is taken off at slot 5, emptied into the separator at slot 49, and
		// hooked back on at slot 5 in the steps below.
		AddSimpleObjective (5, null, "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR_17b", MachineType.Any, GameplayEvent.BuckedDisconnectedFromWashplant, 0.1f);
		
		Markers[49] = GetChildSafe (MyMagnetiteSeparator.transform, "Magnetite_Separator/ThrowBucketInCollider");
		AddSimpleObjective (49, null, "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR_18", MachineType.Any, GameplayEvent.MagnetiteSeparatorFilled, 0.1f);
		
		AddSimpleObjective (5, null, "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR_19", MachineType.Any, GameplayEvent.BuckedConnectedToWashplant, 0.1f);
		// AddSimpleObjective returns the created Objective, which is changed further here. This is
		// the only step in the method that sets CheckOnSet, in this case to the separator.
		AddSimpleObjective (49, null, "MISSION_DEMO_OBJECTIVE_09_MAGNETITE_SEPARATOR_20", MachineType.Any, GameplayEvent.MagnetiteSeparatorBucketFilled, 0.1f).CheckOnSet = MyMagnetiteSeparator.gameObject;
			
		// The panning-system chapter opens at slot 47, the second separator bucket, because the
		// first task is picking up that bucket with gold.
		AddSimpleObjective (47, "MISSION_DEMO_MESSAGE_10_PANNING_SYSTEM", "MISSION_DEMO_OBJECTIVE_10_PANNING_SYSTEM", MachineType.Any, GameplayEvent.DelayOnly, 0.1f);
		AddSimpleObjective (47, null, "MISSION_DEMO_OBJECTIVE_10_PANNING_SYSTEM_1", MachineType.Any, GameplayEvent.Bucket2WithGoldPicked, 0.1f); 
		AddSimpleObjective (11, null, "MISSION_DEMO_OBJECTIVE_10_PANNING_SYSTEM_4", MachineType.Any, GameplayEvent.GoldPanFilled, 0.1f);
		AddPickObjective (11, null, "MISSION_DEMO_OBJECTIVE_10_PANNING_SYSTEM_5_1", MyGoldPan.gameObject, 1);
		AddSimpleObjective (12, null, "MISSION_DEMO_OBJECTIVE_10_PANNING_SYSTEM_5", MachineType.Any, GameplayEvent.StartPanning, 0.1f);
		AddSimpleObjective (12, null, "MISSION_DEMO_OBJECTIVE_10_PANNING_SYSTEM_6", MachineType.Any, GameplayEvent.WaterInPan, 0.1f);
		AddSimpleObjective (12, null, "MISSION_DEMO_OBJECTIVE_10_PANNING_SYSTEM_7", MachineType.Any, GameplayEvent.WaterOutOfPan, 0.1f);
		AddSimpleObjective (12, null, "MISSION_DEMO_OBJECTIVE_10_PANNING_SYSTEM_8", MachineType.Any, GameplayEvent.ChangeToGolden, 0.1f);
		
		// This opener uses 2 as its last argument where almost every other step uses 0.1. The
		// final step below uses 10.
		AddSimpleObjective ( 11, "MISSION_DEMO_MESSAGE_11_GOLD_COLLECT", "MISSION_DEMO_OBJECTIVE_11_GOLD_COLLECT", MachineType.Any, GameplayEvent.DelayOnly, 2f );
		AddSimpleObjective ( 11, null, "MISSION_DEMO_OBJECTIVE_11_GOLD_COLLECT_1", MachineType.Any, GameplayEvent.StartTakeGold, 0.1f );
		AddSimpleObjective ( 11, null, "MISSION_DEMO_OBJECTIVE_11_GOLD_COLLECT_2", MachineType.Any, GameplayEvent.TakeGold, 0.1f );
		AddSimpleObjective ( 11, null, "MISSION_DEMO_OBJECTIVE_11_GOLD_COLLECT_3", MachineType.Any, GameplayEvent.EndTakeGold, 0.1f );
		AddSimpleObjective (47, null, "MISSION_DEMO_OBJECTIVE_11_GOLD_COLLECT_4", MachineType.Any, GameplayEvent.Bucket2InMagnetiteSeparator, 0.1f);
		
		// This is the same excavator child as slot 8, stored again under slot 13 for the warehouse
		// and fuel tank chapters.
		Markers[13] = GetChildSafe (MyExcavator.transform, "Markers/Enter");
		AddSimpleObjective (13, "MISSION_DEMO_MESSAGE_12_TO_WAREHOUSE", "MISSION_DEMO_OBJECTIVE_12_TO_WAREHOUSE", MachineType.Any, GameplayEvent.EnterExcavator, 0.1f);

		// These lookups run after FuelTank has been resolved at the top of Awake, so they use
		// whichever tank the fallbacks found.
		Markers[14] = GetChildSafe (FuelTank.transform, "Marker");
		AddSimpleObjective (14, "MISSION_DEMO_MESSAGE_13_FUEL_TANK", "MISSION_DEMO_OBJECTIVE_13_FUEL_TANK", MachineType.Any, GameplayEvent.DelayOnly, 0.1f);
		
		Markers[50] = NearFuelTank.gameObject;
		AddSimpleObjective (50, null, "MISSION_DEMO_OBJECTIVE_13_FUEL_TANK_1", MachineType.Excavator, GameplayEvent.EnterMarker ,0.1f);

		// The first steel rope's FixedObject is both marker 51 and the pick target. GetComponent
		// here returns the Hook_Rope on SteelRope1's own object.
		Markers[51] = SteelRope1.GetComponent<Hook_Rope>().FixedObject;
		AddSimpleObjective (51, null, "MISSION_DEMO_OBJECTIVE_13_FUEL_TANK_3", MachineType.Any, GameplayEvent.DelayOnly, 0.1f);
		AddPickObjective (51, null, "MISSION_DEMO_OBJECTIVE_13_FUEL_TANK_4", Markers[51], 1);

		// Slot 52 is a hook under the excavator shovel's collider, reached through
		// MyExcavator.Digging.ShovelBoxCollider.
		Markers[52] = GetChildSafe (MyExcavator.Digging.ShovelBoxCollider.transform, "Hooks/Hook_2");
		AddSimpleObjective (52, null, "MISSION_DEMO_OBJECTIVE_13_FUEL_TANK_5", MachineType.Any, GameplayEvent.ShovelRopeAttached, 0.1f);

		Markers[53] = GetChildSafe (FuelTank.transform, "Hooks/Hook_1");
		// The shovel step and the four tank hook steps all show the same FUEL_TANK_5 text. Each
		// one waits for its own event, FuelTankConnected1 to 4, at its own hook slot from 53 to
		// 56.
		AddSimpleObjective (53, null, "MISSION_DEMO_OBJECTIVE_13_FUEL_TANK_5", MachineType.Any, GameplayEvent.FuelTankConnected1, 0.1f);
		Markers[54] = GetChildSafe (FuelTank.transform, "Hooks/Hook_2");
		AddSimpleObjective (54, null, "MISSION_DEMO_OBJECTIVE_13_FUEL_TANK_5", MachineType.Any, GameplayEvent.FuelTankConnected2, 0.1f);
		Markers[55] = GetChildSafe (FuelTank.transform, "Hooks/Hook_2 (1)");
		AddSimpleObjective (55, null, "MISSION_DEMO_OBJECTIVE_13_FUEL_TANK_5", MachineType.Any, GameplayEvent.FuelTankConnected3, 0.1f);
		Markers[56] = GetChildSafe (FuelTank.transform, "Hooks/Hook_1 (1)");
		AddSimpleObjective (56, null, "MISSION_DEMO_OBJECTIVE_13_FUEL_TANK_5", MachineType.Any, GameplayEvent.FuelTankConnected4, 0.1f);

		// Slot 13 is reused to send the player back into the excavator, followed by a DelayOnly
		// pause before the tank is carried to its place.
		AddSimpleObjective (13, null, "MISSION_DEMO_OBJECTIVE_13_FUEL_TANK_12", MachineType.Any, GameplayEvent.EnterExcavator, 0.1f);
		AddSimpleObjective (13, null, "MISSION_DEMO_OBJECTIVE_13_FUEL_TANK_13", MachineType.Any, GameplayEvent.DelayOnly, 0.1f);
		Markers[15] = FuelTankPlace.gameObject;
		AddSimpleObjective (15, null, "MISSION_DEMO_OBJECTIVE_13_FUEL_TANK_15", MachineType.Any, GameplayEvent.EnterPutItemMarker, 0.1f);
		// Slot 57 is the tank's whole "Hooks" group, so the RopesDisconnected step marks all the
		// hooks at once.
		Markers[57] = GetChildSafe (FuelTank.transform, "Hooks");
		AddSimpleObjective (57, null, "MISSION_DEMO_OBJECTIVE_13_FUEL_TANK_17", MachineType.Any, GameplayEvent.RopesDisconnected, 0.1f);
		
		
		Markers[16] = GetChildSafe (MyLoader.transform, "Markers/Fuel");
		AddSimpleObjective (16, "MISSION_DEMO_MESSAGE_14_FILL_LOADER", "MISSION_DEMO_OBJECTIVE_14_FILL_LOADER", MachineType.Any, GameplayEvent.DelayOnly, 0.1f);
		// The path "FuleRope (1)" is looked up exactly as written. If it does not match, the fuel
		// pistol steps mark the tank root.
		Markers[58] = GetChildSafe (FuelTank.transform, "FuleRope (1)");
		AddSimpleObjective (58, null, "MISSION_DEMO_OBJECTIVE_14_FILL_LOADER_1", MachineType.Any, GameplayEvent.FuelPistolPicked, 0.1f);
		AddSimpleObjective (16, null, "MISSION_DEMO_OBJECTIVE_14_FILL_LOADER_2", MachineType.Any, GameplayEvent.FuelPistolInHolder, 0.1f);
		AddSimpleObjective (16, null, "MISSION_DEMO_OBJECTIVE_14_FILL_LOADER_3", MachineType.Any, GameplayEvent.FillUpLoader, 0.1f );
		AddSimpleObjective (16, null, "MISSION_DEMO_OBJECTIVE_14_FILL_LOADER_4", MachineType.Any, GameplayEvent.FuelPistolDetached, 0.1f);
		AddSimpleObjective (58, null, "MISSION_DEMO_OBJECTIVE_14_FILL_LOADER_5", MachineType.Any, GameplayEvent.FuelPistolAttachedToFuelTank, 0.1f);
		
		Markers[17] = GetChildSafe (MyLoader.transform, "Markers/Battery");
		AddSimpleObjective (17, "MISSION_DEMO_MESSAGE_15_FILTER_LOADER", "MISSION_DEMO_OBJECTIVE_15_FILTER_LOADER", MachineType.Any, GameplayEvent.DelayOnly, 0.1f);
		AddSimpleObjective (17, null, "MISSION_DEMO_OBJECTIVE_15_FILTER_LOADER_1", MachineType.Any, GameplayEvent.BatteryDoorOpen, 0.1f);
		// The filter chapter opens the battery door, detaches the fuel line, picks the filter,
		// repairs it and closes the door. All of these steps except the pick step are marked on
		// slot 17.
		AddSimpleObjective (17, null, "MISSION_DEMO_OBJECTIVE_15_FILTER_LOADER_2", MachineType.Any, GameplayEvent.LoaderFuelDetached, 0.1f);
		Markers[59] = FuelFilter.gameObject;
		AddPickObjective (59, null, "MISSION_DEMO_OBJECTIVE_15_FILTER_LOADER_4",FuelFilter.gameObject, 1 );
		AddSimpleObjective (17, null, "MISSION_DEMO_OBJECTIVE_15_FILTER_LOADER_5", MachineType.Any, GameplayEvent.LoaderFuelFilterRepair, 0.1f);
		AddSimpleObjective (17, null, "MISSION_DEMO_OBJECTIVE_15_FILTER_LOADER_6", MachineType.Any, GameplayEvent.BatteryDoorClosed, 0.1f );
		
		
		// DirtToLoaderPlace is already a Transform, and its .transform returns the same object.
		Markers[18] = GetChildSafe (DirtToLoaderPlace.transform, "Marker");
		AddSimpleObjective (18, "MISSION_DEMO_MESSAGE_16_LOADER_SHOVEL_FULL", "MISSION_DEMO_OBJECTIVE_16_LOADER_SHOVEL_FULL", MachineType.Any, GameplayEvent.DelayOnly, 0.1f);

      
		// Slot 60 is the loader's "Markers" group, used for entering the loader and starting its
		// engine.
		Markers[60] = GetChildSafe (MyLoader.transform, "Markers");
		AddSimpleObjective (60, null, "MISSION_DEMO_OBJECTIVE_16_LOADER_SHOVEL_FULL_1", MachineType.Any, GameplayEvent.EnterLoader, 0.1f);
		AddSimpleObjective (60, null, "MISSION_DEMO_OBJECTIVE_16_LOADER_SHOVEL_FULL_2", MachineType.Any, GameplayEvent.LoaderEngineStarted, 0.1f);
		
		AddSimpleObjective (18, null, "MISSION_DEMO_OBJECTIVE_16_LOADER_SHOVEL_FULL_3", MachineType.Any, GameplayEvent.EnterMarker, 0.1f);
		AddSimpleObjective (18, null, "MISSION_DEMO_OBJECTIVE_16_LOADER_SHOVEL_FULL_4", MachineType.Any, GameplayEvent.LoaderShovelFull, 0.1f);
		AddSimpleObjective ( 9, null, "MISSION_DEMO_OBJECTIVE_16_LOADER_SHOVEL_FULL_5", MachineType.Any, GameplayEvent.MobileWashplantFilled, 0.1f);
		
		// Both gold-collection steps use slot -1, so they have no marker.
		AddSimpleObjective (-1, "MISSION_DEMO_MESSAGE_17_GOLD", "MISSION_DEMO_OBJECTIVE_17_GOLD", MachineType.Any, GameplayEvent.DelayOnly, 0.1f);
		AddSimpleObjective (-1, null, "MISSION_DEMO_OBJECTIVE_17_GOLD_1", MachineType.Any, GameplayEvent.CollectGold, 0.1f);
		
		Markers[19] = Town.gameObject;
		AddSimpleObjective (19, "MISSION_DEMO_MESSAGE_18_TOWN", "MISSION_DEMO_OBJECTIVE_18_TOWN", MachineType.Any, GameplayEvent.DelayOnly, 0.1f);
		AddSimpleObjective (0, null, "MISSION_DEMO_OBJECTIVE_18_TOWN_1", MachineType.Any, GameplayEvent.EnterPickup, 0.1f);
		// The town leg drives first to the factory slot 21, then to town at slot 19, then to the
		// smith at slot 62, and ends with ExitPickup at slot 0.
		AddSimpleObjective (21, null, "MISSION_DEMO_OBJECTIVE_18_TOWN_2", MachineType.Pickup, GameplayEvent.EnterMarker, 0.1f);
		AddSimpleObjective (19, null, "MISSION_DEMO_OBJECTIVE_18_TOWN_3", MachineType.Pickup, GameplayEvent.EnterMarker, 0.1f);
		Markers[62] = Smith.gameObject;
		AddSimpleObjective (62, null, "MISSION_DEMO_OBJECTIVE_18_TOWN_4", MachineType.Pickup, GameplayEvent.EnterMarker, 0.1f);
		AddSimpleObjective (0, null, "MISSION_DEMO_OBJECTIVE_18_TOWN_5", MachineType.Any, GameplayEvent.ExitPickup, 0.1f);
		
		
		// The blacksmith props object marks the three smith steps directly, with no child lookup.
		Markers[20] = BLACKSMITH_PROPS;
		AddSimpleObjective (20, "MISSION_DEMO_MESSAGE_19_SMITH", "MISSION_DEMO_OBJECTIVE_19_SMITH", MachineType.Any, GameplayEvent.DelayOnly, 0.1f);
		AddSimpleObjective (20, null, "MISSION_DEMO_OBJECTIVE_19_SMITH_1", MachineType.Any, GameplayEvent.KnockBlacksmith, 0.1f);
		AddSimpleObjective (20, null, "MISSION_DEMO_OBJECTIVE_19_SMITH_2", MachineType.Any, GameplayEvent.Blacksmith, 0.1f);
		
		// The final message step has no marker and uses 10 as its last argument. It is stored in
		// Last for ApplyStage.
		Last = AddSimpleObjective( -1, "MISSION_DEMO_MESSAGE_FINAL", "MISSION_DEMO_TEXT_FINAL", MachineType.Any, GameplayEvent.DelayOnly, 10f );
	}

	/// <summary>
	/// Runs the base stage logic first, then records when the final stage has been reached.
	/// </summary>
	protected override void ApplyStage ( int stage, bool shouldSave )
	{
		base.ApplyStage (stage, shouldSave);
		// Last is only assigned in Awake. If Awake returned early because ShouldRunDemo was false,
		// Last is whatever the field held, and this comparison depends on it being set.
		if (stage == Last.Stage) {
			_timeFromLast = Time.time;
				}
	}

	/// <summary>
	/// Builds a mission label from ShouldRunDemo and fetches the current objective's text key.
	/// </summary>
	void OnDestroy()
	{
		string mission = ShouldRunDemo ? "MissionDemo" : "FreeMode";
		string objective = string.Empty;
		// Stage indexes Objectives. The checks keep the read inside the list and skip null entries
		// or null text, so that objective stays empty in those cases. For example, with 10
		// objectives and Stage 10, no key is read.
		if(Stage < Objectives.Count && Objectives[Stage] != null && Objectives[Stage].ObjectiveText != null)
		{
			objective = Objectives[Stage].ObjectiveText.GetKey();
		}
	}

	/// <summary>
	/// On quit, the same label and key lookup as OnDestroy runs, but only when ShouldRunDemo is
	/// true.
	/// </summary>
	void OnApplicationQuit()
	{
		if(ShouldRunDemo)
		{
			string mission = ShouldRunDemo ? "MissionDemo" : "FreeMode";
			string objective = string.Empty;
			if(Stage < Objectives.Count && Objectives[Stage] != null && Objectives[Stage].ObjectiveText != null)
			{
				objective = Objectives[Stage].ObjectiveText.GetKey();
			}
		}
	}

	/// <summary>
	/// A coroutine: it has to be started with StartCoroutine, and it waits one second before
	/// advancing.
	/// </summary>
	IEnumerator NextStage()
	{
		yield return new WaitForSeconds(1f);
		// Advances to the stage right after the current one, passing 0 and true as the other two
		// GoToStage arguments.
		GoToStage( Stage+1, 0, true );
	}
}
