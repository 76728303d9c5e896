// Stand-in for Unity's SceneManager: scenes are built in code by builders that the host registers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal readonly int handleField;
        internal Scene(int handle) { handleField = handle; }
        SceneManager.Loaded Info { get { int h = handleField; return SceneManager.loaded.FirstOrDefault(s => s.Handle == h); } }
        public int handle { get { return handleField; } }
        public string name { get { return Info?.Name ?? (handleField == SceneManager.DontDestroyHandle ? "DontDestroyOnLoad" : null); } }
        public string path { get { return name; } }
        public int buildIndex { get { return Info == null ? -1 : SceneManager.buildOrder.IndexOf(Info.Name); } }
        public bool isLoaded { get { return Info != null; } }
        public bool IsValid() { return handleField != 0; }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public GameObject[] GetRootGameObjects()
        {
            int h = handleField;
            return Runtime.AllGameObjects().Where(g => g.transform.parentField == null && g.sceneHandle == h).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a.handleField == b.handleField; }
        public static bool operator !=(Scene a, Scene b) { return a.handleField != b.handleField; }
        public override bool Equals(object o) { return o is Scene s && s.handleField == handleField; }
        public override int GetHashCode() { return handleField; }
    }

    public static class SceneManager
    {
        internal class Loaded { public int Handle; public string Name; }
        internal const int DontDestroyHandle = -1;
        internal static readonly List<Loaded> loaded = new List<Loaded>();
        internal static readonly List<string> buildOrder = new List<string>();
        static readonly Dictionary<string, Action<Scene>> builders = new Dictionary<string, Action<Scene>>();
        static readonly List<KeyValuePair<AsyncOperation, Action>> pending = new List<KeyValuePair<AsyncOperation, Action>>();
        static int nextHandle = 1, activeHandle, buildingHandle;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static void Register(string name, Action<Scene> builder) { builders[name] = builder; if (!buildOrder.Contains(name)) buildOrder.Add(name); }
        internal static int CurrentHandle { get { return buildingHandle != 0 ? buildingHandle : activeHandle; } }

        public static int sceneCount { get { return loaded.Count; } }
        public static int sceneCountInBuildSettings { get { return buildOrder.Count; } }
        public static Scene GetActiveScene() { return new Scene(activeHandle); }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            var old = GetActiveScene();
            activeHandle = scene.handle;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) { return new Scene(loaded[index].Handle); }
        public static Scene GetSceneByName(string name) { var l = loaded.FirstOrDefault(s => s.Name == name); return new Scene(l?.Handle ?? 0); }
        public static Scene GetSceneByBuildIndex(int index) { return index >= 0 && index < buildOrder.Count ? GetSceneByName(buildOrder[index]) : new Scene(0); }
        public static void MoveGameObjectToScene(GameObject go, Scene scene) { go.transform.root.gameObject.sceneHandle = scene.handle; }

        static string NameOf(int index) { return index >= 0 && index < buildOrder.Count ? buildOrder[index] : null; }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(NameOf(sceneBuildIndex), mode); }
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!Check(sceneName)) return;
            var op = new AsyncOperation { progressField = 0.9f };
            pending.Add(new KeyValuePair<AsyncOperation, Action>(op, () => Load(sceneName, mode)));
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return LoadSceneAsync(NameOf(sceneBuildIndex), mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Check(sceneName)) return null;
            var op = new AsyncOperation();
            pending.Add(new KeyValuePair<AsyncOperation, Action>(op, () => Load(sceneName, mode)));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded) return null;
            var op = new AsyncOperation();
            pending.Add(new KeyValuePair<AsyncOperation, Action>(op, () => Unload(scene.handle)));
            return op;
        }
        [Obsolete] public static bool UnloadScene(string sceneName) { var s = GetSceneByName(sceneName); if (!s.isLoaded) return false; Unload(s.handle); return true; }

        static bool Check(string name)
        {
            if (name != null && builders.ContainsKey(name)) return true;
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            return false;
        }

        internal static void Step()
        {
            foreach (var kv in pending.ToArray())
            {
                var op = kv.Key;
                if (op.progressField < 0.9f) { op.progressField = 0.9f; continue; }
                if (!op.allowSceneActivation) continue;
                pending.Remove(kv);
                kv.Value();
                op.Finish();
            }
        }

        public static Scene LoadNow(string name, LoadSceneMode mode)
        {
            if (!Check(name)) return new Scene(0);
            return Load(name, mode);
        }

        static Scene Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in loaded.ToArray()) Unload(s.Handle);
            var info = new Loaded { Handle = nextHandle++, Name = name };
            loaded.Add(info);
            var scene = new Scene(info.Handle);
            if (mode == LoadSceneMode.Single || activeHandle == 0) activeHandle = info.Handle;
            int prev = buildingHandle;
            buildingHandle = info.Handle;
            Runtime.BeginBuild();
            try { builders[name](scene); }
            catch (Exception e) { Debug.LogException(e); }
            finally { buildingHandle = prev; }
            Runtime.EndBuild();
            Time.LevelLoaded();
            sceneLoaded?.Invoke(scene, mode);
            return scene;
        }

        static void Unload(int handle)
        {
            var info = loaded.FirstOrDefault(s => s.Handle == handle);
            if (info == null) return;
            Runtime.DestroyScene(handle);
            loaded.Remove(info);
            if (activeHandle == handle) activeHandle = loaded.Count > 0 ? loaded[0].Handle : 0;
            sceneUnloaded?.Invoke(new Scene(handle));
        }

        internal static void Reset()
        {
            loaded.Clear(); pending.Clear();
            activeHandle = buildingHandle = 0;
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }
    }
}
