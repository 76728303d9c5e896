// Stand-in for Rewired's input configuration and device input: the action table, default maps, and the state the host feeds in (stand-in only, no such class in Rewired).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    // The host's side: it presses actions by name (keyboard/pad/mouse abstracted) or presses controller
    // elements (keys, mouse buttons, pad buttons) that reach actions through the enabled maps.
    // An action reads its value only while an enabled map holds it; GetButtonDown/Up compare with the
    // value at the last EndFrame. Names not in the action table (inspector-set axes) read ungated.
    public static class InputState
    {
        private static readonly Dictionary<string, float> s_Cur = new Dictionary<string, float>(), s_Prev = new Dictionary<string, float>();
        private static readonly Dictionary<(ControllerType, int, int), float> s_ElCur = new Dictionary<(ControllerType, int, int), float>(),
            s_ElPrev = new Dictionary<(ControllerType, int, int), float>();
        private static readonly List<(ControllerType type, int controller, int element)> s_Recent = new List<(ControllerType, int, int)>();
        internal static Controller lastActive = Store.keyboard;

        public static void Press(string action) { s_Cur[action] = 1f; s_Prev[action] = 0f; }
        public static void Hold(string action) => s_Cur[action] = 1f;
        public static void Release(string action) => s_Cur[action] = 0f;
        public static void SetAxis(string action, float value) => s_Cur[action] = Mathf.Clamp(value, -1f, 1f);

        // elementId: a KeyCode value for the keyboard; Rewired.Store.MouseElements / JoystickElements ids otherwise.
        public static void PressElement(ControllerType type, int elementId, float value = 1f, int controllerId = 0)
        {
            var k = Key(type, controllerId, elementId);
            s_ElCur[k] = value; s_ElPrev[k] = 0f;
            s_Recent.Remove(k); s_Recent.Add(k);
            lastActive = Store.Controller(type, controllerId) ?? lastActive;
        }

        public static void PressElement(KeyCode key) { var e = FromKeyCode(key); PressElement(e.type, e.id); }
        public static void ReleaseElement(ControllerType type, int elementId, int controllerId = 0) => s_ElCur[Key(type, controllerId, elementId)] = 0f;
        public static void ReleaseElement(KeyCode key) { var e = FromKeyCode(key); ReleaseElement(e.type, e.id); }

        public static Joystick ConnectJoystick(string name = "Xbox One Controller")
        {
            var j = new Joystick { id = Store.joysticks.Count == 0 ? 0 : Store.joysticks.Max(x => x.id) + 1, name = name };
            Store.AddElements(j, Store.JoystickElements);
            foreach (var e in j.elements.Where(e => e.elementType == ControllerElementType.Axis)) j.calibrationMap.Axes.Add(new AxisCalibration());
            Store.joysticks.Add(j);
            Store.LoadDefaultMaps(j);
            ReInput.RaiseConnected(j, true);
            return j;
        }

        // The host's pad: an element of the last connected pad by its name ("A", "Left Stick X"...) held at a value (0 lets go).
        public static void SetPadElement(string element, float value)
        {
            var j = Store.joysticks.LastOrDefault() ?? throw new InvalidOperationException("no pad connected");
            int id = Array.IndexOf(Store.JoystickElements, element);
            if (id < 0) throw new ArgumentException("no pad element " + element);
            if (value != 0f) PressElement(ControllerType.Joystick, id, value, j.id); else ReleaseElement(ControllerType.Joystick, id, j.id);
        }

        public static void DisconnectJoystick(int id)
        {
            var j = Store.joysticks.Find(x => x.id == id);
            if (j == null) return;
            Store.joysticks.Remove(j);
            j.isConnected = false;
            if (lastActive == j) lastActive = Store.keyboard;
            Store.Changed();
            ReInput.RaiseConnected(j, false);
        }

        public static void EndFrame()
        {
            s_Prev.Clear(); foreach (var p in s_Cur) s_Prev[p.Key] = p.Value;
            s_ElPrev.Clear(); foreach (var p in s_ElCur) s_ElPrev[p.Key] = p.Value;
            s_Recent.RemoveAll(k => !s_ElCur.TryGetValue(k, out var v) || v == 0f);
        }

        // Back to the start state: default maps with the saved user data, all enabled, nothing pressed, no pad.
        public static void Reset()
        {
            s_Cur.Clear(); s_Prev.Clear(); s_ElCur.Clear(); s_ElPrev.Clear(); s_Recent.Clear();
            Store.Reset();
            ReInput.ClearEvents();
            lastActive = Store.keyboard;
        }

        private static (ControllerType, int, int) Key(ControllerType type, int controllerId, int elementId) =>
            (type, type == ControllerType.Joystick ? controllerId : 0, elementId);

        private static (ControllerType type, int id) FromKeyCode(KeyCode key)
        {
            if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6) return (ControllerType.Mouse, 3 + (key - KeyCode.Mouse0));
            if (key >= KeyCode.JoystickButton0 && key <= KeyCode.JoystickButton19) return (ControllerType.Joystick, 6 + (key - KeyCode.JoystickButton0));
            return (ControllerType.Keyboard, (int)key);
        }

        internal static float ElementValue(Controller c, int elementId, bool previous)
        {
            (previous ? s_ElPrev : s_ElCur).TryGetValue(Key(c.type, c.id, elementId), out float v);
            return v;
        }

        internal static bool AnyHeld(Controller c) =>
            s_ElCur.Any(p => p.Value != 0f && p.Key.Item1 == c.type && (c.type != ControllerType.Joystick || p.Key.Item2 == c.id)) ||
            (c == Store.keyboard && s_Cur.Values.Any(v => v != 0f));

        internal static float Value(string action, bool previous)
        {
            (previous ? s_Prev : s_Cur).TryGetValue(action ?? "", out float v);
            var a = Store.Action(action);
            if (a == null) return v;
            var b = Store.Bindings();
            if (!b.Item1.Contains(a.id)) v = 0f;
            if (b.Item2.TryGetValue(a.id, out var list))
                foreach (var m in list)
                {
                    float e = ElementValue(m.controllerMap.controller, m.elementIdentifierId, previous);
                    if (e != 0f) v += m.Contribution(e);
                }
            return Mathf.Clamp(v, -1f, 1f);
        }

        internal static ControllerPollingInfo Poll(ControllerType type, int controllerId, ControllerElementType elementType)
        {
            var c = Store.Controller(type, controllerId);
            for (int i = s_Recent.Count - 1; c != null && i >= 0; i--)
            {
                var k = s_Recent[i];
                if (k.type != type || k.controller != Key(type, controllerId, 0).Item2) continue;
                var kind = type == ControllerType.Keyboard ? ControllerElementType.Button : c.Element(k.element)?.elementType;
                if (kind != elementType) continue;
                s_ElCur.TryGetValue(k, out float v);
                return new ControllerPollingInfo
                {
                    success = true, controllerId = c.id, controllerType = type, elementType = elementType,
                    elementIdentifierId = k.element, elementIdentifierName = c.ElementName(k.element), axisPole = v < 0f ? Pole.Negative : Pole.Positive,
                    keyboardKey = type == ControllerType.Keyboard ? (KeyCode)k.element : KeyCode.None
                };
            }
            return new ControllerPollingInfo();
        }
    }

    // The Rewired Input Manager's data (actions, categories, layouts, default maps), as the game names them.
    internal static class Store
    {
        internal static readonly string[] CategoryNames = { "Default", "Walk", "PickupRide", "ShovelRide", "ShovelDig", "DozerRide", "LoaderRide", "UI",
            "GoldPanning", "GoldPicking", "MoxyRide", "DozerDrillRide", "FrankensteinRide", "FrankensteinDig" };
        internal static readonly string[] LayoutNames = { "Default", "A", "B" };
        private const string Machines = "PickupRide ShovelRide ShovelDig DozerRide LoaderRide MoxyRide DozerDrillRide FrankensteinRide FrankensteinDig";
        private static readonly Dictionary<char, string> Groups = new Dictionary<char, string>
            { { 'D', "Default" }, { 'W', "Walk" }, { 'U', "UI" }, { 'P', "GoldPanning GoldPicking" }, { 'M', Machines } };

        // One row per action the game reads or lists (id = row index):
        // name | map categories (D Default, W Walk, U UI, P GoldPanning+GoldPicking, M every machine map) | key + | key - | mouse element | pad + | pad -
        // Which categories hold an action follows the control schemes the game lists per map (RigidbodyFPSWalker, Koparka,
        // Ladowarka, DumpTruck, Pickup, Doozer_D6H_Drill, FrankensteinExcavator, KeyboardMenuManager) and the state in which
        // each action is read; machine actions sit in every machine map. Keys are defaults chosen for the stand-in;
        // pad layouts A and B start as copies of Default.
        private static readonly string[] Table =
        {
            "Horizontal|WMPU|D|A||Left Stick X|", "Vertical|WMP|W|S||Left Stick Y|",
            "Mouse X|WMP|||Mouse Horizontal|Right Stick X|", "Mouse Y|WMP|||Mouse Vertical|Right Stick Y|",
            "Mouse ScrollWheel|WMU|||Mouse Wheel||", "LeftMouseButton|WU|||Left Mouse Button|A|",
            "Jump|W|Space|||A|", "Run|W|LeftShift|||Left Stick Button|", "Crouch|W|LeftControl|||B|",
            "Action|WMPU|E|||X|", "Action_2|W|R|||Y|", "Pick|WM|F|||Right Stick Button|",
            "Item1|W|Alpha1|||D-Pad Left|", "Item2|W|Alpha2|||D-Pad Up|", "Item3|W|Alpha3|||D-Pad Right|",
            "NextItem|W|X|||Right Shoulder|", "PrevItem|W|Z|||Left Shoulder|", "PlayerTorch|W|T|||D-Pad Down|",
            "ToolAction1|W|||Left Mouse Button|Right Trigger|", "ToolAction2|W|||Right Mouse Button|Left Trigger|",
            "CircleMenu|WMU|V|||Right Stick Button|",
            "Pause|DWU|Escape|||Start|", "JournalMenu|DWU|Tab|||Back|", "Journal|DU|J||||", "Map|D|M||||",
            "Objective|D|O||||", "QuickSave|D|F5||||", "QuickLoad|D|F9||||", "ToggleHUD|D|H||||", "SteamOverlay|D|F11||||",
            "TeleportNext|DWM|PageUp||||", "TeleportPrev|DWM|PageDown||||",
            "Submit|U|Return|||A|", "UI_Submit|U|Return|||A|", "Cancel|U|Backspace|||B|", "Apply|U|Space|||X|", "Default|U|Delete|||Y|",
            "UI_Horizontal|U|RightArrow|LeftArrow||Left Stick X|", "UI_Vertical|U|UpArrow|DownArrow||Left Stick Y|",
            "UI_LEFT_TRIGGER|U|Comma|||Left Shoulder|", "UI_RIGHT_TRIGGER|U|Period|||Right Shoulder|",
            "ZoomIn|U|KeypadPlus|||Right Trigger|", "ZoomOut|U|KeypadMinus|||Left Trigger|",
            "Camera|M|C|||Y|", "Camera Cabin|M|Alpha1||||", "Camera Drive|M|Alpha2||||", "Camera Orbit 1|M|Alpha3||||",
            "Camera Orbit 2|M|Alpha4||||", "Camera Orbit 3|M|Alpha5||||",
            "Engine|M|I|||Back|", "Handbrake|M|Space|||B|", "Lights|M|L|||D-Pad Down|", "LockDiff|M|K|||D-Pad Left|",
            "ManuveringMode|M|N|||D-Pad Right|", "Machine Mode|M|LeftAlt|||Left Stick Button|", "Pressure|M|Q|||D-Pad Up|",
            "Machine Axis 1|M|R|F||Right Stick Y|", "Machine Axis 2|M|T|G||Right Stick X|",
            "Machine Axis 3|M|Z|X||Right Shoulder|Left Shoulder", "Machine Axis 4|M|Y|H||Right Trigger|Left Trigger",
            "Machine Axis 5|M|U|J||A|X",
            "UpDown|P|Space|LeftControl||Right Trigger|Left Trigger", "ChangeMode|P|Q|||Y|", "ExitPanning|P|Escape|||B|",
        };

        internal static readonly string[] MouseElements = { "Mouse Horizontal", "Mouse Vertical", "Mouse Wheel", "Left Mouse Button",
            "Right Mouse Button", "Mouse Button 3", "Mouse Button 4", "Mouse Button 5", "Mouse Button 6", "Mouse Button 7" };
        internal static readonly string[] JoystickElements = { "Left Stick X", "Left Stick Y", "Right Stick X", "Right Stick Y", "Left Trigger",
            "Right Trigger", "A", "B", "X", "Y", "Left Shoulder", "Right Shoulder", "Back", "Start", "Left Stick Button", "Right Stick Button",
            "D-Pad Up", "D-Pad Right", "D-Pad Down", "D-Pad Left" };
        private static readonly Dictionary<InputAction, string[]> s_Defaults = new Dictionary<InputAction, string[]>();

        internal static readonly List<InputAction> actions = new List<InputAction>();
        internal static readonly List<InputMapCategory> categories = new List<InputMapCategory>();
        internal static readonly List<InputCategory> actionCategories = new List<InputCategory>();
        internal static readonly Keyboard keyboard = new Keyboard();
        internal static readonly Mouse mouse = new Mouse();
        internal static readonly List<Joystick> joysticks = new List<Joystick>();
        private static int s_Version, s_CacheVersion = -1, s_NextElementMapId = 1, s_NextMapId;
        private static (HashSet<int>, Dictionary<int, List<ActionElementMap>>) s_Cache;

        static Store()
        {
            for (int i = 0; i < CategoryNames.Length; i++)
            {
                categories.Add(new InputMapCategory { id = i, name = CategoryNames[i] });
                actionCategories.Add(new InputCategory { id = i, name = CategoryNames[i] });
            }
            foreach (var row in Table)
            {
                var f = row.Split('|');
                var cats = f[1].SelectMany(ch => Groups[ch].Split(' ')).ToArray();
                var a = new InputAction
                {
                    id = actions.Count, name = f[0], categories = cats, categoryId = Array.IndexOf(CategoryNames, cats[0])
                };
                actions.Add(a);
                s_Defaults[a] = f;
            }
            AddElements(mouse, MouseElements);
            Reset();
        }

        internal static void AddElements(Controller c, string[] names)
        {
            int axes = c is Mouse ? 3 : 6;
            for (int i = 0; i < names.Length; i++)
                c.elements.Add(new ElementIdentifier { id = i, name = names[i], elementType = i < axes ? ControllerElementType.Axis : ControllerElementType.Button });
        }

        internal static void Reset()
        {
            joysticks.Clear();
            keyboard.maps.Clear(); mouse.maps.Clear();
            LoadDefaultMaps(keyboard);
            LoadDefaultMaps(mouse);
            LoadUserData();
        }

        internal static void Changed() => s_Version++;
        internal static int NextElementMapId() => s_NextElementMapId++;
        internal static InputAction Action(string name) => name == null ? null : actions.Find(a => a.name == name);
        internal static InputAction ActionById(int id) => id >= 0 && id < actions.Count ? actions[id] : null;
        internal static int CategoryId(string name) => Array.IndexOf(CategoryNames, name);
        internal static int LayoutId(string name) => Array.IndexOf(LayoutNames, name);
        internal static IEnumerable<Controller> Controllers() => new Controller[] { keyboard, mouse }.Concat(joysticks);

        internal static Controller Controller(ControllerType type, int id) =>
            type == ControllerType.Keyboard ? keyboard : type == ControllerType.Mouse ? (Controller)mouse : joysticks.Find(j => j.id == id);

        internal static void LoadDefaultMaps(Controller c)
        {
            for (int cat = 0; cat < CategoryNames.Length; cat++)
                for (int lay = 0; lay < (c.type == ControllerType.Joystick ? LayoutNames.Length : 1); lay++)
                    LoadDefaultMap(c, cat, lay, true);
        }

        internal static void LoadDefaultMap(Controller c, int cat, int layout, bool enabled)
        {
            if (cat < 0 || layout < 0 || (layout > 0 && c.type != ControllerType.Joystick)) return;
            var map = c.maps.Find(m => m.categoryId == cat && m.layoutId == layout);
            if (map == null) c.maps.Add(map = new ControllerMap { id = s_NextMapId++, categoryId = cat, layoutId = layout, controller = c });
            map.maps.Clear();
            foreach (var a in actions.Where(x => x.categories.Contains(CategoryNames[cat])))
            {
                var f = s_Defaults[a];
                if (c.type == ControllerType.Keyboard)
                {
                    Bind(map, a, f[2], Pole.Positive, false);
                    Bind(map, a, f[3], Pole.Negative, false);
                }
                else if (c.type == ControllerType.Mouse) Bind(map, a, f[4], Pole.Positive, true);
                else
                {
                    Bind(map, a, f[5], Pole.Positive, f[6] == "");
                    Bind(map, a, f[6], Pole.Negative, false);
                }
            }
            map.enabled = enabled;
        }

        private static void Bind(ControllerMap map, InputAction a, string element, Pole pole, bool fullAxis)
        {
            if (element == "") return;
            var m = new ActionElementMap { id = NextElementMapId(), actionId = a.id, axisContribution = pole, controllerMap = map, elementIdentifierName = element };
            if (map.controller.type == ControllerType.Keyboard)
            {
                m.keyCode = (KeyCode)Enum.Parse(typeof(KeyCode), element);
                m.elementIdentifierId = (int)m.keyCode;
                m.elementType = ControllerElementType.Button;
            }
            else
            {
                var e = map.controller.elements.First(x => x.name == element);
                m.elementIdentifierId = e.id;
                m.elementType = e.elementType;
                m.axisRange = e.elementType == ControllerElementType.Axis && !fullAxis ? AxisRange.Positive : AxisRange.Full;
            }
            map.maps.Add(m);
        }

        // Enabled action ids and the element bindings of enabled maps, rebuilt after any map change.
        internal static (HashSet<int>, Dictionary<int, List<ActionElementMap>>) Bindings()
        {
            if (s_CacheVersion == s_Version) return s_Cache;
            var on = new HashSet<int>();
            var by = new Dictionary<int, List<ActionElementMap>>();
            foreach (var m in Controllers().SelectMany(c => c.maps).Where(m => m.enabled).SelectMany(m => m.maps))
            {
                on.Add(m.actionId);
                if (!by.TryGetValue(m.actionId, out var l)) by[m.actionId] = l = new List<ActionElementMap>();
                l.Add(m);
            }
            s_CacheVersion = s_Version;
            return s_Cache = (on, by);
        }

        private static string MapKey(ControllerMap m) => m.controller.type + "/" + m.controller.name + "/" + m.categoryId + "/" + m.layoutId;

        // As Rewired's UserDataStore_PlayerPrefs: each controller map's bindings kept in PlayerPrefs, loaded again at the start.
        internal static void SaveUserData()
        {
            foreach (var m in Controllers().SelectMany(c => c.maps))
                PlayerPrefs.SetString("RewiredUserData/" + MapKey(m), string.Join(";", m.maps.Select(x => string.Join(",", x.actionId, x.invert, (int)x.axisContribution,
                    (int)x.axisRange, (int)x.elementType, x.elementIdentifierId, (int)x.keyCode, x.elementIdentifierName))));
            PlayerPrefs.Save();
        }

        internal static void LoadUserData()
        {
            foreach (var m in Controllers().SelectMany(c => c.maps))
                if (PlayerPrefs.HasKey("RewiredUserData/" + MapKey(m)))
                {
                    m.maps.Clear();
                    foreach (var f in PlayerPrefs.GetString("RewiredUserData/" + MapKey(m)).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Split(new[] { ',' }, 8)))
                        m.maps.Add(new ActionElementMap { id = NextElementMapId(), actionId = int.Parse(f[0]), invert = bool.Parse(f[1]), axisContribution = (Pole)int.Parse(f[2]),
                            axisRange = (AxisRange)int.Parse(f[3]), elementType = (ControllerElementType)int.Parse(f[4]), elementIdentifierId = int.Parse(f[5]),
                            keyCode = (KeyCode)int.Parse(f[6]), elementIdentifierName = f[7], controllerMap = m });
                }
            Changed();
        }
    }
}
