// Stand-in for Unity's Screen, Cursor, SystemInfo and QualitySettings: a 1920x1080 desktop; values are kept as set.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }
    public enum ShadowQuality { Disable = 0, HardOnly = 1, All = 2 }
    public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }
    public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }


    public static class Screen
    {
        private static readonly Resolution[] s_Resolutions = new[] { (1280, 720), (1366, 768), (1600, 900), (1920, 1080) }
            .Select(r => new Resolution { width = r.Item1, height = r.Item2, refreshRate = 60 }).ToArray();
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static float dpi => 96f;
        public static Resolution[] resolutions => (Resolution[])s_Resolutions.Clone();
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen, 0);
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            if (width <= 0 || height <= 0) return;
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public static class SystemInfo
    {
        public static int systemMemorySize => 16384;
        public static int processorCount => Environment.ProcessorCount;
        public static int graphicsMemorySize => 4096;
        public static int graphicsShaderLevel => 50;
        public static string graphicsDeviceVendor => "Stand-in";
        public static string graphicsDeviceName => "Stand-in graphics device";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string deviceUniqueIdentifier => "00000000000000000000000000000000";
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
    }

    public static class QualitySettings
    {
        private struct Level
        {
            public int pixelLights, cascades, aa, tex, budget, vsync; public ShadowQuality shadows; public ShadowResolution res;
            public float dist, lod; public AnisotropicFiltering aniso; public bool soft, probes;
        }
        private static readonly Level[] s_Levels =
        {
            new Level { pixelLights = 0, shadows = ShadowQuality.Disable, res = ShadowResolution.Low, dist = 15, cascades = 1, aa = 0, aniso = AnisotropicFiltering.Disable, tex = 1, lod = 0.3f, vsync = 0, budget = 4 },
            new Level { pixelLights = 0, shadows = ShadowQuality.Disable, res = ShadowResolution.Low, dist = 20, cascades = 1, aa = 0, aniso = AnisotropicFiltering.Disable, tex = 0, lod = 0.4f, vsync = 0, budget = 16 },
            new Level { pixelLights = 1, shadows = ShadowQuality.HardOnly, res = ShadowResolution.Low, dist = 20, cascades = 1, aa = 0, aniso = AnisotropicFiltering.Enable, tex = 0, lod = 0.7f, vsync = 1, budget = 64 },
            new Level { pixelLights = 2, shadows = ShadowQuality.All, res = ShadowResolution.Medium, dist = 40, cascades = 2, aa = 0, aniso = AnisotropicFiltering.Enable, tex = 0, lod = 1f, vsync = 1, budget = 256, probes = true },
            new Level { pixelLights = 3, shadows = ShadowQuality.All, res = ShadowResolution.High, dist = 70, cascades = 2, aa = 2, aniso = AnisotropicFiltering.ForceEnable, tex = 0, lod = 1.5f, vsync = 1, budget = 1024, soft = true, probes = true },
            new Level { pixelLights = 4, shadows = ShadowQuality.All, res = ShadowResolution.VeryHigh, dist = 150, cascades = 4, aa = 2, aniso = AnisotropicFiltering.ForceEnable, tex = 0, lod = 2f, vsync = 1, budget = 4096, soft = true, probes = true },
        };
        private static int s_Level = -1;

        public static string[] names => new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static int pixelLightCount { get; set; }
        public static ShadowQuality shadows { get; set; }
        public static ShadowResolution shadowResolution { get; set; }
        public static float shadowDistance { get; set; }
        public static int shadowCascades { get; set; }
        public static int antiAliasing { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; }
        public static int masterTextureLimit { get; set; }
        public static float lodBias { get; set; }
        public static int vSyncCount { get; set; }
        public static bool softParticles { get; set; }
        public static bool realtimeReflectionProbes { get; set; }
        public static int particleRaycastBudget { get; set; }

        static QualitySettings() => SetQualityLevel(s_Levels.Length - 1, true);

        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            index = Mathf.Clamp(index, 0, s_Levels.Length - 1);
            Level l = s_Levels[index];
            s_Level = index;
            pixelLightCount = l.pixelLights; shadows = l.shadows; shadowResolution = l.res; shadowDistance = l.dist; shadowCascades = l.cascades;
            antiAliasing = l.aa; anisotropicFiltering = l.aniso; masterTextureLimit = l.tex; lodBias = l.lod; vSyncCount = l.vsync;
            particleRaycastBudget = l.budget; softParticles = l.soft; realtimeReflectionProbes = l.probes;
        }
    }
}
