// Stand-in for Unity's Animator: parameters kept, a small state machine (states, transitions, behaviours) that the host describes
// in a RuntimeAnimatorController; time advances in AnimationWorld.Update. Nothing is animated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public int shortNameHash { get; internal set; }
        public int nameHash { get { return fullPathHash; } }
        public int tagHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public float speedMultiplier { get; internal set; }
        public bool loop { get; internal set; }
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == fullPathHash || h == shortNameHash; }
        public bool IsTag(string tag) { return Animator.StringToHash(tag) == tagHash; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    // What Unity keeps in the controller asset: layers, states (the first of a layer is its default), transitions.
    public class RuntimeAnimatorController : Object
    {
        public class State
        {
            public string name, tag;
            public int layer;
            public float length = 1f, speed = 1f;
            public bool loop;
            public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        }
        // `from` null means any state. Taken when `condition` (if any) holds, the `trigger` parameter (if any) is set (it is
        // then consumed) and, with exitTime >= 0, once the state's normalized time reaches exitTime.
        public class Transition
        {
            public string from, to, trigger;
            public float exitTime = -1f;
            public Func<Animator, bool> condition;
        }

        public List<string> layers = new List<string> { "Base Layer" };
        public List<State> states = new List<State>();
        public List<Transition> transitions = new List<Transition>();

        public RuntimeAnimatorController() { name = ""; }
        public State AddState(string name, int layer = 0, float length = 1f, bool loop = false)
        {
            var s = new State { name = name, layer = layer, length = length, loop = loop };
            states.Add(s);
            return s;
        }
        public Transition AddTransition(string from, string to, Func<Animator, bool> condition = null, float exitTime = -1f, string trigger = null)
        {
            var t = new Transition { from = from, to = to, condition = condition, exitTime = exitTime, trigger = trigger };
            transitions.Add(t);
            return t;
        }
        public AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
    }

    public class Animator : Behaviour
    {
        class Layer { public RuntimeAnimatorController.State state; public float time; public bool entered; }
        RuntimeAnimatorController controller;
        Layer[] layerStates;
        readonly Dictionary<int, float> parameters = new Dictionary<int, float>();
        readonly Dictionary<string, RuntimeAnimatorController.State> adHoc = new Dictionary<string, RuntimeAnimatorController.State>();
        List<KeyValuePair<StateMachineBehaviour, string>> extraBehaviours = new List<KeyValuePair<StateMachineBehaviour, string>>();
        // Instantiate copies fields as they are (readonly ones excepted); a clone takes its own state on first use.
        readonly object self = new object();
        object owner;
        void Own()
        {
            if (owner == self) return;
            owner = self; layerStates = null;
            extraBehaviours = new List<KeyValuePair<StateMachineBehaviour, string>>(extraBehaviours);
        }

        public RuntimeAnimatorController runtimeAnimatorController { get { return controller; } set { controller = value; layerStates = null; } }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public bool isInitialized { get { return layerStates != null; } }
        public bool hasBoundPlayables { get { return controller != null; } }
        public int layerCount { get { return Layers.Count; } }
        List<string> Layers { get { return controller != null ? controller.layers : DefaultLayers; } }
        static readonly List<string> DefaultLayers = new List<string> { "Base Layer" };

        // CRC-32 of the name, as Unity hashes state and parameter names.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        // Host side: a behaviour for one state (stateName), or for every state when stateName is null.
        public void AddBehaviour(StateMachineBehaviour behaviour, string stateName = null)
        {
            Own();
            extraBehaviours.Add(new KeyValuePair<StateMachineBehaviour, string>(behaviour, stateName));
        }
        IEnumerable<StateMachineBehaviour> Behaviours(RuntimeAnimatorController.State s)
        {
            foreach (var kv in extraBehaviours) if (kv.Value == null || (s != null && kv.Value == s.name)) yield return kv.Key;
            if (s != null) foreach (var b in s.behaviours) yield return b;
        }
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            var all = extraBehaviours.Select(kv => kv.Key);
            if (controller != null) all = all.Concat(controller.states.SelectMany(s => s.behaviours));
            return all.OfType<T>().Distinct().ToArray();
        }
        public T GetBehaviour<T>() where T : StateMachineBehaviour { return GetBehaviours<T>().FirstOrDefault(); }

        Layer[] Ensure()
        {
            Own();
            if (layerStates != null && layerStates.Length == Layers.Count) return layerStates;
            layerStates = new Layer[Layers.Count];
            for (int i = 0; i < layerStates.Length; i++)
                layerStates[i] = new Layer { state = controller?.states.FirstOrDefault(s => s.layer == i) };
            return layerStates;
        }
        public void Rebind() { layerStates = null; }

        public int GetLayerIndex(string layerName) { return Layers.IndexOf(layerName); }
        public string GetLayerName(int layerIndex) { return Layers[layerIndex]; }

        AnimatorStateInfo Info(int layer)
        {
            var l = Ensure()[layer];
            if (l.state == null) return default(AnimatorStateInfo);
            var s = l.state;
            return new AnimatorStateInfo
            {
                shortNameHash = StringToHash(s.name), fullPathHash = StringToHash(Layers[layer] + "." + s.name),
                tagHash = StringToHash(s.tag ?? ""), length = s.length, speed = s.speed, speedMultiplier = 1f, loop = s.loop,
                normalizedTime = s.length > 0f ? l.time / s.length : 0f
            };
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return Info(Clamp(layerIndex)); }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return default(AnimatorStateInfo); }
        public bool IsInTransition(int layerIndex) { return false; }
        int Clamp(int layer) { return layer < 0 || layer >= Ensure().Length ? 0 : layer; }

        RuntimeAnimatorController.State Find(string name, int hash, ref int layer)
        {
            if (controller != null)
                foreach (var s in controller.states)
                    if ((layer < 0 || s.layer == layer) && (s.name == name || StringToHash(s.name) == hash || StringToHash(Layers[s.layer] + "." + s.name) == hash))
                    { layer = s.layer; return s; }
            if (layer < 0) layer = 0;
            if (name == null) return null;
            var key = layer + "/" + name;
            if (!adHoc.TryGetValue(key, out var st)) adHoc[key] = st = new RuntimeAnimatorController.State { name = name, layer = layer };
            return st;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Go(Find(stateName, StringToHash(stateName), ref layer), layer, normalizedTime); }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var s = Find(null, stateNameHash, ref layer);
            if (s == null) { Debug.LogWarning("Animator.GotoState: State could not be found"); return; }
            Go(s, layer, normalizedTime);
        }
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity)
        {
            var s = Find(stateName, StringToHash(stateName), ref layer);
            Go(s, layer, float.IsNegativeInfinity(fixedTime) ? fixedTime : fixedTime / Mathf.Max(s.length, 1e-6f));
        }
        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateName, layer, normalizedTime); }
        public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateNameHash, layer, normalizedTime); }

        // Unlike Unity (next update), the state changes at once; the same state is not restarted without a time.
        void Go(RuntimeAnimatorController.State s, int layer, float normalizedTime)
        {
            var l = Ensure()[Clamp(layer)];
            bool same = l.state == s && l.entered;
            if (same && float.IsNegativeInfinity(normalizedTime)) return;
            if (!same) Switch(Clamp(layer), s);
            if (!float.IsNegativeInfinity(normalizedTime)) l.time = normalizedTime * s.length;
        }

        void Switch(int layer, RuntimeAnimatorController.State s)
        {
            var l = layerStates[layer];
            if (l.entered && l.state != null)
            {
                var info = Info(layer);
                foreach (var b in Behaviours(l.state).ToArray()) b.OnStateExit(this, info, layer);
            }
            l.state = s; l.time = 0f; l.entered = true;
            var now = Info(layer);
            foreach (var b in Behaviours(s).ToArray()) b.OnStateEnter(this, now, layer);
        }

        public void Update(float deltaTime)
        {
            var ls = Ensure();
            for (int i = 0; i < ls.Length; i++)
            {
                var l = ls[i];
                if (!l.entered) { if (l.state == null) continue; Switch(i, l.state); }
                l.time += deltaTime * speed * l.state.speed;
                var nt = l.state.length > 0f ? l.time / l.state.length : 0f;
                if (controller == null) continue;
                foreach (var t in controller.transitions)
                {
                    if (t.from != null && t.from != l.state.name) continue;
                    if (t.from == null && t.to == l.state.name) continue;
                    if (t.exitTime >= 0f && nt < t.exitTime) continue;
                    if (t.trigger != null && !GetBool(t.trigger)) continue;
                    if (t.condition != null && !t.condition(this)) continue;
                    var to = controller.states.FirstOrDefault(s => s.name == t.to && s.layer == i);
                    if (to == null) continue;
                    if (t.trigger != null) ResetTrigger(t.trigger);
                    Switch(i, to);
                    break;
                }
                var info = Info(i);
                foreach (var b in Behaviours(l.state).ToArray()) b.OnStateUpdate(this, info, i);
            }
        }

        float Get(int id) { return parameters.TryGetValue(id, out var v) ? v : 0f; }
        public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value ? 1f : 0f; }
        public void SetBool(int id, bool value) { parameters[id] = value ? 1f : 0f; }
        public bool GetBool(string name) { return Get(StringToHash(name)) != 0f; }
        public bool GetBool(int id) { return Get(id) != 0f; }
        public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { parameters[id] = value; }
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public float GetFloat(string name) { return Get(StringToHash(name)); }
        public float GetFloat(int id) { return Get(id); }
        public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { parameters[id] = value; }
        public int GetInteger(string name) { return (int)Get(StringToHash(name)); }
        public int GetInteger(int id) { return (int)Get(id); }
        public void SetTrigger(string name) { SetBool(name, true); }
        public void SetTrigger(int id) { SetBool(id, true); }
        public void ResetTrigger(string name) { SetBool(name, false); }
        public void ResetTrigger(int id) { SetBool(id, false); }
    }
}
