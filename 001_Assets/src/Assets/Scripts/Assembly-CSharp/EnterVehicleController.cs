/*
 * Moves the player between walking on foot and riding a machine, and switches the riding view
 * among cabin, drive and orbit cameras. Start reads the camera scripts from the machine's template
 * camera objects and then deactivates those objects, so only the main camera renders and it takes
 * on their settings. Every state change goes through SetPlayerState, which updates the machine's
 * control flags, player visibility, the enabled camera script, cabin audio, the change callback
 * and the worker figure. Entering and leaving start in BeginTransition, which plays a door and
 * sets a transitional state. Coroutines then move the main camera, and ChangeState settles the
 * final state once the motion ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SaveSystem;
using UnityEngine;

[Serializable]
public class EnterVehicleController : Controller, ISerializableComponent
{
	/// <summary>
	/// Serialize saves these values as integers and Deserialize casts them back, so renumbering the
	/// values breaks existing saves.
	/// </summary>
	public enum PlayerState
	{
		None = 0,
		FreeWalk = 1,
		InMachineCabin,
		InMachineDrive,
		InMachineOrbit,
		GettingInMachine,
		GettingOutMachine
	}

	/// <summary>
	/// Template camera objects: Start reads their scripts and transforms and then deactivates them.
	/// The main camera copies their settings and poses instead of rendering through them.
	/// </summary>
	public GameObject CabinCamera;

	public GameObject OperatorCabinCamera;

	public GameObject OrbitCamera;

	public GameObject DriveCamera;

	/// <summary>
	/// Optional waypoints for the entry camera move. SelectCamera uses whichever one is nearer the
	/// main camera.
	/// </summary>
	public Transform CameraMiddlePoint;

	public Transform CameraSecondaryMiddlePoint;

	/// <summary>
	/// Where the player is placed on leaving. The exit camera move ends here, raised by the player
	/// capsule's height.
	/// </summary>
	public Transform PlayerExitPoint;

	public Transform OperatorExitPoint;

	public PingPongShifter Door;

	public PingPongShifter PassengerDoor;

	public PingPongShifter OperatorDoor;

	/// <summary>
	/// The volumes of these sources are scaled by SourcesVolumeMult while in the cabin. Their
	/// defaults are kept in SourcesDefaultVolume at the same index.
	/// </summary>
	public List<AudioSource> SourcesToFadeWhenInCabin;

	/// <summary>
	/// When true, the low-pass filter stays off even while in the cabin.
	/// </summary>
	public bool OpenCabin;

	public float SourcesVolumeMult = 0.2f;

	public Action<PlayerState> OnPlayerStateChange;

	public PlayerState MyPlayerState;

	private GameObject MainCamera;

	private MouseLook MainMouseLook;

	private CabinMouseLook MyCabinMouseLook;

	private CabinMouseLook MyOperatorCabinMouseLook;

	private MouseOrbit MyMouseOrbit;

	private SmoothFollowDriver MySmoothFollow;

	/// <summary>
	/// Scripts on the main camera that actually drive it. SetCameraScripts copies the machine's
	/// template scripts into them whenever the stored settings belong to another machine.
	/// </summary>
	private CabinMouseLook MainCabinMouseLook;

	private MouseOrbit MainMouseOrbit;

	private SmoothFollowDriver MainSmoothFollow;

	/// <summary>
	/// Snapshot of the orbit template's parameters, taken in Start. It is the fallback for target
	/// points that have no CameraTargetPointParams.
	/// </summary>
	private CameraTargetPointParamsS DefaultMouseOrbit;

	private CameraPath MyCameraPath;

	private CameraPathAnimator MyCameraPathAnimator;

	private int MachineDoorLayer;

	private AudioSource DoorSource;

	private AudioSource OperatorDoorSource;

	private Camera MainHUDCamera;

	/// <summary>
	/// Chooses the operator cabin or the driver cabin for cameras, exit points and doors.
	/// EnterVehicle clears it, and BeginTransition sets it only when forceOperator is true.
	/// </summary>
	private bool InOperatorCabin;

	private AudioLowPassFilter CameraLowPassFilter;

	private List<float> SourcesDefaultVolume;

	/// <summary>
	/// The in-machine state recorded when leaving. The exit path and the state restored on the next
	/// entry both depend on it. Its default None makes the first entry go to the cabin.
	/// </summary>
	private PlayerState _oldPlayerState;

	/// <summary>
	/// The orbit target point recorded when leaving from orbit view; ChangeState restores it on the
	/// next entry.
	/// </summary>
	private int _oldTargetPointID;

	private float _TimeInMachine;

	private float _lastCameraUsage;

	private int _lastCamTargetID;

	public EnterVehicleController(MachineController machineController, bool enabled)
		: base(machineController, enabled)
	{
	}

	/// <summary>
	/// If any required component is missing, the method logs and returns early. That skips the rest
	/// of setup, including deactivating the template cameras and setting FreeWalk.
	/// </summary>
	public override void Start()
	{
		if (!Enabled)
		{
			return;
		}
		MainCamera = Camera.main.gameObject;
		CameraLowPassFilter = Camera.main.gameObject.GetComponent<AudioLowPassFilter>();
		MainHUDCamera = MainCamera.transform.GetChild(0).GetComponent<Camera>();
		if (MainHUDCamera == null)
		{
			Debug.LogError("MainCamera must have a child HUDCamera object");
			return;
		}
		MainMouseLook = MainCamera.GetComponent<MouseLook>();
		if (MainMouseLook == null)
		{
			Debug.LogWarning("MainCamera must have a MouseLook component");
			return;
		}
		MyCabinMouseLook = CabinCamera.GetComponent<CabinMouseLook>();
		if (MyCabinMouseLook == null)
		{
			Debug.LogWarning("CabinCamera must have a CabinMouseLook component");
			return;
		}
		if (OperatorCabinCamera != null)
		{
			MyOperatorCabinMouseLook = OperatorCabinCamera.GetComponent<CabinMouseLook>();
			if (MyOperatorCabinMouseLook == null)
			{
				Debug.LogWarning("OperatorCabinCamera must have a CabinMouseLook component");
				return;
			}
		}
		MyMouseOrbit = OrbitCamera.GetComponent<MouseOrbit>();
		if (MyMouseOrbit == null)
		{
			Debug.LogWarning("OrbitCamera must have a MouseOrbit component");
			return;
		}
		DefaultMouseOrbit = new CameraTargetPointParamsS();
		DefaultMouseOrbit.CopyFromCamera(MyMouseOrbit);
		MySmoothFollow = DriveCamera.GetComponent<SmoothFollowDriver>();
		if (MySmoothFollow == null)
		{
			Debug.LogWarning("DriverCamera must have a SmoothFollowDriver component");
			return;
		}
		// Scripts missing from the main camera are added disabled, so SetCameraScripts can later
		// enable exactly one of them.
		MainCabinMouseLook = MainCamera.GetComponent<CabinMouseLook>();
		if (MainCabinMouseLook == null)
		{
			MainCabinMouseLook = MainCamera.AddComponent<CabinMouseLook>();
			MainCabinMouseLook.enabled = false;
		}
		MainMouseOrbit = MainCamera.GetComponent<MouseOrbit>();
		if (MainMouseOrbit == null)
		{
			MainMouseOrbit = MainCamera.AddComponent<MouseOrbit>();
			MainMouseOrbit.enabled = false;
		}
		MainSmoothFollow = MainCamera.GetComponent<SmoothFollowDriver>();
		if (MainSmoothFollow == null)
		{
			MainSmoothFollow = MainCamera.AddComponent<SmoothFollowDriver>();
			MainSmoothFollow.enabled = false;
		}
		MachineDoorLayer = LayerMask.NameToLayer("Machine Door");
		if (Door.ShifterTransform != null)
		{
			DoorSource = Door.ShifterTransform.GetComponent<AudioSource>();
			if (DoorSource == null)
			{
				Debug.LogWarning("Machine Door object must have an AudioSource component");
			}
		}
		if (OperatorDoor.ShifterTransform != null)
		{
			OperatorDoorSource = OperatorDoor.ShifterTransform.GetComponent<AudioSource>();
			if (OperatorDoorSource == null)
			{
				Debug.LogWarning("Machine Operator Door object must have an AudioSource component");
			}
		}
		// Default volumes are captured once here. SetAudioScripts always multiplies from these
		// values, so repeated calls never compound the fade.
		SourcesDefaultVolume = new List<float>();
		foreach (AudioSource sourcesToFadeWhenInCabin in SourcesToFadeWhenInCabin)
		{
			SourcesDefaultVolume.Add(sourcesToFadeWhenInCabin.volume);
		}
		CabinCamera.SetActive(value: false);
		if (OperatorCabinCamera != null)
		{
			OperatorCabinCamera.SetActive(value: false);
		}
		OrbitCamera.SetActive(value: false);
		DriveCamera.SetActive(value: false);
		MyPlayerState = PlayerState.FreeWalk;
	}

	/// <summary>
	/// The "Camera" button cycles cabin, then drive, then each orbit point, then back to the cabin.
	/// With 3 target points, pressing it at point 2 gives 2+1&gt;=3, so the view returns to the
	/// cabin and the index resets to 0.
	/// </summary>
	public override void Update()
	{
		if (!Enabled)
		{
			return;
		}
		MachineController myMachineController = base.MyMachineController;
		if (InputManager.GetButtonDown("Camera"))
		{
			if (MyPlayerState == PlayerState.InMachineCabin)
			{
				SetPlayerState(PlayerState.InMachineDrive);
			}
			else if (MyPlayerState == PlayerState.InMachineDrive)
			{
				SetPlayerState(PlayerState.InMachineOrbit);
			}
			else if (MyPlayerState == PlayerState.InMachineOrbit)
			{
				_lastCamTargetID = MainMouseOrbit.TargetPointId;
				if (MainMouseOrbit.TargetPointId + 1 >= MainMouseOrbit.TargetPoints.Length)
				{
					SetPlayerState(PlayerState.InMachineCabin);
					MainMouseOrbit.TargetPointId = 0;
					SetTargetParams();
				}
				else
				{
					MainMouseOrbit.TargetPointId++;
					SetTargetParams();
				}
			}
		}
		if (!IsPlayerInMachine())
		{
			return;
		}
		// The inactive player object follows the machine, so it is near the machine when it
		// reappears. A NaN height is not copied.
		if (!float.IsNaN(base.MyMachineController.transform.position.y))
		{
			Singleton<Player>.Instance.transform.position = base.MyMachineController.transform.position;
		}
		if (InputManager.GetButtonDown("Action"))
		{
			TryExitMachine();
		}
		if (InputManager.GetButtonDown("Camera Cabin"))
		{
			SetPlayerState(PlayerState.InMachineCabin);
		}
		else if (InputManager.GetButtonDown("Camera Drive"))
		{
			SetPlayerState(PlayerState.InMachineDrive);
		}
		else if (InputManager.GetButtonDown("Camera Orbit 1"))
		{
			// Fixed orbit keys select target points 0 to 2. SetOrbitCamera ignores an index beyond
			// the machine's target points.
			SetOrbitCamera(0);
		}
		else if (InputManager.GetButtonDown("Camera Orbit 2"))
		{
			SetOrbitCamera(1);
		}
		else if (InputManager.GetButtonDown("Camera Orbit 3"))
		{
			SetOrbitCamera(2);
		}
	}

	/// <summary>
	/// Leaves only when the machine is controlled, nothing blocks exiting and speed is under 5. If
	/// the machine is controlled but blocked, a hint shows the blocking reason, or the moving hint,
	/// for 5 seconds. During a transition the machine is not controlled, so this returns false
	/// silently.
	/// </summary>
	public bool TryExitMachine()
	{
		MachineController myMachineController = base.MyMachineController;
		bool flag = myMachineController.IsControlled();
		LocalizationKey localizationKey = myMachineController.ReasonWhyCantExitTheMachine();
		bool flag2 = localizationKey == null && myMachineController.GetVelocity() < 5f;
		if (flag && flag2)
		{
			ExitMachine();
			return true;
		}
		if (flag && !flag2)
		{
			Singleton<HUD>.Instance.ShowHint((localizationKey == null) ? "HINT_MACHINE_MOVING" : localizationKey.GetKey(), 5f);
			return false;
		}
		return false;
	}

	/// <summary>
	/// Performs no checks of its own. It starts the exit transition and then tells the machine it
	/// has been exited.
	/// </summary>
	public void ExitMachine(bool noAnim = false)
	{
		BeginTransition(PlayerState.GettingOutMachine, noAnim);
		base.MyMachineController.ExitMachine();
	}

	/// <summary>
	/// Runs the same test as TryExitMachine but shows no hint and does not exit.
	/// </summary>
	public bool CanExitMachine()
	{
		MachineController myMachineController = base.MyMachineController;
		bool flag = myMachineController.IsControlled();
		LocalizationKey localizationKey = myMachineController.ReasonWhyCantExitTheMachine();
		bool flag2 = localizationKey == null && myMachineController.GetVelocity() < 5f;
		if (flag && flag2)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Applies the current target point's own parameters if it has them, otherwise the defaults
	/// captured in Start.
	/// </summary>
	private void SetTargetParams()
	{
		CameraTargetPointParams component = MainMouseOrbit.TargetPoints[MainMouseOrbit.TargetPointId].GetComponent<CameraTargetPointParams>();
		if (component != null)
		{
			component.Params.CopyToCamera(MainMouseOrbit);
		}
		else
		{
			DefaultMouseOrbit.CopyToCamera(MainMouseOrbit);
		}
	}

	/// <summary>
	/// Entry is allowed only from FreeWalk with nothing held by the tool gun. Repair mode and a
	/// hazmat suit each block it with a hint. Entry always uses the driver cabin; the operator
	/// cabin needs BeginTransition with forceOperator.
	/// </summary>
	internal void EnterVehicle(bool ByPassengerDoor = false, bool noAnim = false)
	{
		if (!Enabled)
		{
			return;
		}
		MachineController myMachineController = base.MyMachineController;
		bool flag = MyPlayerState == PlayerState.FreeWalk && Singleton<GoldDigger.ToolGun>.Instance.PickedObject == null;
		LocalizationKey localizationKey = myMachineController.ReasonWhyCantExitTheMachine();
		bool flag2 = localizationKey == null && !myMachineController.IsEngineStarted && myMachineController.GetVelocity() < 0.1f;
		if (MyMachineController.RepairMode)
		{
			Singleton<HUD>.Instance.ShowHint("HINT_CANT_ENTER_REPAIR", 5f);
		}
		else if (flag)
		{
			if (Singleton<Player>.Instance.IsInHazmatSuit())
			{
				Singleton<HUD>.Instance.ShowHint("HINT_CANT_OPERATE_IN_HAZMAT", 5f);
				return;
			}
			InOperatorCabin = false;
			BeginTransition(PlayerState.GettingInMachine, noAnim, forceOperator: false, ByPassengerDoor);
		}
	}

	/// <summary>
	/// The view state changes only when not already in orbit, which avoids resetting to default
	/// orbit parameters before the chosen point's own parameters are applied.
	/// </summary>
	private void SetOrbitCamera(int id)
	{
		if (id < MainMouseOrbit.TargetPoints.Length)
		{
			_lastCamTargetID = MainMouseOrbit.TargetPointId;
			if (MyPlayerState != PlayerState.InMachineOrbit)
			{
				SetPlayerState(PlayerState.InMachineOrbit);
			}
			MainMouseOrbit.TargetPointId = id;
			SetTargetParams();
		}
	}

	public bool IsCameraOutside()
	{
		return MyPlayerState == PlayerState.FreeWalk || MyPlayerState == PlayerState.InMachineOrbit || MyPlayerState == PlayerState.InMachineDrive;
	}

	/// <summary>
	/// Indices are 0 for cabin, 1 for drive and 2 plus the target point for orbit. With 3 target
	/// points there are 5 cameras, and orbit point 1 has index 3. Other states give -1.
	/// </summary>
	public int GetCamerasNumber()
	{
		return 2 + MainMouseOrbit.TargetPoints.Length;
	}

	public int GetActiveCameraIndex()
	{
		if (MyPlayerState == PlayerState.InMachineCabin)
		{
			return 0;
		}
		if (MyPlayerState == PlayerState.InMachineDrive)
		{
			return 1;
		}
		if (MyPlayerState == PlayerState.InMachineOrbit)
		{
			return 2 + MainMouseOrbit.TargetPointId;
		}
		return -1;
	}

	public bool IsPlayerInMachine()
	{
		return MyPlayerState == PlayerState.InMachineCabin || MyPlayerState == PlayerState.InMachineDrive || MyPlayerState == PlayerState.InMachineOrbit;
	}

	/// <summary>
	/// Same state, None or a missing machine controller are ignored. Only the three in-machine
	/// states mark the machine as controlled, and InOperatorCabin divides that into driven or
	/// operated. The state is assigned first because the camera, audio and worker updates below
	/// read it.
	/// </summary>
	private void SetPlayerState(PlayerState playerState)
	{
		if (MyPlayerState == playerState || playerState == PlayerState.None || MyMachineController == null)
		{
			return;
		}
		_lastCameraUsage = Time.time;
		MyPlayerState = playerState;
		MyMachineController.SetControlled(MyPlayerState == PlayerState.InMachineCabin || MyPlayerState == PlayerState.InMachineOrbit || MyPlayerState == PlayerState.InMachineDrive);
		MyMachineController.IsDriven = MyMachineController.IsControlled() && !InOperatorCabin;
		MyMachineController.IsOperated = MyMachineController.IsControlled() && InOperatorCabin;
		SetPlayerObjectVisibility(MyPlayerState == PlayerState.FreeWalk);
		SetCameraScripts();
		SetAudioScripts();
		if (OnPlayerStateChange != null)
		{
			OnPlayerStateChange(playerState);
		}
		MyMachineController.StartCoroutine(UpdateWorkerPerson());
	}

	/// <summary>
	/// Does nothing if the player's active state already matches. When showing the player, it
	/// places the player at the chosen exit point and keeps only the yaw, so the player stands
	/// upright. This is skipped if the camera is still parented to the player.
	/// </summary>
	private void SetPlayerObjectVisibility(bool visible)
	{
		if (Singleton<Player>.Instance.gameObject.activeSelf == visible)
		{
			return;
		}
		if (!visible)
		{
			Singleton<Player>.Instance.gameObject.SetActive(value: false);
		}
		else if (MainCamera.transform.parent != Singleton<Player>.Instance.transform)
		{
			Transform transform = (InOperatorCabin ? OperatorExitPoint : PlayerExitPoint);
			Singleton<Player>.Instance.transform.position = transform.position;
			Singleton<Player>.Instance.transform.rotation = transform.rotation;
			Singleton<Player>.Instance.transform.eulerAngles = new Vector3(0f, Singleton<Player>.Instance.transform.eulerAngles.y, 0f);
			Singleton<Player>.Instance.gameObject.SetActive(value: true);
		}
	}

	/// <summary>
	/// At most one main camera script is enabled, and none during a transition, so the coroutines
	/// can move the camera freely. Template settings are copied once per machine, tracked by
	/// CameraSettingsFor, which FreeWalk clears so the next machine copies again.
	/// </summary>
	public void SetCameraScripts()
	{
		MainMouseLook.enabled = MyPlayerState == PlayerState.FreeWalk;
		MainCabinMouseLook.enabled = MyPlayerState == PlayerState.InMachineCabin;
		MainMouseOrbit.enabled = MyPlayerState == PlayerState.InMachineOrbit;
		MainSmoothFollow.enabled = MyPlayerState == PlayerState.InMachineDrive;
		if (Singleton<Player>.Instance.CameraSettingsFor != MyMachineController)
		{
			CabinMouseLook myCabinMouseLook = (InOperatorCabin ? MyOperatorCabinMouseLook : MyCabinMouseLook);
			MainCabinMouseLook.Copy(myCabinMouseLook);
			MainMouseOrbit.Copy(MyMouseOrbit);
			MainSmoothFollow.Copy(MySmoothFollow);
			Singleton<Player>.Instance.CameraSettingsFor = MyMachineController;
		}
		// Entering unparents the camera so it can travel in world space. Drive view also leaves it
		// unparented for the follow script.
		if (MyPlayerState == PlayerState.GettingInMachine)
		{
			MainCamera.transform.parent = null;
		}
		else if (MyPlayerState == PlayerState.FreeWalk)
		{
			Singleton<Player>.Instance.CameraSettingsFor = null;
			MainMouseLook.Clear();
			MainCamera.transform.parent = Singleton<Player>.Instance.transform;
			// Puts the camera 1.4 units above the player's origin, facing the player's forward
			// direction.
			MainCamera.transform.localPosition = new Vector3(0f, 1.4f, 0f);
			MainCamera.transform.localRotation = Quaternion.identity;
		}
		else if (MyPlayerState == PlayerState.InMachineCabin)
		{
			MainCabinMouseLook.Clear();
			Transform transform = (InOperatorCabin ? OperatorCabinCamera.transform : CabinCamera.transform);
			MainCamera.transform.parent = transform.parent;
			MainCamera.transform.position = transform.position;
			MainCamera.transform.rotation = transform.rotation;
		}
		else if (MyPlayerState == PlayerState.InMachineOrbit)
		{
			MainCamera.transform.parent = MyMouseOrbit.transform.parent;
			DefaultMouseOrbit.CopyToCamera(MainMouseOrbit);
		}
		else if (MyPlayerState == PlayerState.InMachineDrive)
		{
			MainCamera.transform.parent = null;
		}
	}

	public void SetAudioScripts()
	{
		// With a multiplier of 0.2, a source whose default volume is 0.5 plays at 0.1 in the cabin
		// and at 0.5 elsewhere.
		CameraLowPassFilter.enabled = MyPlayerState == PlayerState.InMachineCabin && !OpenCabin;
		float num = ((MyPlayerState == PlayerState.InMachineCabin) ? SourcesVolumeMult : 1f);
		for (int i = 0; i < SourcesToFadeWhenInCabin.Count; i++)
		{
			SourcesToFadeWhenInCabin[i].volume = SourcesDefaultVolume[i] * num;
		}
	}

	/// <summary>
	/// Only the two transitional states are accepted. When leaving, the current state and orbit
	/// point are saved for the next entry. The camera target is worked out before SetPlayerState,
	/// which then disables the camera scripts and, on entry, unparents the camera.
	/// </summary>
	public void BeginTransition(PlayerState playerState, bool noAnimation = false, bool forceOperator = false, bool passengerDoor = false)
	{
		if (playerState != PlayerState.GettingInMachine && playerState != PlayerState.GettingOutMachine)
		{
			Debug.LogWarning("BeginTransition called with illegal " + playerState + " player state.");
			return;
		}
		if (playerState == PlayerState.GettingOutMachine)
		{
			_oldPlayerState = MyPlayerState;
			if (MyPlayerState == PlayerState.InMachineOrbit)
			{
				_oldTargetPointID = MainMouseOrbit.TargetPointId;
			}
		}
		Singleton<Utils>.Instance.SetOutline(enable: false);
		if (forceOperator)
		{
			InOperatorCabin = true;
		}
		if (!noAnimation)
		{
			if (InOperatorCabin)
			{
				OperatorDoor.Play(MyMachineController);
				OperatorDoorSource.Play();
			}
			else
			{
				if (!passengerDoor)
				{
					Door.Play(MyMachineController);
				}
				else
				{
					PassengerDoor.Play(MyMachineController);
				}
				if ((bool)DoorSource)
				{
					DoorSource.Play();
				}
			}
		}
		bool flag = playerState == PlayerState.GettingInMachine;
		FastTransform lhs = new FastTransform();
		Transform transform = (InOperatorCabin ? OperatorCabinCamera.transform : CabinCamera.transform);
		Transform transform2 = (InOperatorCabin ? OperatorExitPoint : PlayerExitPoint);
		Transform transform3 = (flag ? transform : transform2);
		lhs.Position = transform3.position;
		lhs.Rotation = transform3.rotation;
		if (!flag)
		{
			// Raising the exit target by the capsule height leaves the camera at about the
			// standing player's height.
			lhs.Position += transform2.up * Singleton<RigidbodyFPSWalker>.Instance.GetComponent<CapsuleCollider>().height;
		}
		SetPlayerState(playerState);
		if (playerState == PlayerState.GettingInMachine)
		{
			Singleton<MissionManager>.Instance.OnGameplayEvent(MyMachineController.EnterEvent);
			// The nearer middle point becomes the waypoint, or none if neither point is set.
			Transform transform4 = SelectCamera(CameraMiddlePoint, CameraSecondaryMiddlePoint);
			MyMachineController.StartCoroutine(CycleToCameras(transform4, lhs, 1f, noAnimation));
			_TimeInMachine = Time.time;
		}
		else
		{
			Singleton<MissionManager>.Instance.OnGameplayEvent(MyMachineController.ExitEvent);
			MyMachineController.StartCoroutine(CycleCamerasOut(_oldPlayerState, lhs, 1f, noAnimation));
		}
	}

	/// <summary>
	/// If either transform is null, the other one is returned; if both are null, null is returned.
	/// Otherwise the nearer one by squared distance is returned, and a tie goes to cam2.
	/// </summary>
	private Transform SelectCamera(Transform cam1, Transform cam2)
	{
		if (cam1 == null && cam2 == null)
		{
			return null;
		}
		if (cam2 == null)
		{
			return cam1;
		}
		if (cam1 == null)
		{
			return cam2;
		}
		Vector3 position = MainCamera.transform.position;
		if ((position - cam1.position).sqrMagnitude < (position - cam2.position).sqrMagnitude)
		{
			return cam1;
		}
		return cam2;
	}

	/// <summary>
	/// With a waypoint there are two legs of 0.5 seconds each; without one there is a single
	/// 1-second leg. ChangeState runs after the last leg.
	/// </summary>
	private IEnumerator CycleToCameras(Transform CameraMiddlePoint, FastTransform to, float duration, bool noAnimation = false)
	{
		float Time = 1f;
		if ((bool)CameraMiddlePoint)
		{
			Time = 0.5f;
		}
		if ((bool)CameraMiddlePoint)
		{
			yield return MyMachineController.StartCoroutine(InterpolateCameraToPath(new FastTransform(CameraMiddlePoint), Time, noAnimation));
		}
		yield return MyMachineController.StartCoroutine(InterpolateCameraToPath(to, Time, noAnimation));
		ChangeState();
	}

	/// <summary>
	/// From the cabin, it starts CycleToCameras without waiting and then ends, and that routine
	/// calls ChangeState. From other views, the camera first snaps to the cabin pose in 0.1
	/// seconds, then moves to the exit in 0.9 seconds.
	/// </summary>
	private IEnumerator CycleCamerasOut(PlayerState _oldPlayerState, FastTransform to, float duration, bool noAnimation = false)
	{
		if (_oldPlayerState == PlayerState.InMachineCabin)
		{
			MyMachineController.StartCoroutine(CycleToCameras(null, to, 1f, noAnimation));
			yield break;
		}
		yield return MyMachineController.StartCoroutine(InterpolateCameraToPath(new FastTransform(MyCabinMouseLook.transform), 0.1f, noAnimation));
		yield return MyMachineController.StartCoroutine(InterpolateCameraToPath(to, 0.9f, noAnimation));
		ChangeState();
	}

	/// <summary>
	/// The start pose is captured when the coroutine first runs. With a duration of 0.5 and steps
	/// of 0.2 seconds, the fractions are 0.4, 0.8, then a clamped 1. With noAnimation, the first
	/// pass writes the final pose and exits without yielding.
	/// </summary>
	private IEnumerator InterpolateCameraToPath(FastTransform to, float duration, bool noAnimation = false)
	{
		FastTransform from = new FastTransform(MainCamera.transform);
		float timer = 0f;
		while (timer < duration)
		{
			if (noAnimation)
			{
				timer = duration;
			}
			timer += Time.deltaTime;
			float num = timer / duration;
			if (timer >= duration)
			{
				num = 1f;
			}
			MainCamera.transform.position = Vector3.Lerp(from.Position, to.Position, num);
			MainCamera.transform.rotation = Quaternion.Slerp(from.Rotation, to.Rotation, num);
			if (!noAnimation)
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// On entry, it restores the previous in-machine view: None goes to the cabin, orbit returns to
	/// the saved target point, and any other state is restored as it was.
	/// </summary>
	private void ChangeState()
	{
		if (MyPlayerState == PlayerState.GettingInMachine)
		{
			if (_oldPlayerState == PlayerState.None)
			{
				SetPlayerState(PlayerState.InMachineCabin);
			}
			else if (_oldPlayerState == PlayerState.InMachineOrbit)
			{
				SetOrbitCamera(_oldTargetPointID);
			}
			else
			{
				SetPlayerState(_oldPlayerState);
			}
		}
		else if (MyPlayerState == PlayerState.GettingOutMachine)
		{
			SetPlayerState(PlayerState.FreeWalk);
		}
	}

	/// <summary>
	/// These set states directly with no door or camera animation.
	/// </summary>
	public void SetInCabinState()
	{
		SetPlayerState(PlayerState.InMachineCabin);
	}

	public void SetFreeWalkState()
	{
		SetPlayerState(PlayerState.FreeWalk);
	}

	public List<XmlKey> Serialize()
	{
		List<XmlKey> list = new List<XmlKey>();
		list.Add(new XmlKey("EnterVehicle_MyPlayerState", (int)MyPlayerState));
		list.Add(new XmlKey("EnterVehicle_InOperatorCabin", InOperatorCabin));
		return list;
	}

	/// <summary>
	/// Assigns the state directly without SetPlayerState, so only audio is refreshed here. Missing
	/// keys keep current values, and duplicate keys make SingleOrDefault throw.
	/// </summary>
	public void Deserialize(List<XmlKey> data)
	{
		XmlKey xmlKey = data.SingleOrDefault((XmlKey p) => p.Key == "EnterVehicle_InOperatorCabin");
		if (xmlKey != null)
		{
			InOperatorCabin = xmlKey.GetBool();
		}
		xmlKey = data.SingleOrDefault((XmlKey p) => p.Key == "EnterVehicle_MyPlayerState");
		if (xmlKey != null)
		{
			MyPlayerState = (PlayerState)xmlKey.GetInt();
		}
		if ((bool)MyMachineController)
		{
			SetAudioScripts();
		}
	}

	/// <summary>
	/// The player state ends as FreeWalk whenever the player's controlled machine is another
	/// machine; the second check alone already covers the first. Cameras and visibility are not
	/// updated here.
	/// </summary>
	public void AfterDeserialize()
	{
		if ((MyPlayerState == PlayerState.GettingInMachine || MyPlayerState == PlayerState.GettingOutMachine) && Singleton<Player>.Instance.GetControlledMachine() != MyMachineController)
		{
			MyPlayerState = PlayerState.FreeWalk;
		}
		if (Singleton<Player>.Instance.GetControlledMachine() != MyMachineController)
		{
			MyPlayerState = PlayerState.FreeWalk;
		}
	}

	/// <summary>
	/// The worker figure is visible only in orbit and drive views. Hiding happens at once, while
	/// showing waits until the end of the frame.
	/// </summary>
	public IEnumerator UpdateWorkerPerson()
	{
		bool disableWorker = MyPlayerState != PlayerState.InMachineOrbit && MyPlayerState != PlayerState.InMachineDrive;
		if (disableWorker && (bool)MyMachineController.WorkerPerson)
		{
			MyMachineController.WorkerPerson.gameObject.SetActive(value: false);
		}
		yield return new WaitForEndOfFrame();
		if (!disableWorker && (bool)MyMachineController.WorkerPerson)
		{
			MyMachineController.WorkerPerson.gameObject.SetActive(value: true);
		}
	}
}
