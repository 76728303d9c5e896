// The engine's player part: registers the scenes, runs the frame loop and carries out the typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public class GameHost
    {
        public TextWriter Output = TextWriter.Null;
        public bool Quit { get { return Application.quitRequested; } }
        static bool registered;

        public GameHost(string dataPath = null)
        {
            var baseDir = AppContext.BaseDirectory;
            Application.dataPath = baseDir;
            Application.streamingAssetsPath = Path.Combine(baseDir, "StreamingAssets");
            Resources.rootPath = Path.Combine(baseDir, "Resources");
            Application.persistentDataPath = dataPath ?? Environment.GetEnvironmentVariable("GOLDDIGGER_DATA")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GoldDigger");
            Directory.CreateDirectory(Application.persistentDataPath);
            Engine.Reset();
            Rewired.InputState.Reset();
            // A new host is a new game process: the save manager's static state starts anew.
            typeof(SaveSystem.SaveManager).GetField("DataLoaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            typeof(SaveSystem.SaveManager).GetField("_savingThread", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(SaveSystem.SaveManager).GetField("SlotName", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "Default");
            MissionDemo.ShouldRunDemo = true;
            if (!registered)
            {
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                Engine.FrameEnded += Rewired.InputState.EndFrame;
                Scenes.Register();
                registered = true;
            }
        }

        public void Start(string scene = null)
        {
            Engine.LoadScene(scene ?? SceneManager_BuildScene0());
            Engine.Frame();
        }

        static string SceneManager_BuildScene0() { return Scenes.Order[0]; }

        void Say(string text) { Output.WriteLine(text); }

        public string Run(string line)
        {
            var sb = new StringWriter();
            var old = Output;
            var tee = new TeeWriter(old, sb);
            Output = tee;
            var oldConsole = Console.Out;
            Console.SetOut(tee);
            try { Execute(line.Trim()); }
            catch (Exception e) { Say("error: " + e.Message); }
            finally { Console.SetOut(oldConsole); Output = old; }
            return sb.ToString();
        }

        void Execute(string line)
        {
            if (line.Length == 0 || line.StartsWith("#")) return;
            var parts = line.Split(new[] { ' ' }, 2);
            string cmd = parts[0].ToLowerInvariant(), arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (cmd)
            {
                case "scene": Engine.LoadScene(arg); Engine.Frame(); break;
                case "frames": Engine.Frames(int.Parse(arg)); break;
                case "wait": Engine.Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                case "key": { bool k = Enum.TryParse(arg, out KeyCode kc); Press(arg); if (k) Rewired.InputState.PressElement(kc); Engine.Frame(); Release(arg); if (k) Rewired.InputState.ReleaseElement(kc); Engine.Frame(); break; }
                case "action": Rewired.InputState.Press(arg); Engine.Frame(); Rewired.InputState.Release(arg); Engine.Frame(); break;
                case "hold": Press(arg); Engine.Frame(); break;
                case "release": Release(arg); Engine.Frame(); break;
                case "axis": { var a = SplitLast(arg); Axis(a[0], float.Parse(a[1], CultureInfo.InvariantCulture)); Engine.Frame(); break; }
                case "click": { var go = FindPath(arg); if (go != null) { Click(go); Engine.Frame(); } else if (!Engine.ClickGUI(arg)) throw new ArgumentException("no object " + arg); break; } // else an OnGUI control
                case "type": { var a = SplitLast(arg); TypeText(Require(a[0]), a[1]); Engine.Frame(); break; }
                case "slide": { var a = SplitLast(arg); Slide(Require(a[0]), float.Parse(a[1], CultureInfo.InvariantCulture)); Engine.Frame(); break; }
                case "toggle": { var t = Require(arg).GetComponent<Toggle>(); t.isOn = !t.isOn; Engine.Frame(); break; }
                case "drag": { var a = SplitLast(arg); var b = SplitLast(a[0]); var c = SplitLast(b[0]); Drag(Require(c[0]), float.Parse(c[1], CultureInfo.InvariantCulture), float.Parse(b[1], CultureInfo.InvariantCulture), int.Parse(a[1])); break; }
                case "goto": GoTo(Require(arg)); Engine.Frame(); break;
                case "look": Look(Require(arg)); Engine.Frame(); break;
                case "option": Option(SplitLast(arg)); Engine.Frame(); break;
                case "pad": Pad(arg); break;
                case "hover": ExecuteEvents.Execute(Require(arg), new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler); break;
                case "show": Show(arg); break;
                case "tree": Tree(arg); break;
                case "quit": Application.Quit(); break;
                default: Say("unknown command: " + cmd); break;
            }
        }

        // `pad connect [NAME]` plugs in a pad; `pad ELEMENT` presses a pad button for a frame; `pad ELEMENT VALUE` holds a stick, trigger or button (0 lets go).
        void Pad(string arg)
        {
            if (arg.StartsWith("connect")) { var j = Rewired.InputState.ConnectJoystick(arg.Length > 8 ? arg.Substring(8).Trim() : "Xbox One Controller"); Say("pad " + j.id + ": " + j.name); Engine.Frame(); return; }
            int i = arg.LastIndexOf(' ');
            if (i > 0 && float.TryParse(arg.Substring(i + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float v)) { Rewired.InputState.SetPadElement(arg.Substring(0, i), v); Engine.Frame(); return; }
            Rewired.InputState.SetPadElement(arg, 1f); Engine.Frame(); Rewired.InputState.SetPadElement(arg, 0f); Engine.Frame();
        }

        static string[] SplitLast(string arg)
        {
            int i = arg.LastIndexOf(' ');
            if (i < 0) throw new ArgumentException("missing value");
            return new[] { arg.Substring(0, i).Trim(), arg.Substring(i + 1) };
        }

        static void Press(string name)
        {
            if (Enum.TryParse(name, out KeyCode k)) Input.SimulatePress(k);
            else Rewired.InputState.Press(name);
        }
        static void Release(string name)
        {
            if (Enum.TryParse(name, out KeyCode k)) Input.SimulateRelease(k);
            else Rewired.InputState.Release(name);
        }
        static void Axis(string name, float value)
        {
            if (name == "Mouse X" || name == "Mouse Y" || name == "Mouse ScrollWheel") Input.SimulateAxis(name, value);
            else Rewired.InputState.SetAxis(name, value);
        }

        static IEnumerable<GameObject> AllObjects() { return Resources.FindObjectsOfTypeAll<GameObject>(); }

        public static GameObject FindPath(string path)
        {
            var all = AllObjects().Where(g => !IsPrefab(g)).ToArray();
            if (path.Contains("/"))
            {
                var segs = path.Trim('/').Split('/');
                var hit = all.Where(g => Matches(g.transform, segs)).OrderByDescending(g => g.activeInHierarchy).FirstOrDefault();
                if (hit != null) return hit;
                var under = FindPath(path.Substring(0, path.LastIndexOf('/'))); // a label under a path (Parent/Label): its button, or its row's
                var text = under == null ? null : under.GetComponentsInChildren<Text>().FirstOrDefault(t => t.text != null && t.text.Trim() == segs[segs.Length - 1]);
                var button = text == null ? null : text.GetComponentInParent<Selectable>() ?? text.transform.parent.GetComponentInChildren<Selectable>();
                if (text != null) return button != null ? button.gameObject : text.gameObject;
            }
            var byName = all.Where(g => g.name == path).OrderByDescending(g => g.activeInHierarchy).FirstOrDefault();
            if (byName != null) return byName;
            var label = all.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Text>()).FirstOrDefault(t => t != null && t.text != null && t.text.Trim() == path);
            if (label == null) return null;
            var sel = label.GetComponentInParent<Selectable>();
            return sel != null ? sel.gameObject : label.gameObject;
        }

        static bool Matches(Transform t, string[] segs)
        {
            for (int i = segs.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != segs[i]) return false;
            return true;
        }

        static bool IsPrefab(GameObject g) { return Engine.IsPrefab(g); }

        static GameObject Require(string path)
        {
            var go = FindPath(path);
            if (go == null) throw new ArgumentException("no object " + path);
            return go;
        }

        void Click(GameObject go)
        {
            // A pointer at the button hits the last active raycast-target Graphic drawn over it instead, if any: one stretched over
            // the screen in a later sibling branch of the same canvas.
            var canvas = go.GetComponentInParent<Canvas>();
            GameObject top = null;
            for (var t = go.transform; canvas != null && t != canvas.transform && t.parent != null; t = t.parent)
                foreach (Transform s in t.parent)
                    foreach (var g in s.GetSiblingIndex() > t.GetSiblingIndex() ? s.GetComponentsInChildren<Graphic>() : new Graphic[0])
                        if (g.enabled && g.raycastTarget && g.rectTransform != null && g.rectTransform.anchorMin == Vector2.zero && g.rectTransform.anchorMax == Vector2.one
                            && g.GetComponentsInParent<CanvasGroup>().All(c => c.blocksRaycasts)) top = g.gameObject;
            if (top != null) { Say("click " + go.name + ": covered by " + top.transform.parent.name + "/" + top.name); go = top; }
            var data = new PointerEventData(EventSystem.current) { pointerCurrentRaycast = new RaycastResult { gameObject = go } };
            data.hovered.Add(go);
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
        }

        // The mouse pressed on the object, moved by (dx, dy) pixels over the frames (a drag if it moves), and let go.
        static void Drag(GameObject go, float dx, float dy, int frames)
        {
            var start = (Vector2)go.transform.position;
            var data = new PointerEventData(EventSystem.current) { position = start, pressPosition = start, pointerCurrentRaycast = new RaycastResult { gameObject = go } };
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            bool moves = dx != 0f || dy != 0f;
            if (moves) ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.beginDragHandler);
            for (int i = 1; i <= Math.Max(frames, 1); i++)
            {
                Engine.Frame();
                if (!moves) continue;
                data.delta = new Vector2(dx, dy) / Math.Max(frames, 1);
                data.position = start + data.delta * i;
                ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.dragHandler);
            }
            if (moves) ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.endDragHandler);
            ExecuteEvents.ExecuteHierarchy(data.pointerPress ?? go, data, ExecuteEvents.pointerUpHandler);
            Engine.Frame();
        }

        static void TypeText(GameObject go, string text)
        {
            var field = go.GetComponent<InputField>();
            field.text = text;
            field.onEndEdit?.Invoke(text);
        }

        static void Slide(GameObject go, float value)
        {
            var slider = go.GetComponent<Slider>();
            if (slider != null) slider.value = value;
            else go.GetComponent<Scrollbar>().value = value;
        }

        // The SRDebugger options panel: a property of SROptions.Current set from its text, through its setter.
        static void Option(string[] a)
        {
            var p = typeof(SROptions).GetProperty(a[0]);
            if (p == null || !p.CanWrite) throw new ArgumentException("no option " + a[0]);
            p.SetValue(SROptions.Current, p.PropertyType.IsEnum ? Enum.Parse(p.PropertyType, a[1], true) : Convert.ChangeType(a[1], p.PropertyType, CultureInfo.InvariantCulture));
        }

        static GameObject Player() { return GameObject.FindGameObjectWithTag("Player") ?? GameObject.Find("Player"); }

        static void GoTo(GameObject target)
        {
            var player = Player();
            if (player == null) throw new InvalidOperationException("no player in the scene");
            var to = target.transform.position;
            var from = player.transform.position;
            var dir = new Vector3(from.x - to.x, 0f, from.z - to.z);
            dir = dir.sqrMagnitude < 0.01f ? Vector3.back : dir.normalized;
            player.transform.position = to + dir * 1.5f;
            Look(target, false);
        }

        static void Look(GameObject target, bool pitch = true)
        {
            var player = Player();
            var cam = Camera.main;
            var to = target.transform.position;
            if (player != null)
            {
                var flat = new Vector3(to.x, player.transform.position.y, to.z);
                if ((flat - player.transform.position).sqrMagnitude > 1e-6f) player.transform.LookAt(flat);
            }
            if (cam == null) return;
            cam.transform.LookAt(to);
            // Walking up keeps the view level (MouseLook's pitch cleared); aiming pitches the view as the mouse would.
            var ml = cam.GetComponent<MouseLook>();
            if (ml != null) typeof(MouseLook).GetField("rotationY", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ml, pitch ? -Mathf.DeltaAngle(0f, cam.transform.localEulerAngles.x) : 0f);
        }

        void Show(string arg)
        {
            var parts = arg.Split(' ');
            string path = arg, member = null;
            if (parts.Length > 1 && parts[parts.Length - 1].Contains(".") && FindPath(arg) == null)
            {
                member = parts[parts.Length - 1];
                path = arg.Substring(0, arg.Length - member.Length).Trim();
            }
            var go = FindPath(path);
            if (go == null) { Say(path + ": not found"); return; }
            if (member == null)
            {
                var texts = go.GetComponentsInChildren<Text>(false).Select(t => t.text).Where(t => !string.IsNullOrEmpty(t));
                Say(path + ": " + (go.activeInHierarchy ? "active" : "inactive") + " [" + string.Join(", ", go.GetComponents<Component>().Select(c => c.GetType().Name)) + "]"
                    + (texts.Any() ? " \"" + string.Join(" | ", texts) + "\"" : ""));
                return;
            }
            int dot = member.IndexOf('.');
            var comp = (object)go.GetComponent(member.Substring(0, dot));
            if (comp == null) { Say(path + ": no component " + member.Substring(0, dot)); return; }
            object value = comp;
            foreach (var name in member.Substring(dot + 1).Split('.')) value = Read(value, name);
            Say(path + " " + member + " = " + Format(value));
        }

        static object Read(object obj, string name)
        {
            if (obj == null) return null;
            const BindingFlags f = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
            for (var t = obj.GetType(); t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, f | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p.GetValue(obj);
                var fi = t.GetField(name, f | BindingFlags.DeclaredOnly);
                if (fi != null) return fi.GetValue(obj);
            }
            throw new ArgumentException("no member " + name);
        }

        static string Format(object v)
        {
            if (v == null) return "null";
            if (v is string s) return "\"" + s + "\"";
            if (v is float fl) return fl.ToString(CultureInfo.InvariantCulture);
            if (v is System.Collections.IEnumerable e && !(v is Component))
                return "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]";
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        void Tree(string path)
        {
            if (path.Length > 0)
            {
                var go = FindPath(path);
                if (go == null) { Say(path + ": not found"); return; }
                Tree(go.transform, 0);
                return;
            }
            foreach (var root in AllObjects().Where(g => g.transform.parent == null && !IsPrefab(g)))
                Tree(root.transform, 0);
        }

        void Tree(Transform t, int depth)
        {
            Say(new string(' ', depth * 2) + t.name + (t.gameObject.activeSelf ? "" : " (inactive)"));
            foreach (Transform c in t) Tree(c, depth + 1);
        }

        class TeeWriter : TextWriter
        {
            readonly TextWriter a, b;
            public TeeWriter(TextWriter a, TextWriter b) { this.a = a; this.b = b; }
            public override Encoding Encoding { get { return Encoding.UTF8; } }
            public override void Write(char value) { a.Write(value); b.Write(value); }
            public override void Write(string value) { a.Write(value); b.Write(value); }
            public override void WriteLine(string value) { a.WriteLine(value); b.WriteLine(value); }
        }
    }
}
