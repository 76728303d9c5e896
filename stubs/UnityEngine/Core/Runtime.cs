// Stand-in for Unity's player loop: object registry, message calling, the frame loop, Invoke and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Runtime
    {
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Object> assets = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        internal static int building;
        internal static float fixedClock;

        class Invocation { public MonoBehaviour Target; public string Method; public float Time; public float Repeat; }

        internal static void Register(GameObject go) { gameObjects.Add(go); }
        internal static IEnumerable<GameObject> AllGameObjects() { return gameObjects.Where(g => !g.destroyed).ToArray(); }
        internal static int SceneOf(GameObject go) { return go.transform.root.gameObject.sceneHandle; }

        internal static List<KeyValuePair<GameObject, bool>> ActiveStates(GameObject go)
        {
            var list = new List<KeyValuePair<GameObject, bool>>();
            Collect(go, list);
            return list;
        }
        static void Collect(GameObject go, List<KeyValuePair<GameObject, bool>> list)
        {
            list.Add(new KeyValuePair<GameObject, bool>(go, go.activeInHierarchy));
            foreach (var c in go.transform.children.ToArray()) Collect(c.gameObject, list);
        }

        internal static void ApplyActivation(List<KeyValuePair<GameObject, bool>> before)
        {
            foreach (var kv in before)
            {
                var go = kv.Key;
                bool now = go.activeInHierarchy;
                if (now == kv.Value) continue;
                if (now) { if (building == 0) Wake(go); }
                else
                    foreach (var c in go.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.awoken && mb.enabledField) Messages.Send(mb, "OnDisable", null, false);
                        if (c is MonoBehaviour m2) Coroutines.StopAll(m2);
                    }
            }
        }

        static void Wake(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c.destroyed || !go.activeInHierarchy) continue;
                if (!c.awoken)
                {
                    c.awoken = true;
                    if (c is MonoBehaviour mb) Messages.Send(mb, "Awake", null, false);
                }
                if (c is MonoBehaviour b && b.enabledField && !c.destroyed && go.activeInHierarchy) Messages.Send(b, "OnEnable", null, false);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (building > 0 || !c.gameObject.activeInHierarchy) return;
            c.awoken = true;
            if (c is MonoBehaviour mb)
            {
                Messages.Send(mb, "Awake", null, false);
                if (mb.enabledField && !mb.destroyed) Messages.Send(mb, "OnEnable", null, false);
            }
        }

        internal static void BeginBuild() { building++; }
        internal static void EndBuild()
        {
            if (--building > 0) return;
            foreach (var go in AllGameObjects())
                if (go.activeInHierarchy && go.components.Any(c => !c.awoken)) WakeNew(go);
        }
        static void WakeNew(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c.awoken || c.destroyed || !go.activeInHierarchy) continue;
                c.awoken = true;
                if (c is MonoBehaviour mb)
                {
                    Messages.Send(mb, "Awake", null, false);
                    if (mb.enabledField && !mb.destroyed && go.activeInHierarchy) Messages.Send(mb, "OnEnable", null, false);
                }
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in gameObjects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }
        static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.awoken && mb.enabledField && mb.gameObject.activeInHierarchy; }

        internal static void Frame()
        {
            Time.Advance();
            while (Time.timeScale > 0f && fixedClock + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                fixedClock += Time.fixedDeltaTime;
                Time.inFixed = true;
                foreach (var mb in Behaviours()) if (Live(mb) && mb.started) Messages.Send(mb, "FixedUpdate", null, false);
                PhysicsWorld.Simulate(Time.fixedDeltaTime);
                Coroutines.Step(Coroutines.Phase.Fixed);
                Time.inFixed = false;
            }
            foreach (var mb in Behaviours())
                if (Live(mb) && !mb.started) { mb.started = true; Messages.Send(mb, "Start", null, false); }
            foreach (var mb in Behaviours()) if (Live(mb) && mb.started) Messages.Send(mb, "Update", null, false);
            RunInvokes();
            Coroutines.Step(Coroutines.Phase.Update);
            SceneManagement.SceneManager.Step();
            AnimationWorld.Update();
            foreach (var mb in Behaviours()) if (Live(mb) && mb.started) Messages.Send(mb, "LateUpdate", null, false);
            foreach (var mb in Behaviours()) if (Live(mb) && mb.started) Messages.Send(mb, "OnGUI", null, false);
            GUI.clicked = null; // a click lasts one GUI pass
            RunDestroys();
            Coroutines.Step(Coroutines.Phase.EndOfFrame);
            Input.EndFrame();
            Engine.EndFrame();
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat)
        {
            invokes.Add(new Invocation { Target = mb, Method = method, Time = Time.time + delay, Repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            invokes.RemoveAll(i => i.Target == (object)mb && (method == null || i.Method == method));
        }
        internal static bool IsInvoking(MonoBehaviour mb, string method)
        {
            return invokes.Any(i => i.Target == (object)mb && (method == null || i.Method == method));
        }
        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.Target.destroyed) { invokes.Remove(i); continue; }
                if (i.Time > Time.time || !invokes.Contains(i)) continue;
                if (i.Repeat > 0f) i.Time += i.Repeat; else invokes.Remove(i);
                Messages.Send(i.Target, i.Method, null, false);
            }
        }

        internal static void QueueDestroy(Object obj, float at) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, at)); }
        static void RunDestroys()
        {
            foreach (var kv in destroyQueue.ToArray())
                if (kv.Value <= Time.time + 1e-5f) { destroyQueue.Remove(kv); DestroyNow(kv.Key); }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go) DestroyGameObject(go, true);
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyGameObject(c.gameObject, true); return; }
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else { obj.destroyed = true; assets.Remove(obj); }
        }

        static void DestroyComponent(Component c, bool disable = true)
        {
            if (c is MonoBehaviour mb)
            {
                if (disable && mb.awoken && mb.enabledField && mb.gameObject.activeInHierarchy) Messages.Send(mb, "OnDisable", null, false);
                if (mb.awoken) Messages.Send(mb, "OnDestroy", null, false);
                Coroutines.StopAll(mb);
                CancelInvoke(mb, null);
            }
            c.destroyed = true;
        }

        static void DestroyGameObject(GameObject go, bool detach)
        {
            if (go.destroyed) return;
            // As Unity: every OnDisable of the object runs before any of its components is gone.
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb && mb.awoken && mb.enabledField && go.activeInHierarchy) Messages.Send(mb, "OnDisable", null, false);
            foreach (var c in go.components.ToArray()) if (!(c is Transform)) DestroyComponent(c, false);
            foreach (var child in go.transform.children.ToArray()) DestroyGameObject(child.gameObject, false);
            go.transform.destroyed = true;
            go.destroyed = true;
            gameObjects.Remove(go);
            if (detach && go.transform.parentField != null) go.transform.parentField.children.Remove(go.transform);
        }

        internal static void DestroyScene(int handle)
        {
            foreach (var go in AllGameObjects().Where(g => g.transform.parentField == null && g.sceneHandle == handle).ToArray())
                DestroyGameObject(go, true);
        }

        internal static void Reset()
        {
            foreach (var go in AllGameObjects().Where(g => g.transform.parentField == null).ToArray()) DestroyGameObject(go, true);
            gameObjects.Clear(); assets.Clear(); destroyQueue.Clear(); invokes.Clear();
            Coroutines.Clear();
            building = 0; fixedClock = 0f;
            Time.ResetClock();
        }
    }

    internal static class Messages
    {
        static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name, int argc)
        {
            var key = type.AssemblyQualifiedName + "|" + name + "|" + argc;
            if (cache.TryGetValue(key, out var found)) return found;
            MethodInfo result = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Behaviour) && t != typeof(Object); t = t.BaseType)
            {
                var ms = t.GetMethods(Flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToArray();
                if (ms.Length == 0) continue;
                result = ms.FirstOrDefault(m => m.GetParameters().Length == argc)
                         ?? ms.FirstOrDefault(m => m.GetParameters().Length == 0)
                         ?? ms.FirstOrDefault(m => m.GetParameters().Length == 1 && argc == 0);
                break;
            }
            cache[key] = result;
            return result;
        }

        internal static bool Call(Object target, string name) { return Send(target, name, null, false); }

        internal static bool Send(Object target, string name, object arg, bool hasArg)
        {
            if (ReferenceEquals(target, null)) return false;
            var m = Find(target.GetType(), name, hasArg ? 1 : 0);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                var a = hasArg ? arg : (ps[0].HasDefaultValue ? ps[0].DefaultValue : null);
                if (a != null && !ps[0].ParameterType.IsInstanceOfType(a) && a is IConvertible)
                    try { a = Convert.ChangeType(a, ps[0].ParameterType); } catch { }
                if (a == null && ps[0].ParameterType.IsValueType) a = Activator.CreateInstance(ps[0].ParameterType);
                args = new[] { a };
            }
            try
            {
                var r = m.Invoke(target, args);
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            catch (ArgumentException ex) { Debug.LogException(ex); }
            return true;
        }
    }
}
