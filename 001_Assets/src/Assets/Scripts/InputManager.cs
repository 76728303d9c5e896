/*
 * Routes game input through the first Rewired player, gates every query on AllInputBlocked and
 * scales mouse-look axes by the sensitivity and invert settings. Each frame, Update opens the
 * pause, journal or map menu and clears held-axis records. CheckLastController then detects
 * switches between keyboard/mouse and joystick and re-runs the same refresh used on connect and
 * disconnect. UpdatePlayerState picks a map name from the player's state and controlled machine.
 * EnableMap turns on that map, plus Default if asked, with the joystick layout saved under the map
 * name plus "CurrentLayout". CurrentMap and CurrentDefaultEnabled keep the last EnableMap call so
 * RefreshMaps can repeat it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GoldDigger;
using GoldDigger.UI;
using Rewired;
using SaveSystem;
using SRDebugger.UI.Other;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class InputManager : Singleton<InputManager>
{
    /// <summary>
    /// Signature shared by the three controller-change events; the argument is the controller type
    /// just switched to.
    /// </summary>
    public delegate void OnUsedControllerChange(ControllerType controllerType);

    /// <summary>
    /// Multiplier for Mouse X and Mouse Y when the active device is keyboard; PadSensivity plays
    /// the same role for joysticks. At 0.5, a mouse axis reading 0.4 comes back from GetAxis as
    /// 0.2.
    /// </summary>
    public static float MouseSensivity = 0.5f;
    public static float PadSensivity = 0.5f;

    /// <summary>
    /// Coarse device track used by CheckLastController: keyboard and mouse both count as Keyboard,
    /// so only a move to or from a joystick changes it.
    /// </summary>
    private static ControllerType LastUsedControllerType = ControllerType.Keyboard;
    /// <summary>
    /// Id of the last used joystick; joystick map lookups and the controller-name checks use it. It
    /// changes only when a joystick becomes the last active controller.
    /// </summary>
    public static int LastID = 0;
    public static bool WalkRun = false;
    public static bool ForDefaultLayout = false;
    /// <summary>
    /// Parallel to AxlesHoldFrame: entries at the same index belong together, so Update removes
    /// both at once when the axis reads zero.
    /// </summary>
    private static List<string> AxlesHold = new List<string>();
    private static List<int> AxlesHoldFrame = new List<int>();
    /// <summary>
    /// Names whose double-axis state GetDoubleAxisDown has already reported; a name stays until
    /// GetDoubleAxis turns false, so the down event fires once per hold.
    /// </summary>
    private static List<string> DoubleAxlesHold = new List<string>();

    /// <summary>
    /// When true, every Get* query returns 0 or false; it is set directly through
    /// SetAllInputBlocked, including from the bug report sheet.
    /// </summary>
    public bool AllInputBlocked;
    private bool PauseMenuBlocked;
    public static bool InvertX;
    public static bool InvertY;
    private static InputDevice MyInputDevice;
    public MachineController[] Machines;
    /// <summary>
    /// Map name from the last EnableMap call; RefreshMaps and GetAxisNegativePositive read it.
    /// </summary>
    private static string CurrentMap;
    private static bool CurrentDefaultEnabled;
    /// <summary>
    /// Time.timeSinceLevelLoad of the last button press seen by CheckAfk.
    /// </summary>
    public float Lastinputusage;
    public float TimeSinceLastInputUsage;

    /// <summary>
    /// Set of reasons holding the pause menu shut; PauseMenuBlocked is recomputed as "any reason
    /// present" after each change.
    /// </summary>
    private List<string> PauseMenuBlockedReasons = new List<string>();
    /// <summary>
    /// Map category used by GetActionKey and GetActionKeys; it is separate from the static
    /// CurrentMap written by EnableMap.
    /// </summary>
    internal string CurrentMapName = string.Empty;
    private bool FromMouseToKeyboard;
    /// <summary>
    /// Exact device track that tells mouse from keyboard; it drives onMouseToKeyboard and
    /// onKeyboardToMouse.
    /// </summary>
    public ControllerType LastWithMouse;
    public Rewired.Controller prev_controller;

    public event OnUsedControllerChange onUsedControllerChange;
    public event OnUsedControllerChange onMouseToKeyboard;
    public event OnUsedControllerChange onKeyboardToMouse;

    public event Action OnConnectDisconect;

    public static event Action OnMapChanged;

    /// <summary>
    /// Subscribes to Rewired connect and disconnect events, then loads the invert options. A stored
    /// value counts as inverted only when it equals 1, and a missing key leaves the axis
    /// uninverted.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        ReInput.ControllerConnectedEvent += OnControllerConnectedDisconnected;
        ReInput.ControllerDisconnectedEvent += OnControllerConnectedDisconnected;
        var data = SaveManager.GetSettingsData();
        if (data.HasKey("OPTIONS_INVERT_X"))
            InvertX = data.GetInt("OPTIONS_INVERT_X") == 1;
        else
            InvertX = false;
        if (data.HasKey("OPTIONS_INVERT_Y"))
            InvertY = data.GetInt("OPTIONS_INVERT_Y") == 1;
        else
            InvertY = false;
        // Opening the bug report sheet passes its flag straight to SetAllInputBlocked.
        BugReportSheetController.OnOnEnable += SetAllInputBlocked;
    }

    /// <summary>
    /// The event argument is never read, which is why CheckLastController can pass null to force
    /// the same refresh after a device switch.
    /// </summary>
    private void OnControllerConnectedDisconnected(ControllerStatusChangedEventArgs obj)
    {
        // Rebuilds the walker's control scheme for the current device, treating anything other
        // than keyboard as a joystick.
        RigidbodyFPSWalker.GetControlScheme(true, !IsKeyboard());

        foreach (var machine in Machines)
        {
            // Calls each machine's GetAllControlSchemes through reflection with a null target, so
            // the method has to be static and take one bool.
            machine.GetType().GetMethod("GetAllControlSchemes").Invoke(null, new object[] {true});
        }

        if (OnConnectDisconect != null)
            OnConnectDisconect();

        // Map re-selection comes after the schemes and listeners, so the map that fits the
        // player's state is enabled again for the new controller set.
        UpdatePlayerState();
        UpdateDeadZone();
    }

    public static int GetJoystickCount()
    {
        return ReInput.players.Players[0].controllers.joystickCount;
    }

    public static InputDevice GetDevice()
    {
        return MyInputDevice;
    }

    public static bool IsKeyboard()
    {
        return MyInputDevice == InputDevice.Keyboard;
    }

    public bool IsMouse()
    {
        return LastWithMouse == ControllerType.Mouse;
    }

    /// <summary>
    /// The three menu checks form an else-chain, so at most one menu opens per frame: Pause first,
    /// then Journal, then Map. Each check needs input and the pause menu unblocked, a MenuManager
    /// instance, and a fully transparent menu canvas, meaning the menu is not already showing.
    /// </summary>
    private void Update()
    {
        if (AllInputBlocked == false && !PauseMenuBlocked && MenuManager.IsInstanced() && GetButtonUp("Pause") &&
            MenuManager.Instance.MyCanvasGroup.alpha <= 0)
        {
            MenuManager.Instance.Show();
        }
        else
        {
            if (AllInputBlocked == false && !PauseMenuBlocked && MenuManager.IsInstanced() &&
                (GetButtonUp("JournalMenu") || GetButtonUp("Journal")) &&
                MenuManager.Instance.MyCanvasGroup.alpha <= 0)
            {
                MenuManager.Instance.Show(true);
                MenuManager.Instance.ShowJournal();
            }
            else
            {
                if (AllInputBlocked == false && !PauseMenuBlocked && MenuManager.IsInstanced() && GetButtonUp("Map") &&
                    MenuManager.Instance.MyCanvasGroup.alpha <= 0)
                {
                    MenuManager.Instance.Show(true);
                    MenuManager.Instance.ShowMap();
                }
            }
        }

        if (GetButtonDown("SteamOverlay"))
        {
            // This return leaves Update. The hold cleanup, CheckLastController and CheckAfk then
            // skip a frame in which the overlay button is pressed while Steam is not initialized.
            if (!SteamManager.Initialized) return;
            SteamFriends.ActivateGameOverlay("Achievements");
        }

        // Walks backwards so RemoveAt does not shift entries still to be visited.
        for (var i = AxlesHold.Count - 1; i >= 0; i--)
        {
            if (GetAxisRaw(AxlesHold[i]) == 0)
            {
                AxlesHold.RemoveAt(i);
                AxlesHoldFrame.RemoveAt(i);
            }
        }

        // A name is dropped once its double-axis state ends, which re-arms GetDoubleAxisDown for
        // the next hold.
        for (var i = DoubleAxlesHold.Count - 1; i >= 0; i--)
            if (!GetDoubleAxis(DoubleAxlesHold[i]))
                DoubleAxlesHold.RemoveAt(i);

        CheckLastController();
        CheckAfk();
    }

    /// <summary>
    /// Only button presses on the last active controller reset the idle timer; axis movement alone
    /// does not. Example: a press at 10 s with the time now at 25 s gives TimeSinceLastInputUsage
    /// 15. With no active controller, neither value changes.
    /// </summary>
    private void CheckAfk()
    {
        var ctrl = ReInput.players.Players[0].controllers.GetLastActiveController();
        if (ctrl != null)
        {
            if (ctrl.GetAnyButton())
                Lastinputusage = Time.timeSinceLevelLoad;
            TimeSinceLastInputUsage = Time.timeSinceLevelLoad - Lastinputusage;
        }
    }

    /// <summary>
    /// Each caller blocks under its own reason string. Adding a reason that is already present is
    /// ignored, so one release clears it however many times it was blocked. Example: block with A
    /// and B, release A, and the menu stays blocked until B is released.
    /// </summary>
    public static void SetPauseMenuBlocked(bool pauseMenuBlocked, string reason)
    {
        if (pauseMenuBlocked)
        {
            if (!Instance.PauseMenuBlockedReasons.Contains(reason))
                Instance.PauseMenuBlockedReasons.Add(reason);
        }
        else
        {
            if (Instance.PauseMenuBlockedReasons.Contains(reason))
                Instance.PauseMenuBlockedReasons.Remove(reason);
        }

        Instance.PauseMenuBlocked = Instance.PauseMenuBlockedReasons.Count > 0;
    }

    public static void SetAllInputBlocked(bool allInputBlocked)
    {
        Instance.AllInputBlocked = allInputBlocked;
    }

    /// <summary>
    /// Returns the name unchanged, so Rewired is queried with the caller's action name as given.
    /// </summary>
    private static string GetRealAxisName(string axis)
    {
        return axis;
    }

    public static float GetAxis(string axisCode)
    {
        // Invert applies only to Mouse X and Mouse Y. Those two axes are also scaled by
        // MouseSensivity on keyboard and by PadSensivity otherwise, while every other axis comes
        // back unscaled. Example: Mouse X reading 0.4 with InvertX on keyboard at 0.5 gives -0.2.
        if (Instance.AllInputBlocked) return 0;
        bool invert = (axisCode == "Mouse X" && InvertX) || (axisCode == "Mouse Y" && InvertY);

        if ((axisCode == "Mouse X" || axisCode == "Mouse Y") && IsKeyboard() == true)
            return ReInput.players.Players[0].GetAxis(GetRealAxisName(axisCode)) *
                   (invert ? -1 : 1) * MouseSensivity;
        if ((axisCode == "Mouse X" || axisCode == "Mouse Y") && IsKeyboard() == false)
            return ReInput.players.Players[0].GetAxis(GetRealAxisName(axisCode)) *
                   (invert ? -1 : 1) * PadSensivity;
        return ReInput.players.Players[0].GetAxis(GetRealAxisName(axisCode)) * (invert ? -1 : 1);
    }

    public static float GetAxisRaw(string axisCode)
    {
        // Mouse axes are doubled before the sensitivity is applied, so at sensitivity 0.5 a raw
        // reading of 1 returns 1, or -1 when inverted. Other axes return the raw value unscaled.
        if (Instance.AllInputBlocked) return 0;
        bool invert = (axisCode == "Mouse X" && InvertX) || (axisCode == "Mouse Y" && InvertY);
        if (axisCode == "Mouse X" && IsKeyboard())
            return 2 * ReInput.players.Players[0].GetAxisRaw(GetRealAxisName(axisCode)) * (invert ? -1 : 1) *
                   MouseSensivity;
        if (axisCode == "Mouse Y" && IsKeyboard())
            return 2 * ReInput.players.Players[0].GetAxisRaw(GetRealAxisName(axisCode)) * (invert ? -1 : 1) *
                   MouseSensivity;
        if ((axisCode == "Mouse X" || axisCode == "Mouse Y") && IsKeyboard() == false)
            return 2 * ReInput.players.Players[0].GetAxisRaw(GetRealAxisName(axisCode)) * (invert ? -1 : 1)
                   * PadSensivity;
        return ReInput.players.Players[0].GetAxisRaw(GetRealAxisName(axisCode)) * (invert ? -1 : 1);
    }

    public static bool GetPositiveAxis(String axisCode)
    {
        if (Instance.AllInputBlocked) return false;
        return GetAxis(axisCode) > 0f;
    }

    public static bool GetNegativeAxis(String axisCode)
    {
        if (Instance.AllInputBlocked) return false;
        return GetAxis(axisCode) < 0f;
    }

    /// <summary>
    /// True whenever the smoothed and raw readings of the axis differ, for example 0.3 smoothed
    /// against 1 raw while the value ramps up.
    /// </summary>
    public static bool GetDoubleAxis(String axisCode)
    {
        if (Instance.AllInputBlocked) return false;
        return !(GetAxis(axisCode) == GetAxisRaw(axisCode));
    }

    /// <summary>
    /// Edge version of GetDoubleAxis: returns true only on the first call of a hold and records the
    /// name until Update sees the state end.
    /// </summary>
    public static bool GetDoubleAxisDown(String axisCode)
    {
        if (Instance.AllInputBlocked) return false;
        if (DoubleAxlesHold.Contains(axisCode)) return false;
        var hold = GetDoubleAxis(axisCode);
        if (hold) DoubleAxlesHold.Add(axisCode);
        return hold;
    }

    /// <summary>
    /// On joystick, a button also counts as held when the same-named axis reads exactly 1 raw, so
    /// an axis bound to the action acts as a button only at full deflection.
    /// </summary>
    public static bool GetButton(string buttonCode)
    {
        if (Instance.AllInputBlocked) return false;
        if (MyInputDevice == InputDevice.Keyboard)
            return ReInput.players.Players[0].GetButton(buttonCode);
        return ReInput.players.Players[0].GetButton(GetRealAxisName(buttonCode)) ||
               GetAxisRaw(buttonCode) == 1;
    }

    public static bool GetButtonDown(String buttonCode)
    {
        if (Instance.AllInputBlocked) return false;
        return ReInput.players.Players[0].GetButtonDown(buttonCode);
    }

    public static bool GetNegativeButtonDown(String buttonCode)
    {
        if (Instance.AllInputBlocked) return false;
        return ReInput.players.Players[0].GetNegativeButtonDown(buttonCode);
    }

    public static bool GetNegativeButton(String buttonCode)
    {
        if (Instance.AllInputBlocked) return false;
        return ReInput.players.Players[0].GetNegativeButton(buttonCode);
    }

    public static bool GetButtonUp(String buttonCode)
    {
        if (Instance.AllInputBlocked) return false;
        return ReInput.players.Players[0].GetButtonUp(GetRealAxisName(buttonCode));
    }

    /// <summary>
    ///     Эта функция смотрит как висят клавиша сразу в двух направлениях (назади и вперед одновременно)
    /// </summary>
    /// <param name="buttonCode">название кнопки (одна кнопка, двунаправленная)</param>
    public static bool GetAxisNegativePositive(String buttonCode)
    {
        //Сейвы
        var data = SaveManager.GetSettingsData();
        // The joystick layout saved for the current map decides which map is searched; with no
        // saved entry, the Default layout is used.
        var layout = "Default";

        if (data.HasKey(CurrentMap + "CurrentLayout"))
            layout = data.GetString(CurrentMap + "CurrentLayout");

        //Карта (штука которая помнит бинды пользователя, смотрим текущую карту активной камеры)
        var map = ReInput.players.Players[0].controllers.maps
            .GetMap(ControllerType.Joystick, LastID, CurrentMap, layout);
        // With no map for this joystick, category and layout, the result is false.
        if (map != null)
        {
            //Инициализация
            var posButton = string.Empty;
            var negButton = string.Empty;

            //Есть бинды кнопок в карте на камере
            foreach (var actionElementMap in map.ElementMapsWithAction(buttonCode))
                if (actionElementMap.axisContribution == Pole.Positive)
                    posButton = actionElementMap.elementIdentifierName;
                else
                if (actionElementMap.axisContribution == Pole.Negative)
                    negButton = actionElementMap.elementIdentifierName;
            // -10 marks an element that was not found; it keeps the result false, because both
            // values must exceed 0.9.
            float posValue = -10;
            float negValue = -10;

            //Если это обычная кнопка (которая на рычаге или геймпаде)
            for (var i = 0; i < ReInput.players.Players[0].controllers.Joysticks[0].ButtonElementIdentifiers.Count; i++)
            {
                // Buttons are read from the first joystick in the list, while the map came from
                // the joystick with LastID; a pressed button reads 1 and a released one 0.
                var JoystickButton = ReInput.players.Players[0].controllers.Joysticks[0].ButtonElementIdentifiers[i];
                //название кнопки

                //Проверка каждой нажатой кнопки (реальной), имя в map, и имя клавиши в игре, равняется ли???
                if (JoystickButton.name == posButton)
                    posValue = ReInput.players.Players[0].controllers.Joysticks[0].Buttons[i].value ? 1 : 0;
                else if (JoystickButton.name == negButton)
                    negValue = ReInput.players.Players[0].controllers.Joysticks[0].Buttons[i].value ? 1 : 0;
            }

            //Нормализация
            posButton = posButton.Replace(" ", string.Empty).Replace("-", string.Empty).Replace("+", string.Empty);
            // Spaces, minus and plus signs are stripped from the bound names and the axis names,
            // so a bound half-axis name such as "Left Stick X +" matches the axis "Left Stick X".
            negButton = negButton.Replace(" ", string.Empty).Replace("-", string.Empty).Replace("+", string.Empty);
            //Если клавиша на ось, то у нее другой список
            for (var i = 0;
                i < ReInput.players.Players[0].controllers.Joysticks[0].AxisElementIdentifiers.Count;
                i++)
            {
                //Название кнопки на рычаге (оси)
                var JoystickButton = ReInput.players.Players[0].controllers.Joysticks[0].AxisElementIdentifiers[i];
                var sName = JoystickButton.name.Replace(" ", string.Empty).Replace("-", string.Empty)
                    .Replace("+", string.Empty);
                //Проверка каждой нажатой кнопки (реальной), имя в map, и имя клавиши в игре, равняется ли???
                if (sName == posButton)
                    posValue = ReInput.players.Players[0].controllers.Joysticks[0].Axes[i].valueRaw;
                else if (sName == negButton)
                    negValue = ReInput.players.Players[0].controllers.Joysticks[0].Axes[i].valueRaw;
            }

            // True only when both directions are pushed past 0.9 at once. Because of the else-if,
            // an element that matches both names sets only posValue, and negValue stays at -10.
            if (posValue > 0.9f && negValue > 0.9f)
                return true;
            return false;
        }

        return false;
    }

    /// <summary>
    /// Counts a keyboard or mouse event in Unity's current GUI event, or any legacy mouse motion,
    /// as keyboard use.
    /// </summary>
    private static bool IsUsingKeyboard()
    {
        if (Event.current.isKey || Event.current.isMouse)
            return true;
        if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
            return true;
        return false;
    }

    /// <summary>
    /// With a menu cursor active, only UI is enabled and Default stays off; otherwise nothing
    /// happens until a Player exists.
    /// </summary>
    public static void UpdatePlayerState()
    {
        if (CursorManager.Instance.Menu)
        {
            EnableMap("UI", false);
            return;
        }

        if (!Player.IsInstanced()) return;
        // A null machine means the player is on foot, walking or gold panning; while panning,
        // InGoldTake chooses between the panning and picking maps.
        var machine = Player.Instance.GetControlledMachine();

        //PLAYER
        if (machine == null && Player.Instance.InGoldPanning == false)
            EnableMap("Walk");
        else if (machine == null && Player.Instance.InGoldPanning == true)
        {
            if (Player.Instance.InGoldTake == false)
                EnableMap("GoldPanning");
            else
                EnableMap("GoldPicking");
        }
        //passanger
        else if (machine.MySteeringMode == SteeringMode.Controller)
        {
            // Component checks run in order and the first match wins, so a machine with several of
            // these components gets the earliest map. Anything unmatched falls back to
            // VehicleRide.
            if (machine.GetComponent<Pickup>() != null)
                EnableMap("PickupRide");
            else if (machine.GetComponent<DumpTruck>() != null)
                EnableMap("MoxyRide");
            else if (machine.GetComponent<Ladowarka>() != null)
                EnableMap("LoaderRide");
            else if (machine.GetComponent<Doozer_D6H>() != null)
                EnableMap("DozerRide");
            else if (machine.GetComponent<Doozer_D6H_Drill>() != null)
                EnableMap("DozerDrillRide");
            else if (machine.GetComponent<Koparka>() != null)
                EnableMap("ShovelRide");
            else if (machine.GetComponent<FrankensteinExcavator>() != null)
                EnableMap("FrankensteinRide");
            else
                EnableMap("VehicleRide");
        }
        //driver
        else if (machine.MySteeringMode == SteeringMode.Operator)
        {
            // Operator mode uses the dig maps with the same first-match order and falls back to
            // VehicleDig. Steering modes other than Controller and Operator leave the maps
            // unchanged.
            if (machine.GetComponent<Ladowarka>() != null)
                EnableMap("LoaderDig");
            else if (machine.GetComponent<Doozer_D6H>() != null)
                EnableMap("DozerDig");
            else if (machine.GetComponent<Koparka>() != null)
                EnableMap("ShovelDig");
            else if (machine.GetComponent<FrankensteinExcavator>() != null)
                EnableMap("FrankensteinDig");
            else
                EnableMap("VehicleDig");
        }
    }

    public static void EnableMap(string mapName, bool defaultEnabled = true, bool ignoreLayout = false)
    {
        // Only names in this list are switched. A requested name outside it, such as VehicleRide,
        // LoaderDig or DozerDig, leaves none of them enabled except Default, yet it is still
        // recorded as CurrentMap.
        var allMaps = new[]
        {
            "Default", "Walk", "PickupRide", "ShovelRide", "ShovelDig", "DozerRide", "LoaderRide", "UI", "GoldPanning",
            "GoldPicking",
            "MoxyRide", "DozerDrillRide", "FrankensteinRide", "FrankensteinDig"
        };
        var allLayouts = new[] {"Default", "A", "B"};
        var data = SaveManager.GetSettingsData();
        foreach (var map in allMaps)
        {
            // A map is on if it is the requested one, or if it is Default while defaultEnabled is
            // true; && binds tighter than ||.
            var enabled = mapName == map || defaultEnabled && "Default" == map;
            if (enabled)
            {
                ReInput.players.Players[0].controllers.maps.SetMapsEnabled(enabled, ControllerType.Keyboard,
                    map);
                ReInput.players.Players[0].controllers.maps.SetMapsEnabled(enabled, ControllerType.Mouse, map);
                // The joystick layout comes from the settings key "map name + CurrentLayout", or
                // is forced to Default by ignoreLayout. Example: ShovelDig saved as B enables
                // joystick layout B and disables Default and A for that map. A saved value outside
                // Default, A and B leaves all three disabled.
                var layout = "Default";
                if (data.HasKey(map + "CurrentLayout"))
                    layout = data.GetString(map + "CurrentLayout");

                if (ignoreLayout) layout = "Default";

                foreach (var l in allLayouts)
                {
                    if (layout == l)
                        ReInput.players.Players[0].controllers.maps.SetMapsEnabled(enabled, ControllerType.Joystick, map,
                            layout);
                    else
                        ReInput.players.Players[0].controllers.maps.SetMapsEnabled(false, ControllerType.Joystick, map,
                            l);
                }
            }
            else
            {
                // Maps that are not selected are disabled for every controller type and layout.
                ReInput.players.Players[0].controllers.maps.SetMapsEnabled(false, map);
            }
        }


        // Recorded after switching, so RefreshMaps can replay the same call and OnMapChanged
        // listeners see the new name.
        CurrentMap = mapName;
        CurrentDefaultEnabled = defaultEnabled;
        if (OnMapChanged != null) OnMapChanged();
    }

    /// <summary>
    /// Returns current key map
    /// </summary>
    public static string GetCurrentMap()
    {
        return CurrentMap;
    }

    public static void RefreshMaps()
    {
        // Replays the last EnableMap call. ignoreLayout is not recorded, so the replay uses the
        // saved layout.
        EnableMap(CurrentMap, CurrentDefaultEnabled);
    }

    /// <summary>
    /// Without ForDefaultLayout, returns the first binding Rewired finds for the action on the
    /// LastID controller. With it, only the Default layout of CurrentMapName is searched, and null
    /// comes back when that map is missing.
    /// </summary>
    public ActionElementMap GetActionKey(string actionName, ControllerType controllerType = ControllerType.Keyboard)
    {
        if(ForDefaultLayout == false)
            return ReInput.players.Players[0].controllers.maps.GetFirstElementMapWithAction(controllerType, LastID, actionName, true);

        else
        {
            var map = ReInput.players.Players[0].controllers.maps.GetMap(controllerType, LastID, CurrentMapName, "Default");
            return map?.GetFirstElementMapWithAction(actionName);
        }
        
    }

    /// <summary>
    /// layoutName is ignored while ForDefaultLayout is set; either way, null is returned when no
    /// such map exists.
    /// </summary>
    public IEnumerable<ActionElementMap> GetActionKeys(string actionName, ControllerType controllerType, string mapName, string layoutName)
    {
        if (ForDefaultLayout == false)
        {
            var map = ReInput.players.Players[0].controllers.maps.GetMap(controllerType, LastID, mapName, layoutName);
            return map?.ElementMapsWithAction(actionName);
        }
        else
        {
   
            var map = ReInput.players.Players[0].controllers.maps.GetMap(controllerType, LastID, mapName, "Default");
            return map?.ElementMapsWithAction(actionName);
        }
    }

    /// <summary>
    /// Falls back to searching every map of the controller type when CurrentMapName is empty or the
    /// category has no map for LastID.
    /// </summary>
    public IEnumerable<ActionElementMap> GetActionKeys(string actionName, ControllerType controllerType = ControllerType.Keyboard)
    {
        if (ForDefaultLayout == false)
        {
            if (string.IsNullOrEmpty(CurrentMapName))
                return ReInput.players.Players[0].controllers.maps.ElementMapsWithAction(controllerType, actionName,
                    true);

            var map = ReInput.players.Players[0].controllers.maps.GetFirstMapInCategory(controllerType, LastID,
                CurrentMapName);
            if (map == null)
                return ReInput.players.Players[0].controllers.maps
                    .ElementMapsWithAction(controllerType, actionName, true);

            return map.ElementMapsWithAction(actionName);
        }

        else
        {
            var map = ReInput.players.Players[0].controllers.maps.GetMap(controllerType, LastID, CurrentMapName, "Default");
            return map?.ElementMapsWithAction(actionName);
        }
    }

    /// <summary>
    /// Picks the first binding whose contribution matches dir, such as the negative half of a
    /// movement axis; returns null when nothing matches.
    /// </summary>
    public ActionElementMap GetActionKey(string actionName, Pole dir, ControllerType controllerType = ControllerType.Keyboard)
    {
        var actions = GetActionKeys(actionName, controllerType);
        if (actions != null)
        {
            var result = actions.FirstOrDefault(t => t.axisContribution == dir);
            return result;
        }

        return null;
    }

    private void SendAnalitics(ControllerType lastUsedControllerType)
    {
    }

    /// <summary>
    /// Keeps two tracks. LastWithMouse follows the exact controller type and raises the
    /// mouse/keyboard events. LastUsedControllerType merges keyboard and mouse, so only a switch to
    /// or from a joystick refreshes schemes and the cursor. Moving from joystick to mouse updates
    /// LastWithMouse without raising either mouse event.
    /// </summary>
    public void CheckLastController()
    {
        var last = ReInput.players.Players[0].controllers.GetLastActiveController();
        if (last != null)
        {
            if (LastWithMouse != last.type)
            {
                if (LastWithMouse == ControllerType.Mouse && last.type == ControllerType.Keyboard)
                    if (onMouseToKeyboard != null)
                    {
                        onMouseToKeyboard(ControllerType.Keyboard);
                        // The cursor is reset only when onMouseToKeyboard has listeners.
                        ResetCursorPosition();
                    }

                if (LastWithMouse == ControllerType.Keyboard && last.type == ControllerType.Mouse)
                    if (onKeyboardToMouse != null)
                        onKeyboardToMouse(ControllerType.Mouse);
                LastWithMouse = last.type;
            }

            switch (last.type)
            {
                case ControllerType.Keyboard:
                case ControllerType.Mouse:
                    if (LastUsedControllerType != ControllerType.Keyboard)
                    {
                        SendAnalitics(LastUsedControllerType);
                        prev_controller = last;
                        LastUsedControllerType = ControllerType.Keyboard;
                        MyInputDevice = InputDevice.Keyboard;
                        if (onUsedControllerChange != null)
                        {
                            // The scheme refresh runs only when onUsedControllerChange has
                            // listeners. It runs before they are told the new type, so they see
                            // refreshed schemes.
                            OnControllerConnectedDisconnected(null);
                            onUsedControllerChange(LastUsedControllerType);
                        }
                        CursorManager.Instance.Refresh();
                    }
                    break;
                case ControllerType.Joystick:
                    if (LastUsedControllerType != ControllerType.Joystick)
                    {
                        SendAnalitics(LastUsedControllerType);
                        prev_controller = last;
                        LastID = last.id;
                        LastUsedControllerType = ControllerType.Joystick;
                        MyInputDevice = InputDevice.Joystick;
                        if (onUsedControllerChange != null)
                        {
                            OnControllerConnectedDisconnected(null);
                            onUsedControllerChange(LastUsedControllerType);

                        }
                        CursorManager.Instance.Refresh();
                        ResetCursorPosition();
                    }
                    else if (LastID != last.id)
                    {
                        LastID = last.id;
                        OnControllerConnectedDisconnected(null);
                        if (onUsedControllerChange != null)
                            onUsedControllerChange(LastUsedControllerType);
                    }

                    break;
            }
        }
    }

    public static void UpdateDeadZone()
    {
        foreach (var joystick in ReInput.players.Players[0].controllers.Joysticks)
        foreach (var axis in joystick.calibrationMap.Axes)
        {
            if (axis.deadZone < 0.05f)
            {
                axis.deadZone = -0.05f;
            }
        }
    }

    /// <summary>
    /// Has to be started with StartCoroutine. WaitForSeconds counts scaled time, so the switch does
    /// not happen while the time scale is zero.
    /// </summary>
    public IEnumerator EnableMapInDelayed(string mapName, bool defaultEnabled = true, float delay = 1f)
    {
        yield return new WaitForSeconds(delay);
        EnableMap(mapName, defaultEnabled);
    }

    public static void ResetCursorPosition()
    {
        if (!PauseManager.IsInstanced() || (PauseManager.IsInstanced() && PauseManager.IsPaused()))
            try
            {
            }
            catch (Exception e)
            {
                Debug.LogError("SetCursorPos error: " + e);
            }
    }

    /// <summary>
    /// Matches on a substring of the name of the controller with LastID.
    /// </summary>
    public static bool IsXboxOneController()
    {
        return ReInput.players.Players[0].controllers.GetController(ControllerType.Joystick, LastID).name.Contains("Xbox One");
    }

    public static bool IsXbox360Controller()
    {
        return ReInput.players.Players[0].controllers.GetController(ControllerType.Joystick, LastID).name.Contains("Xbox 360");
    }

    public static bool IsPS4Controller()
    {
        return ReInput.players.Players[0].controllers.GetController(ControllerType.Joystick, LastID).name.Contains("Sony");
    }
}
