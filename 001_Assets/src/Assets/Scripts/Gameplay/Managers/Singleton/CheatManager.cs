/*
 * Holds debug and cheat controls: teleporting the player between the MachineControllers in the
 * scene, toggling the HUD, opening the SRDebugger bug report sheet on F6, and god mode driven by
 * an SROptions event. A switch runs as a coroutine. It fades the screen, exits the current
 * machine, waits several frames and then enters the target machine without animation.
 * _canEnterNext blocks new switches for the whole sequence. CheatsEnabled is a static flag that
 * other managers read, for example to allow achievement hotkeys.
 */
#pragma warning disable
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Fabric;
using SRDebugger;
using SRDebugger.Services;
using SRDebugger.UI.Controls;
using SRF;
using SRF.Service;
using TMPro;

public class CheatManager : Singleton<CheatManager> {
    public enum ControllerType { Fuel, Battery, Pressure }
    public AudioClip AccessGrantedClip;

    /// <summary>
    /// This is a snapshot from FindObjectsOfType, taken again before each switch so that newly
    /// spawned machines are included. Next and previous cycle through it in whatever order Unity
    /// returned.
    /// </summary>
    private MachineController[] AllMachineControllers;
    /// <summary>
    /// This is false while EnterMachine runs, so repeated teleport presses cannot start overlapping
    /// switches.
    /// </summary>
    private bool _canEnterNext = true;
    public static bool ShowCheats;
    public static bool CheatsEnabled = false;

    private AudioSource MySource;

    private List<KeyCode> GoldCode;
    private int GoldCodeId;

    public Transform LotSpawningPoint;

    private bool _pasued;

    public GameObject ToolTipPrefab;

    internal bool BlockCheats;

    public override void Awake() {
        RefreshControllers();

        MySource = Utils.GetNewUIAudioSource(gameObject, false, AccessGrantedClip);

        GoldCode = new List<KeyCode>();
        GoldCode.Add(KeyCode.R);
        GoldCode.Add(KeyCode.I);
        GoldCode.Add(KeyCode.C);
        GoldCode.Add(KeyCode.H);
        GoldCode.Add(KeyCode.I);
        GoldCode.Add(KeyCode.E);
        GoldCode.Add(KeyCode.R);
        GoldCode.Add(KeyCode.I);
        GoldCode.Add(KeyCode.C);
        GoldCode.Add(KeyCode.H);

        GoldCodeId = 0;
    }

    /// <summary>
    /// "Player In Machine" holds false when on foot but the machine's type name when driving. The
    /// position entry is the player's or the machine's to match.
    /// </summary>
    private Dictionary<string, object> BugReport_GetGameData() {
        var ret = new Dictionary<string, object>();

        var localMachine = Player.Instance.GetControlledMachine();

        if (localMachine == null) {
            ret.Add("Player In Machine", false);
            ret.Add("Player Position", Player.Instance.transform.position);
        }

        else {
            ret.Add("Player In Machine", localMachine.GetType().Name);
            ret.Add("Machine Position", localMachine.transform.position);
        }

        return ret;
    }

    void Start() {
        // God mode is switched from the SRDebugger options panel through this event rather than by
        // a key.
        SROptions.Current.OnToggleGodMode += ToggleGodMode;
    }

    void RefreshControllers() {
        AllMachineControllers = FindObjectsOfType(typeof(MachineController)) as MachineController[];
    }

    // Update is called once per frame
    void Update() {
        // Teleporting is ignored during gold panning, while paused, or while a previous switch is
        // still running.
        if (_canEnterNext && InputManager.GetButtonDown("TeleportNext") && !Player.Instance.InGoldPanning && !PauseManager.IsPaused()) {
            EnterNextMachine();
        }

        if (_canEnterNext && InputManager.GetButtonDown("TeleportPrev") && !Player.Instance.InGoldPanning && !PauseManager.IsPaused()) {
            EnterPrevMachine();
        }

        if (InputManager.GetButtonDown("ToggleHUD")) {
            ToggleHUD();
        }

        if (Input.anyKeyDown && Input.GetKeyDown(KeyCode.F6)) {
            // If SRDebugger is disabled it is initialised on demand, so the bug report sheet can
            // still open.
            if (!SRDebugger.Settings.Instance.IsEnabled) {
                SRDebug.Init();
            }

            SRDebug.Instance.ShowBugReportSheet(null);
        }
    }

    public bool IsPaused() {
        return _pasued;
    }

    /// <summary>
    /// Flips free-cam and the pause state together under the "FreeCam" reason. It does nothing when
    /// no PauseManager exists.
    /// </summary>
    void PasueGame() {
        if (!Singleton<PauseManager>.IsInstanced()) {
            return;
        }

        _pasued = !_pasued;

        Camera.main.GetComponent<FreeCam>().UseFlyCam(_pasued);
        Singleton<PauseManager>.Instance.SetGamePaused(_pasued, "FreeCam");
    }

