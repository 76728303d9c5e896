// Stand-in for the FMOD Studio Unity integration (FMODUnity, FMOD.Studio): emitters and VCAs keep what they are told, nothing is played.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
    public enum RESULT { OK = 0, ERR_INVALID_HANDLE = 30, ERR_EVENT_NOTFOUND = 74 }
}

namespace FMOD.Studio
{
    // A VCA from the master bank: any "vca:/..." path is valid; the volume is kept per path.
    public struct VCA
    {
        private static readonly Dictionary<string, float> s_Volumes = new Dictionary<string, float>();
        private readonly string m_Path;
        internal VCA(string path) { m_Path = path; }

        public bool isValid() => m_Path != null && m_Path.StartsWith("vca:/") && m_Path.Length > 5;

        public RESULT setVolume(float volume)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            s_Volumes[m_Path] = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume, out float finalvolume)
        {
            volume = finalvolume = 0f;
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            if (!s_Volumes.TryGetValue(m_Path, out volume)) volume = 1f;
            finalvolume = volume;
            return RESULT.OK;
        }

        public RESULT getPath(out string path) { path = m_Path; return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE; }
    }
}

namespace FMODUnity
{
    public enum EmitterGameEvent
    {
        None, ObjectStart, ObjectDestroy, TriggerEnter, TriggerExit, TriggerEnter2D, TriggerExit2D,
        CollisionEnter, CollisionExit, CollisionEnter2D, CollisionExit2D, ObjectEnable, ObjectDisable
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : PropertyAttribute { }

    [Serializable]
    public class ParamRef
    {
        public string Name;
        public float Value;
    }

    public static class RuntimeManager
    {
        public static FMOD.Studio.VCA GetVCA(string path) => new FMOD.Studio.VCA(path);
    }

    // Plays nothing: IsPlaying() is true from Play() (with an event set) until Stop(); parameters are kept in Params.
    public class StudioEventEmitter : MonoBehaviour
    {
        [EventRef] public string Event = "";
        public EmitterGameEvent PlayEvent = EmitterGameEvent.None;
        public EmitterGameEvent StopEvent = EmitterGameEvent.None;
        public bool AllowFadeout = true;
        public bool TriggerOnce;
        public bool Preload;
        public ParamRef[] Params = new ParamRef[0];
        public bool OverrideAttenuation;
        public float OverrideMinDistance = -1f;
        public float OverrideMaxDistance = -1f;

        private bool m_Playing, m_HasTriggered;

        // Added by the project: switch the emitter to another event path.
        public void SetEvent(string path)
        {
            if (Event == path) return;
            Stop();
            Event = path;
        }

        // Added by the project: override the 3D attenuation with (min, max) distances.
        public void SetAttenuation(Vector2 minMax)
        {
            OverrideAttenuation = true;
            OverrideMinDistance = minMax.x;
            OverrideMaxDistance = minMax.y;
        }

        public void Play()
        {
            if (string.IsNullOrEmpty(Event) || (TriggerOnce && m_HasTriggered)) return;
            m_HasTriggered = true;
            m_Playing = true;
        }

        public void Stop() => m_Playing = false;

        public bool IsPlaying() => m_Playing;

        public void SetParameter(string name, float value)
        {
            foreach (var p in Params)
                if (p.Name == name) { p.Value = value; return; }
            Array.Resize(ref Params, Params.Length + 1);
            Params[Params.Length - 1] = new ParamRef { Name = name, Value = value };
        }

        private void HandleGameEvent(EmitterGameEvent gameEvent)
        {
            if (PlayEvent == gameEvent) Play();
            if (StopEvent == gameEvent) Stop();
        }

        private void Start() => HandleGameEvent(EmitterGameEvent.ObjectStart);
        private void OnEnable() => HandleGameEvent(EmitterGameEvent.ObjectEnable);
        private void OnDisable() => HandleGameEvent(EmitterGameEvent.ObjectDisable);
        private void OnDestroy() { HandleGameEvent(EmitterGameEvent.ObjectDestroy); Stop(); }
    }
}
