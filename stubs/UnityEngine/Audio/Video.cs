// Stand-in for Unity's VideoPlayer: keeps its settings and play time; a local file that is missing raises errorReceived. Nothing is decoded.
using System;
using System.IO;

namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }
    public enum VideoSource { VideoClip = 0, Url = 1 }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public event ErrorEventHandler errorReceived;
        public event EventHandler prepareCompleted;

        string urlValue;
        public string url { get { return urlValue; } set { urlValue = value; isPrepared = false; } }
        public VideoSource source { get; set; }
        public bool isLooping { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool waitForFirstFrame { get; set; } = true;
        public bool skipOnDrop { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public RenderTexture targetTexture { get; set; }
        public Camera targetCamera { get; set; }
        public VideoRenderMode renderMode { get; set; } = VideoRenderMode.CameraFarPlane;
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public bool isPrepared { get; private set; }
        public double time { get; set; }
        public long frame { get { return (long)(time * 30.0); } }

        bool Openable()
        {
            if (string.IsNullOrEmpty(url)) return false;
            if (url.StartsWith("http://") || url.StartsWith("https://")) return true;
            var path = url.StartsWith("file://") ? url.Substring(7) : url;
            return File.Exists(path);
        }

        public void Prepare()
        {
            if (isPrepared) return;
            if (!Openable()) { errorReceived?.Invoke(this, "Cannot read file."); return; }
            isPrepared = true;
            prepareCompleted?.Invoke(this);
        }
        public void Play()
        {
            Prepare();
            if (!isPrepared) return;
            isPlaying = true; isPaused = false;
        }
        public void Pause() { if (isPlaying) { isPlaying = false; isPaused = true; } }
        public void Stop() { isPlaying = isPaused = isPrepared = false; time = 0; }

        internal void Step(float dt)
        {
            if (isPlaying) time += dt * playbackSpeed;
        }
    }
}
