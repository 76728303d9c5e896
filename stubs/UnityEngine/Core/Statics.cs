// Stand-in for Unity's Time, Input, Application, Debug, PlayerPrefs, Resources, TextAsset, LayerMask and attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public const float FrameStep = 1f / 60f;
        static float scale = 1f;
        internal static bool inFixed;
        static float levelLoadTime;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : FrameStep * scale; } }
        public static float unscaledDeltaTime { get { return FrameStep; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
        public static float fixedTime { get { return Runtime.fixedClock; } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        public static int frameCount { get; private set; }
        public static int captureFramerate { get; set; }
        public static float timeScale { get { return scale; } set { scale = Mathf.Max(0f, value); } }
        internal static void Advance()
        {
            frameCount++;
            time += FrameStep * scale;
            unscaledTime += FrameStep;
            realtimeSinceStartup += FrameStep;
        }
        internal static void LevelLoaded() { levelLoadTime = time; }
        internal static void ResetClock() { time = unscaledTime = realtimeSinceStartup = levelLoadTime = 0f; frameCount = 0; scale = 1f; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get { return new Vector2(0f, GetAxisRaw("Mouse ScrollWheel")); } }
        public static string inputString { get; internal set; } = "";
        public static bool anyKey { get { return held.Count > 0; } }
        public static bool anyKeyDown { get { return down.Count > 0; } }
        public static bool mousePresent { get { return true; } }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetKey(string name) { return TryKey(name, out var k) && GetKey(k); }
        public static bool GetKeyDown(string name) { return TryKey(name, out var k) && GetKeyDown(k); }
        public static bool GetKeyUp(string name) { return TryKey(name, out var k) && GetKeyUp(k); }
        static bool TryKey(string n, out KeyCode k) { return Enum.TryParse(n.Replace(" ", ""), true, out k); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static bool GetButton(string name) { return GetAxisRaw(name) != 0f; }
        public static bool GetButtonDown(string name) { return false; }
        public static bool GetButtonUp(string name) { return false; }
        public static float GetAxis(string name) { return GetAxisRaw(name); }
        public static float GetAxisRaw(string name) { return axes.TryGetValue(name, out var v) ? v : 0f; }
        public static string[] GetJoystickNames() { return new string[0]; }
        public static void ResetInputAxes() { held.Clear(); down.Clear(); up.Clear(); axes.Clear(); }

        public static void SimulatePress(KeyCode key) { if (held.Add(key)) down.Add(key); }
        public static void SimulateRelease(KeyCode key) { if (held.Remove(key)) up.Add(key); }
        public static void SimulateAxis(string name, float value) { axes[name] = value; }
        internal static void EndFrame() { down.Clear(); up.Clear(); inputString = ""; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, PS4 = 25, XboxOne = 27, Switch = 32 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "GoldDigger");
        public static string streamingAssetsPath { get; set; } = "StreamingAssets";
        public static string dataPath { get; set; } = ".";
        public static string temporaryCachePath { get { return Path.GetTempPath(); } }
        public static string version { get; set; } = "1.0";
        public static string productName { get; set; } = "Gold Digger";
        public static string companyName { get; set; } = "";
        public static string unityVersion { get { return "2017.4.40f1"; } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isFocused { get { return true; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static bool quitRequested { get; private set; }
        public static void Quit()
        {
            if (quitRequested) return;
            quitRequested = true;
            foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>()) Messages.Call(mb, "OnApplicationQuit");
        }
        internal static void ResetQuit() { quitRequested = false; }
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        [Obsolete] public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }
        [Obsolete] public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
        [Obsolete] public static int loadedLevel { get { return SceneManagement.SceneManager.GetActiveScene().buildIndex; } }
        [Obsolete] public static string loadedLevelName { get { return SceneManagement.SceneManager.GetActiveScene().name; } }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }
        public static event Action<string, LogType> logged;
        static void Write(LogType type, object message)
        {
            var text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            logged?.Invoke(text, type);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
        public static void Break() { }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
        static Dictionary<string, string> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int i = line.IndexOf('\t');
                        if (i > 0) data[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                    }
                return data;
            }
        }
        static string Inv(float f) { return f.ToString("R", System.Globalization.CultureInfo.InvariantCulture); }
        public static void SetInt(string key, int value) { Data[key] = "i" + value; }
        public static void SetFloat(string key, float value) { Data[key] = "f" + Inv(value); }
        public static void SetString(string key, string value) { Data[key] = "s" + value; }
        public static int GetInt(string key, int defaultValue = 0) { return Data.TryGetValue(key, out var v) && v[0] == 'i' ? int.Parse(v.Substring(1)) : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Data.TryGetValue(key, out var v) && v[0] == 'f' ? float.Parse(v.Substring(1), System.Globalization.CultureInfo.InvariantCulture) : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Data.TryGetValue(key, out var v) && v[0] == 's' ? v.Substring(1) : defaultValue; }
        public static bool HasKey(string key) { return Data.ContainsKey(key); }
        public static void DeleteKey(string key) { Data.Remove(key); }
        public static void DeleteAll() { Data.Clear(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Data.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));
        }
        internal static void Reload() { data = null; }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        public static string rootPath = "Resources";
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static string Norm(string p) { return p.Replace('\\', '/').Trim('/'); }
        public static void Register(string path, Object obj) { registered[Norm(path)] = obj; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Norm(path);
            if (registered.TryGetValue(path, out var o) && systemTypeInstance.IsInstanceOfType(o)) return o;
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            var dir = Path.GetDirectoryName(Path.Combine(rootPath, path));
            if (!Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
            return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = Norm(path);
            return registered.Where(kv => kv.Key.StartsWith(path, StringComparison.OrdinalIgnoreCase)).Select(kv => kv.Value).OfType<T>().ToArray();
        }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfTypeAll(Type type) { return Object.FindObjectsOfTypeAll(type); }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
        public static void UnloadAsset(Object assetToUnload) { }
    }

    public struct LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Pickable", "PickedObject", "Usable", "IgnoreWheels", "NoColisions", "DynamicTerrain", "StaticGeometry", "GeologicalLayer",
            "GoldPanning", "Machine Door", "Wheels", "Player", "Terrain", "", "", "", "", "", "", "", "", "", "", "" };
        int mask;
        public int value { get { return mask; } set { mask = value; } }
        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }
        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(layers, layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? layers[layer] : ""; }
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
    public enum Space { World = 0, Self = 1 }
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public abstract class PropertyAttribute : Attribute { public int order { get; set; } }
    public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    public class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { height = 8f; } public SpaceAttribute(float height) { this.height = height; } }
    public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class DisallowMultipleComponent : Attribute { }
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } public string fileName { get; set; } public int order { get; set; } }
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } public ContextMenu(string itemName, bool isValidateFunction) { } }
    public sealed class ContextMenuItemAttribute : PropertyAttribute { public ContextMenuItemAttribute(string name, string function) { } }
    public sealed class ImageEffectOpaque : Attribute { }
    public sealed class ImageEffectTransformsToLDR : Attribute { }
    public sealed class SelectionBaseAttribute : Attribute { }
    public sealed class ColorUsageAttribute : PropertyAttribute { public ColorUsageAttribute(bool showAlpha) { } public ColorUsageAttribute(bool showAlpha, bool hdr, float minBrightness, float maxBrightness, float minExposureValue, float maxExposureValue) { } }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
