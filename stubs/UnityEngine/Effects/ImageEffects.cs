// Stand-in for Unity Standard Assets image effects and Post-processing Stack v1: plain components keeping their settings; no rendering.
using System;

namespace UnityStandardAssets.ImageEffects
{
    using UnityEngine;

    public enum AAMode { FXAA2 = 0, FXAA3Console = 1, FXAA1PresetA = 2, FXAA1PresetB = 3, NFAA = 4, SSAA = 5, DLAA = 6 }

    public class PostEffectsBase : MonoBehaviour { }

    public class Blur : MonoBehaviour
    {
        public int iterations = 3;
        public float blurSpread = 0.6f;
        public Shader blurShader;
    }

    public class SunShafts : PostEffectsBase
    {
        public Transform sunTransform;
        public Color sunColor = Color.white;
        public Color sunThreshold = new Color(0.87f, 0.74f, 0.65f);
        public float sunShaftBlurRadius = 2.5f;
        public float sunShaftIntensity = 1.15f;
        public float maxRadius = 0.75f;
        public int radialBlurIterations = 2;
        public bool useDepthTexture = true;
    }

    public class Tonemapping : PostEffectsBase
    {
        public enum TonemapperType { SimpleReinhard, UserCurve, Hable, Photographic, OptimizedHejiDawson, AdaptiveReinhard, AdaptiveReinhardAutoWhite }
        public TonemapperType type = TonemapperType.Photographic;
        public float middleGrey = 0.4f;
        public float white = 2f;
        public float exposureAdjustment = 1.5f;
        public float adaptionSpeed = 1.5f;
    }

    public class Bloom : PostEffectsBase
    {
        public float bloomIntensity = 0.5f;
        public float bloomThreshold = 0.5f;
        public Color bloomThresholdColor = Color.white;
        public float sepBlurSpread = 2.5f;
        public int bloomBlurIterations = 2;
    }

    public class DepthOfField : PostEffectsBase
    {
        public float focalLength = 10f;
        public float focalSize = 0.05f;
        public float aperture = 0.5f;
        public Transform focalTransform;
        public float maxBlurSize = 2f;
    }

    public class Antialiasing : PostEffectsBase
    {
        public AAMode mode = AAMode.FXAA3Console;
    }

    public class ColorCorrectionCurves : PostEffectsBase
    {
        public AnimationCurve redChannel = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        public AnimationCurve greenChannel = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        public AnimationCurve blueChannel = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        public float saturation = 1f;
    }

    public class VignetteAndChromaticAberration : PostEffectsBase
    {
        public float intensity = 0.036f;
        public float chromaticAberration = 0.2f;
        public float blur;
        public float blurSpread = 0.75f;
    }
}

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public abstract class PostProcessingModel
    {
        [SerializeField] bool m_Enabled;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    [Serializable]
    public class AntialiasingModel : PostProcessingModel
    {
        public enum Method { Fxaa, Taa }
        public enum FxaaPreset { ExtremePerformance, Performance, Default, Quality, ExtremeQuality }
        [Serializable] public struct FxaaSettings { public FxaaPreset preset; }
        [Serializable] public struct TaaSettings { public float jitterSpread, sharpen, stationaryBlending, motionBlending; }
        [Serializable] public struct Settings { public Method method; public FxaaSettings fxaaSettings; public TaaSettings taaSettings; }
        [SerializeField] Settings m_Settings = new Settings { method = Method.Fxaa, fxaaSettings = new FxaaSettings { preset = FxaaPreset.Default } };
        public Settings settings { get { return m_Settings; } set { m_Settings = value; } }
    }

    [Serializable]
    public class AmbientOcclusionModel : PostProcessingModel { }

    public class PostProcessingProfile : ScriptableObject
    {
        public AntialiasingModel antialiasing = new AntialiasingModel();
        public AmbientOcclusionModel ambientOcclusion = new AmbientOcclusionModel();
    }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}

namespace UnityEngine.Assertions
{
    using System.Diagnostics;

    // Unity strips these calls from player builds (UNITY_ASSERTIONS is only defined in the editor and development builds).
    public static class Assert
    {
        public static bool raiseExceptions = false;
        [Conditional("UNITY_ASSERTIONS")] public static void IsTrue(bool condition, string message = null) { if (!condition) Fail(message ?? "Value was False"); }
        [Conditional("UNITY_ASSERTIONS")] public static void IsFalse(bool condition, string message = null) { if (condition) Fail(message ?? "Value was True"); }
        [Conditional("UNITY_ASSERTIONS")] public static void IsNotNull(object value, string message = null) { if (value == null || (value is Object o && !o)) Fail(message ?? "Value was Null"); }
        [Conditional("UNITY_ASSERTIONS")] public static void IsNull(object value, string message = null) { if (!(value == null || (value is Object o && !o))) Fail(message ?? "Value was not Null"); }
        [Conditional("UNITY_ASSERTIONS")] public static void AreEqual<T>(T expected, T actual, string message = null) { if (!Equals(expected, actual)) Fail(message ?? "Values are not equal: " + expected + " != " + actual); }
        [Conditional("UNITY_ASSERTIONS")] public static void AreNotEqual<T>(T expected, T actual, string message = null) { if (Equals(expected, actual)) Fail(message ?? "Values are equal: " + actual); }
        static void Fail(string message)
        {
            if (raiseExceptions) throw new AssertionException("Assertion failed", message);
            UnityEngine.Debug.LogError("Assertion failed. " + message);
        }
    }

    public class AssertionException : System.Exception
    {
        public AssertionException(string message, string userMessage) : base(message + " " + userMessage) { }
    }
}

namespace UnityEngine.Assertions.Must
{
    using System.Diagnostics;

    public static class MustExtensions
    {
        [Conditional("UNITY_ASSERTIONS")] public static void MustBeTrue(this bool value, string message = null) { Assert.IsTrue(value, message); }
        [Conditional("UNITY_ASSERTIONS")] public static void MustBeFalse(this bool value, string message = null) { Assert.IsFalse(value, message); }
    }
}

// UnityEngine.AI is only imported (Trailer); an internal type makes the namespace exist.
namespace UnityEngine.AI
{
    internal static class NavMeshNamespace { }
}
