// Stand-in for Unity's audio: sources keep their settings and play state (timed by the clip length); no sound is made.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public sealed class AudioClip : Object
    {
        public AudioClip() { name = ""; }
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public bool preloadAudioData { get; set; } = true;
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
        public bool LoadAudioData() { return true; }
    }

    public class AudioBehaviour : Behaviour { }

    public sealed class AudioListener : AudioBehaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
        public float lowpassResonanceQ { get; set; } = 1f;
    }

    public sealed class AudioSource : AudioBehaviour
    {
        float vol = 1f, pit = 1f, delay, oneShot;
        bool playing, paused;

        public AudioClip clip { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
        public float pitch { get { return pit; } set { pit = Mathf.Clamp(value, -3f, 3f); } }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public float spread { get; set; }
        public float panStereo { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public float time { get; set; }
        public int timeSamples { get { return clip != null ? (int)(time * clip.frequency) : 0; } set { time = clip != null && clip.frequency > 0 ? (float)value / clip.frequency : 0f; } }
        public bool isPlaying { get { return (playing && !paused) || oneShot > 0f; } }
        public bool isVirtual { get { return false; } }

        public void Play() { PlayDelayed(0f); }
        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            playing = true; paused = false; time = 0f; this.delay = Mathf.Max(0f, delay);
        }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) oneShot = Mathf.Max(oneShot, clip.length / Mathf.Max(Mathf.Abs(pit), 0.01f));
        }
        public void Stop() { playing = paused = false; time = 0f; oneShot = 0f; }
        public void Pause() { if (playing) paused = true; }
        public void UnPause() { paused = false; }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }

        // Real time, at the source's pitch; a clip that does not loop ends after its length.
        internal void Step(float dt)
        {
            if (AudioListener.pause && !ignoreListenerPause) return;
            if (oneShot > 0f) oneShot -= dt;
            if (!playing || paused) return;
            if (delay > 0f) { delay -= dt; if (delay > 0f) return; dt = -delay; delay = 0f; }
            time += dt * Mathf.Abs(pit);
            float len = clip != null ? clip.length : 0f;
            if (time < len) return;
            if (loop && len > 0f) time %= len;
            else { playing = false; time = 0f; }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public AudioMixer() { name = ""; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
        public bool ClearFloat(string name) { return values.Remove(name); }
    }

    public class AudioMixerGroup : Object
    {
        AudioMixer mixer;
        public AudioMixerGroup() { name = ""; }
        public AudioMixer audioMixer { get { return mixer ?? (mixer = new AudioMixer()); } set { mixer = value; } }
    }
}
