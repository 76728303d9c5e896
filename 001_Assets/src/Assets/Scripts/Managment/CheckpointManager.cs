/*
 * Drives world save and load on top of CheckPointManagerBase. Update steps a loading state
 * machine: ReloadScene starts loading the saved mission, NotifySceneLoaded turns WaitForLoad into
 * ApplyChanges, and the apply pass restores objects. Update also handles the quick-save keys, and
 * while Loaded it runs a throttled out-of-bounds check and a game-time autosave. Before each save,
 * every SaveMe is tagged with its streamed area's scene and the DLC app ids of sellables are
 * gathered. After a save, a coroutine writes a 360-pixel-high screenshot and a SmallDescription to
 * the slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GoldDigger;
using SaveSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using Object = UnityEngine.Object;

public class CheckpointManager : CheckPointManagerBase
{
	public bool UnloadGameplayObjectsWhenStreaming;

	/// <summary>
	/// The UI layer mask; its complement (NotUIMask) hides UI from the save screenshot.
	/// </summary>
	private int UIMask;

	private int NotUIMask;

	public Blur Blur;

	public MenuObject LoadingScreen;

	private AreaStreamer latestAreaLoaded;

	public bool UseAutosave = true;

	/// <summary>
	/// The interval uses the same clock as GameStateManager.GameTime and is replaced from the
	/// AUTOSAVE setting in Awake.
	/// </summary>
	public float AutosaveEvery = 6f;

	/// <summary>
	/// The MaxValue start means no autosave happens until NotifySceneLoaded or ResfreshNextAutosave
	/// sets a real time.
	/// </summary>
	private float toNextSave = float.MaxValue;

	private Dictionary<string, Rigidbody[]> rigidbodies = new Dictionary<string, Rigidbody[]>();

	public Blueprint[] Blueprints;

	/// <summary>
	/// Set at the end of ApplySaveDataToScene and cleared at the start of the next Update, so
	/// IsLoaded is false for the frame a save was applied.
	/// </summary>
	protected bool WasLoadingLatsFrame;

	/// <summary>
	/// The first check waits 0.3 seconds of unscaled time; after that checks repeat every 0.2
	/// seconds.
	/// </summary>
	private float _checkSanityEvery = 0.3f;

	public override void Awake()
	{
		// Registers the extra names and types used by XmlKey serialization; this happens before
		// base.Awake runs.
		XmlKey.CustomNames = new string[3] { "ToggleShifter", "Shifter", "Worker" };
		XmlKey.CustomTypes = new Type[4]
		{
			typeof(ToggleShifter),
			typeof(Shifter),
			typeof(Worker),
			typeof(List<Worker>)
		};
		Blur = Camera.main.gameObject.GetComponent<Blur>();
		base.Awake();
		SceneManager.sceneLoaded += SceneManager_sceneLoaded;
		SceneManager.sceneUnloaded += SceneManager_sceneUnloaded;
		UIMask = LayerMask.GetMask("UI");
		NotUIMask = ~UIMask;
		// Without an AUTOSAVE setting, the inspector values of UseAutosave and AutosaveEvery stay.
		if (!SaveManager.GetSettingsData().HasKey("AUTOSAVE"))
		{
			return;
		}
		// Setting 1 to 4 maps to 6, 12, 18 or 24; for example 3 gives 18. A value of 0 takes the
		// default 6 but turns autosave off below, and any other value gives 6 with autosave on.
		switch (SaveManager.GetSettingsData().GetInt("AUTOSAVE"))
		{
		case 1:
			AutosaveEvery = 6f;
			break;
		case 2:
			AutosaveEvery = 12f;
			break;
		case 3:
			AutosaveEvery = 18f;
			break;
		case 4:
			AutosaveEvery = 24f;
			break;
		default:
			AutosaveEvery = 6f;
			break;
		}
		UseAutosave = SaveManager.GetSettingsData().GetInt("AUTOSAVE") != 0;
	}

	private void OnDestroy()
	{
		SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
		SceneManager.sceneUnloaded -= SceneManager_sceneUnloaded;
	}

	private void SceneManager_sceneUnloaded(Scene scene)
	{
	}

	private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (scene.buildIndex == 0)
		{
			// Drops all registered SaveMe entries when the build-index-0 scene loads, the same
			// scene ApplySaveDataToScene falls back to on failure.
			_toSave.Clear();
		}
	}

	private void Update()
	{
		WasLoadingLatsFrame = false;
		// One loading step per frame. ApplyChanges keeps calling the apply pass until the state
		// changes.
		if (MyLoadingState == LoadingState.ApplyChanges)
		{
			ApplySaveDataToScene();
		}
		else if (MyLoadingState == LoadingState.ReloadScene)
		{
			ReloadScene();
		}
		// Quick save and quick load both use the "QuickSave" slot. A blocked save only shows a
		// hint.
		if (InputManager.GetButtonDown("QuickSave"))
		{
			if (CheckCanSave() && !PauseManager.IsPaused())
			{
				SaveManager.SetCurrentSlot("QuickSave");
				QuickSave();
			}
			else
			{
				Singleton<HUD>.Instance.ShowHint("HINT_CANT_SAVE", 5f, string.Empty);
			}
		}
		else if (InputManager.GetButtonDown("QuickLoad") && !PauseManager.IsPaused())
		{
			SaveManager.SetCurrentSlot("QuickSave");
			RequestLoad();
			print(Application.version);
		}
		// Sanity checks and autosave run only while fully loaded.
		if (MyLoadingState == LoadingState.Loaded)
		{
			CheckSanityOfGO();
			Autosave();
		}
	}

	public void ResfreshNextAutosave()
	{
		if (Singleton<GameStateManager>.IsInstanced())
		{
			// Pushes the next autosave one interval past now. Nothing happens without a
			// GameStateManager.
			toNextSave = Singleton<GameStateManager>.Instance.GameTime + AutosaveEvery;
		}
	}

	public void Autosave(bool force = false)
	{
		// Unless forced, all of these must hold: autosave on, GameTime past toNextSave, saving
		// allowed, not paused, and no input for over 5 seconds. For example, with interval 6 and a
		// load at GameTime 10, a save can happen after 16 once the player has been idle for 5
		// seconds, and the next one is then due one interval later.
		if (force || (UseAutosave && Singleton<GameStateManager>.IsInstanced() && Singleton<GameStateManager>.Instance.GameTime > toNextSave && CheckCanSave() && !PauseManager.IsPaused() && Singleton<InputManager>.IsInstanced() && Singleton<InputManager>.Instance.TimeSinceLastInputUsage > 5f))
		{
			toNextSave = Singleton<GameStateManager>.Instance.GameTime + AutosaveEvery;
			SaveManager.SetCurrentSlot("AutoSave");
			QuickSave();
		}
	}

	public override void QuickSave()
	{
		// Rebuilds the DLC list from scratch each save, adding each app id once.
		CurrentDLCList.Clear();
		foreach (SaveMe item in _toSave)
		{
			if ((bool)item)
			{
				RefreshSceneName(item);
			}
			if (item is GoldDiggerS.SaveMe && (bool)((GoldDiggerS.SaveMe)item).MysellableObject)
			{
				List<uint> list = ((IEnumerable<SellableObject.DLC>)((GoldDiggerS.SaveMe)item).MysellableObject.AvailableInDLC).Select((SellableObject.DLC d) => d.AppId).ToList();
				foreach (uint current2 in list)
				{
					if (!CurrentDLCList.Contains(current2))
					{
						CurrentDLCList.Add(current2);
					}
				}
			}
		}
		base.QuickSave();
	}

	/// <summary>
	/// An object belongs to the area whose GameplayObjects is its parent or grandparent. Deeper
	/// nesting or no parent keeps the previous MySceneName, and if several areas match, the last
	/// one wins.
	/// </summary>
	private void RefreshSceneName(SaveMe sm)
	{
		if ((bool)((Component)sm).transform.parent)
		{
			foreach (AreaStreamer instance in AreaStreamer.Instances)
			{
				if (!((Object)instance.GameplayObjects == (Object)null))
				{
					if ((Object)((Component)sm).transform.parent == (Object)instance.GameplayObjects)
					{
						sm.MySceneName = instance.sceneName;
					}
					else if ((bool)((Component)sm).transform.parent.parent && (Object)((Component)sm).transform.parent.parent == (Object)instance.GameplayObjects)
					{
						sm.MySceneName = instance.sceneName;
					}
				}
			}
		}
	}

	private void CheckSanityOfGO()
	{
		_checkSanityEvery -= Time.unscaledDeltaTime;
		if (_checkSanityEvery > 0f)
		{
			return;
		}
		_checkSanityEvery = 0.2f;
		bool flag = false;
		// The player is teleported when its height leaves ±300 or becomes NaN.
		if (Singleton<Player>.IsInstanced() && ((Component)Singleton<Player>.Instance).gameObject.activeSelf && (((Component)Singleton<Player>.Instance).transform.position.y > 300f || ((Component)Singleton<Player>.Instance).transform.position.y < -300f || float.IsNaN(((Component)Singleton<Player>.Instance).transform.position.y)))
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("Auto reset: Player");
			}
			Singleton<PlayerTeleportPoints>.Instance.TeleportPlayer();
		}
		// A null entry stops this pass and triggers compaction, so entries after it are checked on
		// a later pass. Inactive objects are skipped, and out-of-bounds ones use the same ±300/NaN
		// test as the player.
		foreach (SaveMe item in _toSave)
		{
			if (item == null)
			{
				flag = true;
				Debug.LogWarning("Zniknol save z listy");
				break;
			}
			if (!((Component)item).gameObject.activeInHierarchy)
			{
				continue;
			}
			if (!(((Component)item).transform.position.y > 300f))
			{
				if (!(((Component)item).transform.position.y < -300f))
				{
					if (!float.IsNaN(((Component)item).transform.position.y))
					{
						continue;
					}
				}
			}
			ResetObject(item);
		}
		if (flag)
		{
			RemoveEmptySaveMe();
		}
	}

	/// <summary>
	/// The order matters. Objects without a Rigidbody are left alone, the player is teleported,
	/// other non-sellables are destroyed, and sellables go to the closest claim.
	/// </summary>
	private void ResetObject(SaveMe save)
	{
		SellableObject component = ((Component)save).GetComponent<SellableObject>();
		if ((Object)((Component)save).GetComponent<Rigidbody>() == (Object)null)
		{
			return;
		}
		if ((Object)((Component)save).gameObject == (Object)((Component)Singleton<Player>.Instance).gameObject)
		{
			Singleton<PlayerTeleportPoints>.Instance.TeleportPlayer();
			return;
		}
		if ((Object)component == (Object)null)
		{
			Object.Destroy(((Component)save).gameObject);
			return;
		}
		if (Debug.isDebugBuild)
		{
			Debug.Log("Auto reset: " + ((Object)((Component)save).gameObject).name);
		}
		Singleton<LaptopGlobalManager>.Instance.TeleportToClosestClaim(component);
	}

	private void RemoveEmptySaveMe()
	{
		// Iterates backwards so RemoveAt does not shift indexes that are still to be visited.
		for (int num = _toSave.Count - 1; num >= 0; num--)
		{
			if (_toSave[num] == null)
			{
				_toSave.RemoveAt(num);
			}
		}
	}

	/// <summary>
	/// Hides the gameplay root of matching areas. While Loaded, a controlled machine left inactive
	/// by this is unparented so it stays in the world. Outside Loaded, only the first match is
	/// handled.
	/// </summary>
	internal void DisableObjectsOnScene(string sceneName)
	{
		foreach (AreaStreamer instance in AreaStreamer.Instances)
		{
			if (instance.sceneName == sceneName && !((Object)instance.GameplayObjects == (Object)null))
			{
				((Component)instance.GameplayObjects).gameObject.SetActive(value: false);
				if (MyLoadingState != LoadingState.Loaded)
				{
					break;
				}
				if ((bool)Singleton<Player>.Instance.GetControlledMachine())
				{
					MachineController controlledMachine = Singleton<Player>.Instance.GetControlledMachine();
					if (!((Component)controlledMachine).gameObject.activeInHierarchy)
					{
						((Component)controlledMachine).transform.SetParent(null);
					}
				}
			}
		}
	}

	internal void EnableObjectsOnScene(string sceneName)
	{
		foreach (AreaStreamer instance in AreaStreamer.Instances)
		{
			if (instance.sceneName == sceneName && !((Object)instance.GameplayObjects == (Object)null))
			{
				// If several areas match, the last one becomes latestAreaLoaded.
				latestAreaLoaded = instance;
				((Component)instance.GameplayObjects).gameObject.SetActive(value: true);
			}
		}
	}

	private IEnumerator Unfreeze(Rigidbody[] bodies)
	{
		yield return null;
		foreach (Rigidbody rigidbody in bodies)
		{
			rigidbody.isKinematic = false;
		}
	}

	/// <summary>
	/// Only valid from Loaded. It shows the loading menu and reads the slot asynchronously into
	/// OnLoadSaveData.
	/// </summary>
	public void RequestLoad()
	{
		if (MyLoadingState != LoadingState.Loaded)
		{
			Debug.LogError("RequestLoad() for state " + MyLoadingState);
			return;
		}
		if (Singleton<MenuManager>.IsInstanced() && (bool)Singleton<MenuManager>.Instance.MyMenuLoading && !Singleton<MenuManager>.Instance.MyMenuLoading.IsOpen)
		{
			Singleton<MenuManager>.Instance.MyMenuLoading.Show(false);
		}
		SaveManager.LoadSaveData(FileName, OnLoadSaveData);
	}

	private void OnLoadSaveData(XmlData data, SaveManager.ERRORS err)
	{
		// Each failure returns to Loaded and hides an open loading menu; the second argument is 1
		// for read failures and 2 for the revision check.
		if (err != SaveManager.ERRORS.OK)
		{
			Debug.LogError(FileName + " load failed");
			SetLoadingState(LoadingState.Loaded);
			if (Singleton<MenuManager>.IsInstanced() && (bool)Singleton<MenuManager>.Instance.MyMenuLoading && Singleton<MenuManager>.Instance.MyMenuLoading.IsOpen)
			{
				Singleton<MenuManager>.Instance.MyMenuLoading.HideDelay(0.5f, 1);
			}
			return;
		}
		loadXmlData = data;
		if (loadXmlData == null)
		{
			Debug.LogError(FileName + " load failed 2");
			SetLoadingState(LoadingState.Loaded);
			if (Singleton<MenuManager>.IsInstanced() && (bool)Singleton<MenuManager>.Instance.MyMenuLoading && Singleton<MenuManager>.Instance.MyMenuLoading.IsOpen)
			{
				Singleton<MenuManager>.Instance.MyMenuLoading.HideDelay(0.5f, 1);
			}
			return;
		}
		// Rejects saves whose revision is newer than SaveData.LastUpdateRevision.
		if (loadXmlData.Revision > SaveData.LastUpdateRevision())
		{
			Debug.LogError("Wrong Revision load failed");
			SetLoadingState(LoadingState.Loaded);
			if (Singleton<MenuManager>.IsInstanced() && (bool)Singleton<MenuManager>.Instance.MyMenuLoading && Singleton<MenuManager>.Instance.MyMenuLoading.IsOpen)
			{
				Singleton<MenuManager>.Instance.MyMenuLoading.HideDelay(0.5f, 2);
			}
			return;
		}
		// On success, Update sees ReloadScene on the next frame and calls ReloadScene.
		SetLoadingState(LoadingState.ReloadScene);
	}

	/// <summary>
	/// In Loaded it finishes a load: hides the loading UI, notifies missions and restarts the
	/// autosave timer. In WaitForLoad it moves to ApplyChanges so the next Update applies the data.
	/// </summary>
	public void NotifySceneLoaded()
	{
		if (MyLoadingState == LoadingState.Loaded)
		{
			if (Singleton<MenuManager>.IsInstanced() && (bool)Singleton<MenuManager>.Instance.MyMenuLoading && Singleton<MenuManager>.Instance.MyMenuLoading.IsOpen)
			{
				Singleton<MenuManager>.Instance.MyMenuLoading.HideDelay(2f, 0);
			}
			if (Singleton<MissionLoadingManager>.IsInstanced())
			{
				Singleton<MissionLoadingManager>.Instance.NotifyReadyToPlay();
			}
			if ((bool)LoadingScreen)
			{
				LoadingScreen.Hide();
			}
			toNextSave = Singleton<GameStateManager>.Instance.GameTime + AutosaveEvery;
		}
		else if (MyLoadingState == LoadingState.WaitForLoad)
		{
			SetLoadingState(LoadingState.ApplyChanges);
		}
		else
		{
			Debug.LogError("NotifySceneLoaded() for state " + MyLoadingState);
		}
	}

	/// <summary>
	/// ApplyChanges counts as neither loading nor loaded.
	/// </summary>
	public bool IsLoading()
	{
		if (MyLoadingState != LoadingState.ReloadScene)
		{
			return MyLoadingState == LoadingState.WaitForLoad;
		}
		return true;
	}

	public bool IsLoaded()
	{
		if (MyLoadingState == LoadingState.Loaded)
		{
			return !WasLoadingLatsFrame;
		}
		return false;
	}

	/// <summary>
	/// When the player object is inactive, saving needs a controlled machine, and the reasons list
	/// and pause are not checked in that branch. When it is active, there must be no blocking
	/// reasons, and any pause must include one from "MenuManager".
	/// </summary>
	public bool CheckCanSave()
	{
		if (!((Component)Singleton<Player>.Instance).gameObject.activeSelf)
		{
			if (Singleton<Player>.Instance.GetControlledMachine() == null)
			{
				return false;
			}
		}
		else
		{
			if (CannotSaveReasons.Count > 0)
			{
				return false;
			}
			if (PauseManager.IsPaused() && !Singleton<PauseManager>.Instance.IsPaused("MenuManager"))
			{
				return false;
			}
		}
		return true;
	}

	private void ReloadScene()
	{
		if (MyLoadingState != LoadingState.ReloadScene)
		{
			Debug.LogError("ReloadScene() for state " + MyLoadingState);
		}
		else if (loadXmlData == null)
		{
			SaveManager.LoadSaveData(FileName, OnLoadSaveDataReload);
		}
		else
		{
			OnLoadSaveDataReload(loadXmlData, SaveManager.ERRORS.OK);
		}
	}

	private void OnLoadSaveDataReload(XmlData data, SaveManager.ERRORS err)
	{
		XmlData xmlData = data;
		if (err != SaveManager.ERRORS.OK || xmlData == null)
		{
			Debug.LogError(FileName + " load failed");
			return;
		}
		// WaitForLoad is set before the mission coroutine starts, so NotifySceneLoaded takes its
		// WaitForLoad branch. The player's scene comes from the saved object named "Player", or
		// stays empty if there is none.
		SetLoadingState(LoadingState.WaitForLoad);
		string text = xmlData.SceneName;
		XmlGameObject xmlGameObject = xmlData.GameObjects.FirstOrDefault((XmlGameObject d) => d.Name == "Player");
		string text2 = string.Empty;
		if (xmlGameObject != null)
		{
			text2 = xmlGameObject.SceneName;
		}
		StartCoroutine(Singleton<LevelLoadingManager>.Instance.LoadMission(text, 0.25f, text2));
	}

	private void LoadScene(string sceneName)
	{
	}

	public override void OnSave(SaveManager.ERRORS err)
	{
		base.OnSave(err);
		// The screenshot and summary are written whatever err holds.
		StartCoroutine(SaveScreenshotAndInfo());
	}

	private IEnumerator SaveScreenshotAndInfo()
	{
		// Waits for the end of the frame, then renders the main camera into a temporary texture
		// with the UI layer culled and Blur off, and restores both afterwards.
		yield return new WaitForEndOfFrame();
		RenderTexture currentRT = RenderTexture.active;
		Camera camera = Camera.main;
		RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
		camera.targetTexture = rt;
		Texture2D screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		RenderTexture.active = rt;
		int oldmask = camera.cullingMask;
		camera.cullingMask = camera.cullingMask & NotUIMask;
		if ((Object)Blur == (Object)null)
		{
			Blur = Camera.main.gameObject.GetComponent<Blur>();
		}
		bool oldBlur = false;
		if ((bool)Blur)
		{
			oldBlur = Blur.enabled;
			Blur.enabled = false;
		}
		camera.Render();
		if ((bool)Blur)
		{
			Blur.enabled = oldBlur;
		}
		camera.cullingMask = oldmask;
		screenShot.ReadPixels(new Rect(0f, 0f, (float)Screen.width, (float)Screen.height), 0, 0);
		screenShot.Apply();
		camera.targetTexture = null;
		RenderTexture.active = currentRT;
		// Scales to 360 pixels high while keeping the aspect ratio; for example, 1920x1080 gives
		// scale 3 and 640x360.
		float scale = (float)Screen.height / 360f;
		float newW = (float)Screen.width / scale;
		TextureScale.Bilinear(screenShot, (int)newW, 360);
		byte[] ScreenshotData = screenShot.EncodeToJPG();
		Object.Destroy(screenShot);
		rt.Release();
		Object.Destroy(rt);
		File.WriteAllBytes(SaveManager.GetSlotSavePath() + "/Screenshot.jpg", ScreenshotData);
		SmallDescription desc = new SmallDescription();
		desc.DayCount = Singleton<GameStateManager>.Instance.DayCount;
		// Gold is converted from grams to ounces; cash is rounded to a whole number.
		desc.Oz = Singleton<GameStateManager>.Instance.Gold * GameStateManager.gram2oz;
		desc.Cash = Mathf.RoundToInt(Singleton<GameStateManager>.Instance.Cash);
		desc.Owned = Singleton<LaptopGlobalManager>.Instance.GetOwned();
		desc.Rented = Singleton<LaptopGlobalManager>.Instance.GetRented();
		SaveManager.Save("SmallDescription.txt", desc, SaveManager.GetCurrentSlotName(), true);
	}

	private void onSaveScreenshot(SaveManager.ERRORS obj)
	{
	}

	protected override bool ApplySaveDataToScene()
	{
		// Pauses under the "load" key and puts any controlled machine into free-walk before the
		// base pass restores objects. If the base pass fails, UI input is enabled, the game
		// unpauses and scene 0 loads.
		Singleton<PauseManager>.Instance.SetGamePaused(true, "load");
		MachineController controlledMachine = Singleton<Player>.Instance.GetControlledMachine();
		if ((Object)controlledMachine != (Object)null)
		{
			controlledMachine.EnterVehicle.SetFreeWalkState();
		}
		if (!base.ApplySaveDataToScene())
		{
			InputManager.EnableMap("UI", true, false);
			Singleton<PauseManager>.Instance.SetGamePaused(false, "load");
			SceneManager.LoadSceneAsync(0);
			return false;
		}
		Dictionary<string, AreaStreamer> dictionary = new Dictionary<string, AreaStreamer>();
		foreach (AreaStreamer instance in AreaStreamer.Instances)
		{
			// Add throws if two AreaStreamers share a sceneName.
			dictionary.Add(instance.sceneName, instance);
		}
		EnableObjectsOnScene(Singleton<Player>.Instance.MySaveMe.MySceneName);
		foreach (XmlGameObject gameObject in loadXmlData.GameObjects)
		{
			// Loaded objects that sit at the root, have a prefab and belong to a known area are
			// moved under that area's GameplayObjects.
			if ((bool)gameObject.MyGameObject && (Object)gameObject.MyGameObject.transform.parent == (Object)null && dictionary.ContainsKey(gameObject.SceneName) && (bool)GetPrefab(gameObject.SaveID))
			{
				gameObject.MyGameObject.transform.SetParent(dictionary[gameObject.SceneName].GameplayObjects);
			}
		}
		foreach (XmlGameObject gameObject2 in loadXmlData.GameObjects)
		{
			if (gameObject2.MarkForReset)
			{
				ResetObject(gameObject2.MyGameObject.GetComponent<SaveMe>());
			}
		}
		// Restores the machine camera scripts, or reactivates the player if it is on foot but
		// inactive.
		MachineController controlledMachine2 = Singleton<Player>.Instance.GetControlledMachine();
		if ((Object)controlledMachine2 != (Object)null)
		{
			controlledMachine2.EnterVehicle.SetCameraScripts();
		}
		else if (!((Component)Singleton<Player>.Instance).gameObject.activeInHierarchy)
		{
			((Component)Singleton<Player>.Instance).gameObject.SetActive(value: true);
		}
		InputManager.UpdatePlayerState();
		Singleton<PauseManager>.Instance.SetGamePaused(false, "load");
		// Marks the load frame, clears save blockers and finishes through NotifySceneLoaded.
		// CheckSanityOfGO still follows its own timer.
		WasLoadingLatsFrame = true;
		CannotSaveReasons.Clear();
		NotifySceneLoaded();
		CheckSanityOfGO();
		return true;
	}

	protected override void UpdateGameHint(int saverev, int myrev)
	{
	}

	protected override void UpdateError(int saverev, int myrev)
	{
	}

	protected override bool TryConvert(XmlGameObject o)
	{
		// Listed legacy save IDs are read by field name. The first two are converted only up to
		// the given SaveRev, the others always, and unknown IDs return false.
		switch (o.SaveID)
		{
		case "11489868":
			if (SaveRev <= 5141)
			{
				o.DeserializeByNames();
				return true;
			}
			break;
		case "11450128":
			if (SaveRev <= 5428)
			{
				o.DeserializeByNames();
				return true;
			}
			break;
		case "114875":
			o.DeserializeByNames();
			return true;
		case "11439498":
			o.DeserializeByNames();
			return true;
		case "Power_Generator":
			o.DeserializeByNames();
			return true;
		}
		return false;
	}

	protected override bool UpdateRevision(XmlData xmlData)
	{
		return base.UpdateRevision(xmlData);
	}

	/// <summary>
	/// Linear search by Unity object name that returns the first match, or null if none matches.
	/// </summary>
	public Blueprint GetBlueprint(string name)
	{
		Blueprint[] blueprints = Blueprints;
		foreach (Blueprint blueprint in blueprints)
		{
			if (((Object)blueprint).name == name)
			{
				return blueprint;
			}
		}
		return null;
	}
}