    /// <summary>
    /// Each machine's flag is inverted on its own, so machines that differed before still differ
    /// afterwards.
    /// </summary>
    void ToggleControllers(ControllerType type) {
        foreach (MachineController m in AllMachineControllers) {
            switch (type) {
                case ControllerType.Fuel:
                    m.Fuel.Enabled = !m.Fuel.Enabled;
                    break;

                case ControllerType.Battery:
                    m.Battery.Enabled = !m.Battery.Enabled;
                    break;

                case ControllerType.Pressure:
                    m.Pressure.Enabled = !m.Pressure.Enabled;
                    break;
            }
        }
    }

    /// <summary>
    /// Moves forward with wraparound. With 3 machines and index 2 controlled, the target is (2+1)%3
    /// = 0. If the current machine cannot be exited yet, it returns without switching. If nothing
    /// is controlled, it enters machine 0.
    /// </summary>
    void EnterNextMachine() {
        RefreshControllers();

        if (AllMachineControllers.Length == 0) {
            return;
        }

        for (int i = 0; i < AllMachineControllers.Length; i++) {
            if (AllMachineControllers[i].IsControlled() && AllMachineControllers.Length > 1) {
                bool exitEnded = AllMachineControllers[i].EnterVehicle.CanExitMachine();

                if (exitEnded) {
                    StopAllCoroutines();

                    StartCoroutine(EnterMachine(AllMachineControllers[i], AllMachineControllers[(i + 1) % AllMachineControllers.Length]));
                }

                return;
            }
        }

        //If player is not controlling anything.
        if (AllMachineControllers.Length > 0) {
            StopAllCoroutines();
            StartCoroutine(EnterMachine(null, AllMachineControllers[0]));
        }
    }

    /// <summary>
    /// Mirrors EnterNextMachine going backwards. With 3 machines and index 0 controlled, i-1 is
    /// negative, so the target wraps to index 2.
    /// </summary>
    void EnterPrevMachine() {
        RefreshControllers();

        if (AllMachineControllers.Length == 0) {
            return;
        }

        for (int i = AllMachineControllers.Length - 1; i >= 0; i--) {
            if (AllMachineControllers[i].IsControlled() && AllMachineControllers.Length > 1) {
                bool exitEnded = AllMachineControllers[i].EnterVehicle.CanExitMachine();

                if (exitEnded) {
                    StopAllCoroutines();

                    if (i-1 >= 0) {
                        StartCoroutine(EnterMachine(AllMachineControllers[i], AllMachineControllers[i-1]));
                    }

                    else {
                        StartCoroutine(EnterMachine(AllMachineControllers[i], AllMachineControllers[AllMachineControllers.Length-1]));
                    }
                }

                return;
            }
        }

        //If player is not controlling anything.
        if (AllMachineControllers.Length > 0) {
            StopAllCoroutines();
            StartCoroutine(EnterMachine(null, AllMachineControllers[0]));
        }
    }

    public IEnumerator EnterMachine(MachineController lastmachine, MachineController machine) {
        _canEnterNext = false;

        // Opacity is reset to 0 before FadeIn(2), so every switch starts from the same fade value.
        Camera.main.GetComponent<FadeCamera>().opacity = 0;
        Camera.main.GetComponent<FadeCamera>().FadeIn(2);

        //Don't do any animation yet, just fade in and fade out the screen
        //Wait three frames, to make sure that all scripts understand that player have exited the machine

        yield return new WaitForEndOfFrame();
        // The old machine is exited only after the first end of frame. Both its controller and its
        // EnterVehicle are told to exit.
        if (lastmachine) {
            lastmachine.ExitMachine();
            lastmachine.EnterVehicle.ExitMachine(true);
        }

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // After entering, switching stays blocked for another two seconds.
        machine.EnterToVehicleNoAnim(0);

        yield return new WaitForSeconds(2f);

        _canEnterNext = true;
    }

    void ToggleGodMode(bool toggle) {
        // Enabling god mode while dead heals 1 so the player is alive again. Disabling it changes
        // nothing else.
        Player.Instance.God = toggle;

        if (Player.Instance.God && !Player.Instance.IsAlive()) {
            Player.Instance.HealDamage(1f);
        }
    }

    void SkipMissionObjective()
    {
        MissionManager.Instance.SkipObjective();
    }

    void ToggleHUD() {
        HUD.Instance.gameObject.SetActive(!HUD.Instance.gameObject.activeSelf);
    }

    void ToggleGearbox() {
        // This uses the cached list without refreshing it, so machines spawned since the last
        // teleport are not affected.
        foreach(MachineController m in AllMachineControllers) {
            var v = !m.AutoGears;

            m.AutoGears = v;
        }
    }
}
