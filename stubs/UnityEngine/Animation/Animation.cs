// Stand-in for Unity's legacy Animation and AnimationClip: clips are kept and timed, nothing is animated.
// AnimationWorld.Update is the per-frame step of animators, legacy animations, audio and video players and particle systems.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationClip : Object
    {
        public AnimationClip() { name = ""; }
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
    }

    public class AnimationState
    {
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public bool enabled { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float weight { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
        internal AnimationState Clone() { return (AnimationState)MemberwiseClone(); }
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> list = new List<AnimationState>();
        // Instantiate copies fields as they are (readonly ones excepted); a clone takes its own states on first use.
        readonly object self = new object();
        object owner;
        List<AnimationState> states
        {
            get
            {
                if (owner != self) { owner = self; list = list.Select(s => s.Clone()).ToList(); }
                return list;
            }
        }
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }
        public bool isPlaying { get { return states.Any(s => s.enabled); } }
        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
        public IEnumerator GetEnumerator() { return states.GetEnumerator(); }
        public int GetClipCount() { return states.Count; }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { name = newName, clip = clip, wrapMode = clip.wrapMode });
        }
        public void RemoveClip(string clipName) { states.RemoveAll(s => s.name == clipName); }
        public void RemoveClip(AnimationClip clip) { states.RemoveAll(s => s.clip == clip); }

        public bool Play() { return Play(PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode)
        {
            if (clip == null) return false;
            if (this[clip.name] == null) AddClip(clip, clip.name);
            return Play(clip.name, mode);
        }
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            var st = this[animation];
            if (st == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (var s in states) if (s != st && (mode == PlayMode.StopAll || s.layer == st.layer)) { s.enabled = false; s.time = 0f; }
            if (!st.enabled) st.time = 0f;
            st.enabled = true;
            st.weight = 1f;
            return true;
        }
        public void Stop() { foreach (var s in states) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { var s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
        public bool IsPlaying(string name) { var s = this[name]; return s != null && s.enabled; }
        public void Rewind() { foreach (var s in states) s.time = 0f; }

        internal void Step(float dt)
        {
            foreach (var s in states)
            {
                if (!s.enabled) continue;
                s.time += dt * s.speed;
                var wrap = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
                if (wrap == WrapMode.Loop || wrap == WrapMode.PingPong || wrap == WrapMode.ClampForever) continue;
                if (s.length <= 0f || s.time >= s.length) { s.enabled = false; s.time = 0f; }
            }
        }
    }

    internal static class AnimationWorld
    {
        // Once per frame, after Update and before LateUpdate (as Unity runs its animation and audio systems).
        internal static void Update()
        {
            float dt = Time.deltaTime, real = Time.unscaledDeltaTime;
            foreach (var a in Object.FindObjectsOfType<Animator>()) if (a && a.isActiveAndEnabled) a.Update(dt);
            foreach (var a in Object.FindObjectsOfType<Animation>()) if (a && a.isActiveAndEnabled) a.Step(dt);
            foreach (var s in Object.FindObjectsOfType<AudioSource>()) if (s && s.isActiveAndEnabled) s.Step(real);
            foreach (var v in Object.FindObjectsOfType<Video.VideoPlayer>()) if (v && v.isActiveAndEnabled) v.Step(real);
            foreach (var p in Object.FindObjectsOfType<ParticleSystem>()) if (p) p.Step(dt);
        }
    }
}
