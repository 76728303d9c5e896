// Stand-in for Guavaman Rewired: actions, map categories, layouts and controller maps kept in memory; the input itself comes from the host through Rewired.InputState.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard = 0, Mouse = 1, Joystick = 2 }
    public enum Pole { Positive = 0, Negative = 1 }
    public enum AxisRange { Full = 0, Positive = 1, Negative = 2 }
    public enum ElementAssignmentType { Button = 0, Axis = 1 }
    public enum ControllerElementType { Axis = 0, Button = 1 }

    public class InputCategory
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
    }

    public class InputMapCategory : InputCategory { }

    public class InputAction
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public int categoryId { get; internal set; }
        internal string[] categories;
    }

    public class ElementIdentifier
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public ControllerElementType elementType { get; internal set; }
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public string name { get; internal set; }
        public int controllerId { get; internal set; }
        public ControllerType controllerType { get; internal set; }
    }

    public struct ControllerPollingInfo
    {
        public bool success;
        public int controllerId;
        public ControllerType controllerType;
        public ControllerElementType elementType;
        public int elementIdentifierId;
        public string elementIdentifierName;
        public Pole axisPole;
        public KeyCode keyboardKey;
    }

    public struct ElementAssignment
    {
        public ElementAssignmentType type;
        public int elementMapId;
        public int elementIdentifierId;
        public AxisRange axisRange;
        public KeyCode keyboardKey;
        public int actionId;
        public Pole axisContribution;
        public bool invert;
    }

    public class ActionElementMap
    {
        public int id { get; internal set; }
        public int actionId { get; internal set; }
        public bool invert { get; internal set; }
        public Pole axisContribution { get; internal set; }
        public AxisRange axisRange { get; internal set; }
        public ControllerElementType elementType { get; internal set; }
        public int elementIdentifierId { get; internal set; }
        public string elementIdentifierName { get; internal set; }
        public KeyCode keyCode { get; internal set; }
        public ControllerMap controllerMap { get; internal set; }

        internal bool SameElement(ActionElementMap o) =>
            o.elementIdentifierId == elementIdentifierId && (elementType == ControllerElementType.Button ||
            axisRange == AxisRange.Full || o.axisRange == AxisRange.Full || o.axisRange == axisRange);

        // The value this binding gives its action when its element reads `v`.
        internal float Contribution(float v)
        {
            if (elementType == ControllerElementType.Button) v = v > 0f ? 1f : 0f;
            else if (axisRange == AxisRange.Positive) v = Mathf.Max(v, 0f);
            else if (axisRange == AxisRange.Negative) v = Mathf.Max(-v, 0f);
            if (elementType == ControllerElementType.Button || axisRange != AxisRange.Full)
                v *= axisContribution == Pole.Negative ? -1f : 1f;
            return invert ? -v : v;
        }
    }

    public class ControllerMap
    {
        private bool m_Enabled = true;
        internal readonly List<ActionElementMap> maps = new List<ActionElementMap>();
        internal Controller controller;

        public int id { get; internal set; }
        public int categoryId { get; internal set; }
        public int layoutId { get; internal set; }
        public bool enabled { get => m_Enabled; set { m_Enabled = value; Store.Changed(); } }
        public IEnumerable<ActionElementMap> AllMaps => maps.ToArray();

        public IEnumerable<ActionElementMap> ElementMapsWithAction(string actionName) => GetElementMapsWithAction(actionName);
        public ActionElementMap[] GetElementMapsWithAction(string actionName)
        {
            var a = Store.Action(actionName);
            return a == null ? new ActionElementMap[0] : maps.Where(m => m.actionId == a.id).ToArray();
        }
        public ActionElementMap GetFirstElementMapWithAction(string actionName) => GetElementMapsWithAction(actionName).FirstOrDefault();

        public bool DeleteElementMap(int elementMapId)
        {
            bool removed = maps.RemoveAll(m => m.id == elementMapId) > 0;
            Store.Changed();
            return removed;
        }

        public bool ReplaceOrCreateElementMap(ElementAssignment elementAssignment)
        {
            var a = elementAssignment;
            if (Store.ActionById(a.actionId) == null) return false;
            var n = new ActionElementMap
            {
                actionId = a.actionId, invert = a.invert, axisContribution = a.axisContribution, axisRange = a.axisRange,
                elementType = a.type == ElementAssignmentType.Axis ? ControllerElementType.Axis : ControllerElementType.Button
            };
            if (controller.type == ControllerType.Keyboard)
            {
                n.keyCode = a.keyboardKey != KeyCode.None ? a.keyboardKey : (KeyCode)a.elementIdentifierId;
                n.elementIdentifierId = (int)n.keyCode;
            }
            else n.elementIdentifierId = a.elementIdentifierId;
            n.elementIdentifierName = controller.ElementName(n.elementIdentifierId);
            var m = maps.Find(x => x.id == a.elementMapId)
                ?? maps.Find(x => x.actionId == n.actionId && x.axisContribution == n.axisContribution && x.SameElement(n));
            if (m == null) { m = new ActionElementMap { id = Store.NextElementMapId() }; maps.Add(m); }
            m.actionId = n.actionId; m.invert = n.invert; m.axisContribution = n.axisContribution; m.axisRange = n.axisRange;
            m.elementType = n.elementType; m.elementIdentifierId = n.elementIdentifierId; m.keyCode = n.keyCode;
            m.elementIdentifierName = n.elementIdentifierName; m.controllerMap = this;
            Store.Changed();
            return true;
        }

        public bool DoesElementAssignmentConflict(ActionElementMap actionElementMap) =>
            actionElementMap != null && maps.Any(m => m.id != actionElementMap.id && m.SameElement(actionElementMap));

        public bool RemoveElementAssignmentConflicts(ActionElementMap actionElementMap)
        {
            if (actionElementMap == null) return false;
            bool removed = maps.RemoveAll(m => m.id != actionElementMap.id && m.SameElement(actionElementMap)) > 0;
            Store.Changed();
            return removed;
        }
    }

    public abstract class Controller
    {
        internal readonly List<ControllerMap> maps = new List<ControllerMap>();
        internal readonly List<ElementIdentifier> elements = new List<ElementIdentifier>();

        public int id { get; internal set; }
        public string name { get; internal set; }
        public ControllerType type { get; internal set; }
        public bool isConnected { get; internal set; } = true;
        public IList<ElementIdentifier> ButtonElementIdentifiers => elements.Where(e => e.elementType == ControllerElementType.Button).ToList();
        public IList<Button> Buttons => ButtonElementIdentifiers.Select(e => new Button(this, e)).ToList();

        public bool GetAnyButton() => InputState.AnyHeld(this);

        internal virtual string ElementName(int elementId) => elements.FirstOrDefault(e => e.id == elementId)?.name ?? "";
        internal ElementIdentifier Element(int elementId) => elements.FirstOrDefault(e => e.id == elementId);

        public class Button
        {
            private readonly Controller m_Controller;
            public ElementIdentifier elementIdentifier { get; }
            internal Button(Controller c, ElementIdentifier e) { m_Controller = c; elementIdentifier = e; }
            public bool value => InputState.ElementValue(m_Controller, elementIdentifier.id, false) > 0f;
        }

        public class Axis
        {
            private readonly Controller m_Controller;
            public ElementIdentifier elementIdentifier { get; }
            internal Axis(Controller c, ElementIdentifier e) { m_Controller = c; elementIdentifier = e; }
            public float valueRaw => InputState.ElementValue(m_Controller, elementIdentifier.id, false);
        }
    }

    public abstract class ControllerWithAxes : Controller
    {
        public IList<ElementIdentifier> AxisElementIdentifiers => elements.Where(e => e.elementType == ControllerElementType.Axis).ToList();
        public IList<Axis> Axes => AxisElementIdentifiers.Select(e => new Axis(this, e)).ToList();
    }

    public sealed class Keyboard : Controller
    {
        internal Keyboard() { name = "Keyboard"; type = ControllerType.Keyboard; }
        internal override string ElementName(int elementId) => ((KeyCode)elementId).ToString();
    }

    public sealed class Mouse : ControllerWithAxes
    {
        internal Mouse() { name = "Mouse"; type = ControllerType.Mouse; }
    }

    public sealed class Joystick : ControllerWithAxes
    {
        public CalibrationMap calibrationMap { get; } = new CalibrationMap();
        internal Joystick() { type = ControllerType.Joystick; }
    }

    public class CalibrationMap
    {
        public IList<AxisCalibration> Axes { get; } = new List<AxisCalibration>();
    }

    public class AxisCalibration
    {
        public float deadZone { get; set; } = 0.1f;
    }

    public class UserDataStore
    {
        public void Save() => Store.SaveUserData();
        public void Load() => Store.LoadUserData();
    }

    public static class ReInput
    {
        public static bool isReady => true;
        public static PlayerHelper players { get; } = new PlayerHelper();
        public static ControllerHelper controllers { get; } = new ControllerHelper();
        public static MappingHelper mapping { get; } = new MappingHelper();
        public static UserDataStore userDataStore { get; } = new UserDataStore();
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        internal static void ClearEvents() { ControllerConnectedEvent = null; ControllerDisconnectedEvent = null; }

        internal static void RaiseConnected(Controller c, bool connected)
        {
            var args = new ControllerStatusChangedEventArgs { name = c.name, controllerId = c.id, controllerType = c.type };
            (connected ? ControllerConnectedEvent : ControllerDisconnectedEvent)?.Invoke(args);
        }

        public class PlayerHelper
        {
            private readonly Player[] m_Players = { new Player(0, "Player0") };
            public IList<Player> Players => m_Players;
        }

        public class ControllerHelper
        {
            public PollingHelper polling { get; } = new PollingHelper();
            public class PollingHelper
            {
                public ControllerPollingInfo PollControllerForFirstButton(ControllerType controllerType, int controllerId) =>
                    InputState.Poll(controllerType, controllerId, ControllerElementType.Button);
                public ControllerPollingInfo PollControllerForFirstAxis(ControllerType controllerType, int controllerId) =>
                    InputState.Poll(controllerType, controllerId, ControllerElementType.Axis);
            }
        }

        public class MappingHelper
        {
            public InputAction GetAction(string actionName) => Store.Action(actionName);
            public InputMapCategory GetMapCategory(int categoryId) => Store.categories.FirstOrDefault(c => c.id == categoryId);
            public InputCategory GetActionCategory(string categoryName) => Store.actionCategories.FirstOrDefault(c => c.name == categoryName);
            public IEnumerable<InputAction> ActionsInCategory(int categoryId)
            {
                var c = Store.actionCategories.FirstOrDefault(x => x.id == categoryId);
                return c == null ? new InputAction[0] : Store.actions.Where(a => a.categories.Contains(c.name)).ToArray();
            }
        }
    }

    public class Player
    {
        public int id { get; }
        public string name { get; }
        public ControllerHelper controllers { get; }

        internal Player(int id, string name) { this.id = id; this.name = name; controllers = new ControllerHelper(); }

        public float GetAxis(string actionName) => InputState.Value(actionName, false);
        public float GetAxisRaw(string actionName) => InputState.Value(actionName, false);
        public float GetAxisPrev(string actionName) => InputState.Value(actionName, true);
        public bool GetButton(string actionName) => InputState.Value(actionName, false) > 0f;
        public bool GetButtonDown(string actionName) => GetButton(actionName) && InputState.Value(actionName, true) <= 0f;
        public bool GetButtonUp(string actionName) => !GetButton(actionName) && InputState.Value(actionName, true) > 0f;
        public bool GetNegativeButton(string actionName) => InputState.Value(actionName, false) < 0f;
        public bool GetNegativeButtonDown(string actionName) => GetNegativeButton(actionName) && InputState.Value(actionName, true) >= 0f;

        public class ControllerHelper
        {
            public MapHelper maps { get; } = new MapHelper();
            public Keyboard Keyboard => Store.keyboard;
            public Mouse Mouse => Store.mouse;
            public int joystickCount => Store.joysticks.Count;
            public IList<Joystick> Joysticks => Store.joysticks.ToList();
            public Controller GetController(ControllerType controllerType, int controllerId) => Store.Controller(controllerType, controllerId);
            public Controller GetLastActiveController() => InputState.lastActive;

            public class MapHelper
            {
                private static IEnumerable<ControllerMap> Maps(ControllerType? type = null, int? controllerId = null) =>
                    Store.Controllers().Where(c => (type == null || c.type == type) && (controllerId == null || c.id == controllerId)).SelectMany(c => c.maps);

                private static IEnumerable<ControllerMap> Maps(ControllerType? type, string categoryName, string layoutName)
                {
                    int cat = Store.CategoryId(categoryName), lay = layoutName == null ? -2 : Store.LayoutId(layoutName);
                    return Maps(type).Where(m => m.categoryId == cat && (lay == -2 || m.layoutId == lay));
                }

                public ControllerMap GetMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId) =>
                    Maps(controllerType, controllerId).FirstOrDefault(m => m.categoryId == categoryId && m.layoutId == layoutId);
                public ControllerMap GetMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName) =>
                    GetMap(controllerType, controllerId, Store.CategoryId(categoryName), Store.LayoutId(layoutName));

                public ControllerMap GetFirstMapInCategory(ControllerType controllerType, int controllerId, int categoryId) =>
                    Maps(controllerType, controllerId).FirstOrDefault(m => m.categoryId == categoryId);
                public ControllerMap GetFirstMapInCategory(ControllerType controllerType, int controllerId, string categoryName) =>
                    GetFirstMapInCategory(controllerType, controllerId, Store.CategoryId(categoryName));

                public void LoadMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName, bool startEnabled = true)
                {
                    var c = Store.Controller(controllerType, controllerId);
                    if (c != null) Store.LoadDefaultMap(c, Store.CategoryId(categoryName), Store.LayoutId(layoutName), startEnabled);
                }

                public void SetMapsEnabled(bool state, string categoryName) => Enable(Maps(null, categoryName, null), state);
                public void SetMapsEnabled(bool state, string categoryName, string layoutName) => Enable(Maps(null, categoryName, layoutName), state);
                public void SetMapsEnabled(bool state, ControllerType controllerType, string categoryName) => Enable(Maps(controllerType, categoryName, null), state);
                public void SetMapsEnabled(bool state, ControllerType controllerType, string categoryName, string layoutName) =>
                    Enable(Maps(controllerType, categoryName, layoutName), state);

                private static void Enable(IEnumerable<ControllerMap> maps, bool state) { foreach (var m in maps.ToList()) m.enabled = state; }

                public ActionElementMap GetFirstElementMapWithAction(ControllerType controllerType, int controllerId, string actionName, bool skipDisabledMaps) =>
                    Maps(controllerType, controllerId).Where(m => !skipDisabledMaps || m.enabled).SelectMany(m => m.GetElementMapsWithAction(actionName)).FirstOrDefault();
                public IEnumerable<ActionElementMap> ElementMapsWithAction(ControllerType controllerType, string actionName, bool skipDisabledMaps) =>
                    Maps(controllerType).Where(m => !skipDisabledMaps || m.enabled).SelectMany(m => m.GetElementMapsWithAction(actionName)).ToArray();
            }
        }
    }
}

namespace Rewired.UI { internal static class NamespaceMarker { } }
namespace Rewired.Components { internal static class NamespaceMarker { } }
namespace Rewired.Utils.Classes.Data { internal static class NamespaceMarker { } }
