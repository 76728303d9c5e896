// Stand-in only: the calls through which the host (Host/) drives this engine stand-in.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static void RegisterScene(string name, Action<Scene> builder) { SceneManager.Register(name, builder); }
        public static Scene LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single) { return SceneManager.LoadNow(name, mode); }
        public static void Frame() { Runtime.Frame(); }
        public static void Frames(int count) { for (int i = 0; i < count && !Application.quitRequested; i++) Runtime.Frame(); }
        public static void Wait(float seconds) { Frames(Mathf.CeilToInt(seconds / Time.FrameStep)); }
        // The mouse on an immediate-mode GUI control with that text, over one frame: true if an OnGUI drew one.
        public static bool ClickGUI(string label) { GUI.clicked = label; GUI.taken = false; Runtime.Frame(); return GUI.taken; }

        public static event Action FrameEnded;
        internal static void EndFrame() { FrameEnded?.Invoke(); }

        public static void BeginBuild() { Runtime.BeginBuild(); }
        public static void EndBuild() { Runtime.EndBuild(); }

        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name) { isPrefab = true };
            go.sceneHandle = SceneManager.DontDestroyHandle;
            return go;
        }

        public static bool IsPrefab(GameObject go) { return go.transform.root.gameObject.isPrefab; }

        public static void Reset()
        {
            Runtime.Reset();
            SceneManager.Reset();
            Input.ResetInputAxes();
            Application.ResetQuit();
            PlayerPrefs.Reload();
        }
    }
}
