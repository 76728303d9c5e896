/*
 * Runs scene changes as a timed sequence on an object that survives loads. LoadMission or
 * LoadMainMenu fill the loading screen and call LoadLevel, which pauses music, hides the HUD and
 * starts a coroutine that fades to black while raising this object's sound. It then waits for
 * AllRadioSongsUnloaded, shows the loading screen, blocks input and sets LevelToLoad. Update
 * starts the async load from that name, bobs the icons, and on completion reapplies saved options
 * and notifies the checkpoint manager. NotifyReadyToPlay then hides the loading screen, unblocks
 * input, restores music and HUD, and fades the black away.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MissionLoadingManager : Singleton<MissionLoadingManager> {
    [Header ("Canvases:")]
    public CanvasGroup LoadingScreenGroup;
    public CanvasGroup FadeGroup;
    [Header ("Loading Screen:")]
    public Text MissionName;
    public Text MissionLocation;
    public Text LoadingText;
    public Image LoadingScreen;
    public Image IconBody;
    public Image IconHook;
    public float BodySpeed;
    public float BodyAmplitude;
    public float HookSpeed;
    public float HookAmlpitude;
    [Header ("Missions:")]
    public List<MissionScreen> MissionScreens;

    private MissionNumber MissionToLoad;
    private bool TimeTrial;
    private bool LoadCredits;

    private AsyncOperation AsyncLoading;
    private string LevelToLoad = string.Empty;

    private Vector3 DefaultIconBodyPos;
    private Vector3 DefaultIconHookRot;

    public bool AfterMissionComplete { get; set; }

    private bool DebugStates = true;

    public override void Awake () {
        base.Awake ();

        // Detached first because DontDestroyOnLoad only applies to root objects.
        transform.parent = null;
        DontDestroyOnLoad (gameObject);
        MySource = GetComponent<AudioSource> ();
    }

    private bool PreloadTime = false;

    private void Start () {
        ApplyOptions ();
    }

    private void Update () {
        // The name set by LoadLevelAsync is consumed here on the next frame and cleared, so the
        // load starts only once.
        if (LevelToLoad != string.Empty) {
            if (DebugStates)
                Debug.Log ("Loading " + LevelToLoad);
            AsyncLoading = SceneManager.LoadSceneAsync (LevelToLoad);
            LevelToLoad = string.Empty;
        }

        // PreloadTime keeps the icons moving during the fade and song wait, before AsyncLoading
        // exists.
        if (PreloadTime || AsyncLoading != null) {
            Vector3 bodyPos = IconBody.transform.localPosition;
            // The body bobs on a sine around its default height; with BodyAmplitude 5 it moves
            // between 5 below and 5 above it.
            bodyPos.y = DefaultIconBodyPos.y + Mathf.Sin (Time.time * BodySpeed) * BodyAmplitude;
            IconBody.transform.localPosition = bodyPos;

            Vector3 hookPos = IconHook.transform.localEulerAngles;
            hookPos.z = DefaultIconHookRot.z + Mathf.Sin (Time.time * HookSpeed) * HookAmlpitude;
            IconHook.transform.localEulerAngles = hookPos;
        }

        // Options are reapplied after every load so audio sources and managers present in the new
        // scene pick up the saved settings.
        if (AsyncLoading != null && AsyncLoading.isDone) {
            if (DebugStates)
                Debug.Log ("Loaded!");
            AsyncLoading = null;
                        ApplyOptions ();
            ((CheckpointManager)SaveSystem.Singleton<SaveSystem.CheckPointManagerBase>.Instance).NotifySceneLoaded ();
        }
    }

    public Sprite GetScreenFor (MissionNumber missionNumber) {
        // Needs exactly one MissionScreens entry per mission: SingleOrDefault throws on
        // duplicates, and a missing entry yields null before Screen is read.
        return MissionScreens.SingleOrDefault (p => p.Mission == missionNumber).Screen;
    }

    public MissionNumber GetMissionToLoad () {
        return MissionToLoad;
    }

    public bool IsTimeTrial () {
        return TimeTrial;
    }

    public bool ShouldLoadCredits () {
        return LoadCredits;
    }

    private LocalizationKey GetMissionName (MissionNumber missionNumber) {
        // Takes the two characters after the first one in the enum name, so a value named X07
        // would give MISSION_NAME_07.
        return (LocalizationKey) ("MISSION_NAME_" + missionNumber.ToString ().Substring (1, 2));
    }

    private LocalizationKey GetMissionLocationName (MissionNumber missionNumber) {
        // Drops the first four characters of the mission's scene enum name and uppercases the rest
        // to build the key.
        return (LocalizationKey) ("LOCATION_" + MissionData.Missions[missionNumber].ToString ().Substring (4).ToUpper ());
    }

    public void LoadMission (MissionNumber missionNumber, bool timeTrial = false) {
        MissionToLoad = missionNumber;
        TimeTrial = timeTrial;

        LoadingScreen.sprite = GetScreenFor (missionNumber);
        MissionName.text = GetMissionName (missionNumber).GetLocalized ();
        MissionLocation.text = GetMissionLocationName (missionNumber).GetLocalized ();

        // The scene name is the name of the enum value that MissionData.Missions maps this mission
        // to.
        LoadLevel (MissionData.Missions[missionNumber].ToString ());
    }

    public void LoadMainMenu (bool loadCredits = false) {
        LoadCredits = loadCredits;

        // Integer Random.Range excludes the upper bound, so one of mission values 1 to 13 supplies
        // the background.
        LoadingScreen.sprite = GetScreenFor ((MissionNumber) UnityEngine.Random.Range (1, 14));
        MissionName.text = string.Empty;
        MissionLocation.text = string.Empty;

        LoadLevel ("main_menu");
    }

    public void NotifyReadyToPlay () {
        PreMissionStart ();
    }

    public void NotifyAllSongsUnloaded () {
        AllRadioSongsUnloaded = true;
    }

    private void LoadLevel (string name) {
        PreBlackOut ();
        // A 0.25 second fade to black comes before the actual scene load.
        StartCoroutine (LoadLevelAsync (name, 0.25f));
    }

    private void PreBlackOut () {
        if (DebugStates)
            Debug.Log ("PreBlackOut");

        if (MusicManager.IsInstanced ())
            MusicManager.Instance.SetPaused (true, true);

        if (PauseManager.IsInstanced ())
            PauseManager.Instance.SetHUDHidden (true, "Reload");

        // This clip's volume is then raised by BlackOut in step with the black overlay.
        MySource.Play ();
    }

    private void BlackOut (float pct) {
        FadeGroup.alpha = pct;
        MySource.volume = pct;
    }

    private void PreLoading () {
        if (DebugStates)
            Debug.Log ("PreLoading");

        LoadingScreenGroup.alpha = 1;
        FadeGroup.alpha = 0;

        // Input stays blocked from here until PreMissionStart.
        if (InputManager.IsInstanced ())
            InputManager.SetAllInputBlocked (true);
    }

    AudioSource MySource;

    /// <summary>
    /// Reached only through NotifyReadyToPlay; it switches from the loading screen back to a full
    /// black overlay, so the fade-out starts from black.
    /// </summary>
    private void PreMissionStart () {
        if (DebugStates)
            Debug.Log ("PreMissionStart");

        if (LoadingScreenGroup)
            LoadingScreenGroup.alpha = 0;

        if (FadeGroup)
            FadeGroup.alpha = 1;

        if (MusicManager.IsInstanced ())
            MusicManager.Instance.SetPaused (true, true);

        if (InputManager.IsInstanced ())
            InputManager.SetAllInputBlocked (false);

        PreFadeToMission ();
    }

    private bool AllRadioSongsUnloaded = true;
    private void PreFadeToMission () {
        if (DebugStates)
            Debug.Log ("PreFadeToMission");

        if (MusicManager.IsInstanced ())
            MusicManager.Instance.SetPaused (false, true);

        if (PauseManager.IsInstanced ())
            PauseManager.Instance.SetHUDHidden (false, "Reload");

        StartCoroutine (LoadMission (0.25f));
    }

    private void FadeToMission (float pct) {
        // Inverse of BlackOut: at pct 0.4 the overlay and the sound are both at 0.6.
        MySource.volume = 1f - pct;
        FadeGroup.alpha = 1f - pct;
    }

    private void PostFadeToMission () {
        if (DebugStates)
            Debug.Log ("PostFadeToMission");
    }

    /// <summary>
    /// The fade advances by scaled frame time; with duration 0.25 at 60 frames per second it takes
    /// about 15 frames.
    /// </summary>
    private IEnumerator LoadLevelAsync (string levelName, float duration) {
        float timer = 0f;
        PreloadTime = true;
        while (timer < duration) {
            timer += Time.deltaTime;
            BlackOut (timer / duration);
            yield return null;
        }
        //once blackout is completed, wait until all the songs are removed
        while (!AllRadioSongsUnloaded)
            yield return null;
        
        PreloadTime = false;
        PreLoading ();
        // Setting the name last hands off to Update, which starts LoadSceneAsync on the following
        // frame.
        LevelToLoad = levelName;
    }

    private IEnumerator LoadMission (float duration) {
        float timer = 0f;

        while (timer < duration) {
            timer += Time.deltaTime;
            FadeToMission (timer / duration);
            yield return null;
        }
        PostFadeToMission ();
        yield return null;
    }

    private void ApplyOptions () {
        SaveSystem.SaveData settings = SaveSystem.SaveManager.GetSettingsData ();

        if (MusicManager.IsInstanced ()) {
            // Audio sources anywhere, including inactive ones, that have no mixer group are routed
            // into the sound effects group so the master volume reaches them.
            AudioSource[] audioSources = Resources.FindObjectsOfTypeAll<AudioSource> ();

            foreach (AudioSource audioSource in audioSources)
                if (audioSource.outputAudioMixerGroup == null)
                    audioSource.outputAudioMixerGroup = MusicManager.Instance.SfxGroup;

            // Stored volumes are mapped through a square root onto the mixer range -80 to 0; a
            // setting of 0.25 gives a square root of 0.5 and a value of -40.
            if (settings.HasKey ("OPTIONS_VOLUME_MASTER"))
                MusicManager.Instance.SfxGroup.audioMixer.SetFloat ("masterVolume", Mathf.Lerp (-80, 0, Mathf.Sqrt (settings.GetFloat ("OPTIONS_VOLUME_MASTER"))));

            if (settings.HasKey ("OPTIONS_VOLUME_RADIO"))
                MusicManager.Instance.RadioGroup.audioMixer.SetFloat ("radioVolume", Mathf.Lerp (-80, 0, Mathf.Sqrt (settings.GetFloat ("OPTIONS_VOLUME_RADIO"))));
        }

        if (InputManager.IsInstanced ()) {
            if (settings.HasKey ("OPTIONS_INVERT_X"))
                InputManager.InvertX = settings.GetInt ("OPTIONS_INVERT_X") == 1;

            if (settings.HasKey ("OPTIONS_INVERT_Y"))
                InputManager.InvertY = settings.GetInt ("OPTIONS_INVERT_Y") == 1;

            if (settings.HasKey ("OPTIONS_MOUSE_SENSIVITY"))
                InputManager.MouseSensivity = settings.GetFloat ("OPTIONS_MOUSE_SENSIVITY");

            if (settings.HasKey ("OPTIONS_PAD_SENSIVITY"))
                InputManager.PadSensivity = settings.GetFloat ("OPTIONS_PAD_SENSIVITY");

            if (settings.HasKey ("OPTIONS_PAD_SENSIVITY"))
                InputManager.PadSensivity = settings.GetFloat ("OPTIONS_PAD_SENSIVITY");

            if (settings.HasKey ("WALK_RUN"))
                InputManager.WalkRun = settings.GetInt ("WALK_RUN") == 1;
        }
    }
}
