/*
 * Runs a day/night cycle. Each frame it advances a seconds counter and a 24-hour in-game clock,
 * turns the counter into fractions of the day, and uses those fractions to read animation curves
 * and gradients that drive the skybox material, the sun and moon lights, ambient light and fog
 * through RenderSettings. The weather reported by the AtmosGator on the same object picks clear or
 * overcast variants of each value. Awake scales the world geometry and sets up components. Start
 * converts day fractions to seconds and calls SetEnvStartSettings to jump every accumulator to the
 * start hour, after which Update advances them frame by frame. TimeHookUp zeroes the accumulators
 * and repeats that jump for another hour.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using System.Collections.Generic;

using Rewired;

using Ionic.Zip;
using Ionic.Zlib;

using System;

using System.Xml;
using System.Xml.Serialization;


/// <summary>
/// The component expects children named "Geo" (renamed to GameWorldName and holding "SOP", "Sky"
/// and "Ground"), "StarsGator", "EGLandScape", "EGGUI" and "FPSHUD", and an AtmosGator and an
/// AmbienceAudioGator on the same GameObject. Transform.Find and GetComponent results for these are
/// used without null checks, so a missing piece throws during Awake.
/// </summary>
[System.Serializable]
public class EnvironmentGator : MonoBehaviour
{

    //Build Variables.
    public static string VersionNumber = "1.0.3.2";
    public static string AssetFolder = "EnvironmentGator";

    //UI
    public static bool UseCustomEditor = true;
    public bool DarkSkin = true;

    public string PresetName;

    /// <summary>
    /// Environment Gator class is the heart of EG(Engine). Manages the time, the planet, the celestial bodies, the environment features(skybox, lights, fog, etc),
    /// handles the main components of the asset and out of each other, has and instance of @AtmosGator which is its main pair class.   
    /// </summary>
    
    //Handlers
    public bool EnvGatIsReady = true;
  
    /// <summary>
    /// When true, TimeGenerator runs the timed-event checks and ToD raises the phase-change event.
    /// SetUpComponents forces it on in DemoMode and in the Build state, and initializes
    /// EGEventsManager only while it is set. The new-day event in GetDayInPercentage fires
    /// regardless of this flag.
    /// </summary>
    public bool EventsManagerOn = true;
    //Events At Time-TEV;



    /// <summary>
    /// Enum with names for days of week.
    /// </summary>
    public enum Days
    {
        Sunday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday
    }
    /// <summary>
    /// The day fields are compared with Today only when the matching repeat mode is SingleDay; in
    /// EveryDay mode they are ignored.
    /// </summary>
    public Days TEV_1_Day;
    public Days TEV_2_Day;

    
    public enum TEVRepeatModes
    {
        SingleDay,
        EveryDay
    }

    public TEVRepeatModes TEV_1_repm = TEVRepeatModes.EveryDay;
    public TEVRepeatModes TEV_2_repm = TEVRepeatModes.EveryDay;
    /// <summary>
    /// x is the hour, compared with the whole part of _inGameClockHour, and y is the minute
    /// threshold. The event fires on the first frame inside that hour whose minute count has
    /// reached y. For example, (6, 30) fires once the clock is between 6:30 and 7:00.
    /// </summary>
    public Vector2 TEV_1_hh_mins;
    public Vector2 TEV_2_hh_mins;
    public bool TEV_1_IsActive;
    /// <summary>
    /// Latch that stops an event from firing every frame once its time is reached.
    /// ResetTimedEventsBools clears both latches in Start and at each in-game midnight, so each
    /// event fires at most once per in-game day.
    /// </summary>
    bool tev_1_isCalled;
    public bool TEV_2_IsActive;
    bool tev_2_isCalled;

    /// <summary>
    /// Main world switches.
    /// </summary>
    public enum EGStates
    {
        Dev,
        Build
    }
    /// <summary>
    /// Dev turns on the debug GUI and the warning logs scattered through the class. Build turns the
    /// GUI off and forces EventsManagerOn, unless DemoMode overrides both in SetUpComponents.
    /// </summary>
    public EGStates EGState;

    /// <summary>
    /// Phases of the day.
    /// </summary>
    public enum TimeOfDay
    {
        /// <summary>
        /// Idle is set by TimeHookUp before the phase is worked out again. ToD also sets it when
        /// _timeOfDay falls outside every phase range on a normal frame.
        /// </summary>
        Idle,
        SunRise,
        Morning,
        AfterNoon,
        SunSet,
        Evening,
        Night
    }

    public bool GodModeOn;

    Transform myTransform;
    public string GameWorldName = string.Empty;



    public bool DemoMode;
    #region EngineCoreSetUp_Variables

    //private Entities related
    private Transform sunPivot;
    private InitPlanet worldScript;


    //Sky atmosphere HDR handling.
    public AnimationCurve HDRCurve;
    public float HDROvcAtt = 0.1f;
    /// <summary>
    /// Overcast exposure offset actually applied. In the per-frame path of SkyBoxHdr it eases
    /// toward HDROvcAtt in non-clear weather and back toward 0 in clear weather, so exposure dims
    /// gradually instead of jumping.
    /// </summary>
    private float finalHDROvcAtt;
    public AnimationCurve AtmosThickness;
    /// <summary>
    /// Day fraction for the HDR and atmosphere-thickness curves. It is tracked apart from the other
    /// ramp modifiers but advances at the same rate of 1 / DayCycleInSeconds per second.
    /// </summary>
    float scatteringCurveRampSteps;
    float scatteringCurveRampModifier;


    /// <summary>
    /// SetUpGeo sets WorldPositionOffset to half of WorldRadius, after raising WorldRadius to at
    /// least 100. DistanceGroundAtmos is then measured from the scaled "Sky" child.
    /// </summary>
    public float WorldPositionOffset;
    public float WorldRadius = 1;
    public float SkyScale = 1.025f;
    public float DistanceGroundAtmos;

    /// <summary>
    /// Awake always replaces this array with five fixed speeds and applies the last one (1), so
    /// values set in the Inspector are discarded.
    /// </summary>
    public float[] SkyBoxHdrSpeeds;
    private float skyBoxHdrAppliedSpeed;

    /// <summary>
    /// Vertical sun-pivot offset in the range -1 to 1. SetUpGeo multiplies it by
    /// WorldPositionOffset, so 0.5 with a radius of 100 lifts the pivot 25 units.
    /// </summary>
    float sunPivotToSeason;
    public float SunArc;

    /// <summary>
    /// Only element 0 gets the CameraFade handling. If the list is empty, SetUpComponents adds
    /// Camera.main.
    /// </summary>
    public List<Camera> Cameras;
    public bool CameraFadeOn = true;


    //Public only for debugging;
    public TimeOfDay _tod;
    public TimeOfDay _last_tod;
    /// <summary>
    /// Seconds elapsed in the current day cycle. TimeGenerator wraps it back below
    /// _dayCycleInSeconds. Every reset path uses it to rebuild the ramp modifiers, and ToD compares
    /// it with the phase boundaries.
    /// </summary>
    private float _timeOfDay;

    string _timeMultiplier = null;

    private bool timeIsAccelerated;
    //--TimeClockStuff--
    // Constants - not to be changed.
    const float SECOND = 1f;
    /// <summary>
    /// MINUTE does two jobs: it turns DayCycleInMinutes into seconds in Start, and it is the 60
    /// subtracted when the in-game minute counter wraps.
    /// </summary>
    const float MINUTE = SECOND * 60f;
    const float HOUR = MINUTE * 60f;
    const float DAY = HOUR * 24f;
    const float WEEK = DAY * 7f;
    const float MONTH = DAY * 28f;
    const float DEGREES_PER_SECOND = 360f / DAY;

    /// <summary>
    /// Set in Start from _seasonalHourCorrection. shcInSeconds is that many in-game hours expressed
    /// in real seconds, and shcInCents is the same value divided by 100. SetCycleFixes adds or
    /// subtracts shcInCents from the phase fractions.
    /// </summary>
    float shcInSeconds;
    float shcInCents;
    float shcInSecApplied;
    float shcInCentApplied;

    public enum OnSceneLoadOptions
    {
        Enabled, Disabled
    }
    public OnSceneLoadOptions SceneLoadOption = OnSceneLoadOptions.Disabled;
    /// <summary>
    /// shcResetTime is set in Start to six in-game hours expressed in real seconds.
    /// </summary>
    float shcResetTimer;
    float shcResetTime;
    
    //--Session time controls--
    // DayTime is a twelve hour clock that starts at midnight.

    float inGameClockHourTick = 0.0f; // How much to increment at each clock cycle.
    /// <summary>
    /// Hours past midnight as a float in the range 0 to 24, advanced by inGameClockHourTick per
    /// real second.
    /// </summary>
    float _inGameClockHour = 0f; // The number of hours past midnight.

    float _inGameClockMinutesTick = 0.0f; // As _inGameClockHour - will take care of resetting this value.
    /// <summary>
    /// Minutes are counted by their own accumulator and wrap at 60. SetEnvStartSettings sets only
    /// the hour, so minutes keep counting from where they were.
    /// </summary>
    float _inGameClockMinutes = 0f; // The number of minutes past zero is `Now`.

    /// <summary>
    /// Whole percent of the day cycle, from 0 to 100, rounded in GetDayInPercentage.
    /// </summary>
    float _dayInPercentage = 0f;

    int _daysCount = 0;

    public float DayInPercentage
    {
        get { return _dayInPercentage; }
    }

    public Days Today; //DayCurrent
    float _dayCycleInSeconds;
    /// <summary>
    /// Read once in Start to compute _dayCycleInSeconds. Changing it later has no effect on the
    /// running cycle.
    /// </summary>
    public float DayCycleInMinutes = 1f;

    /// <summary>
    /// _dayCycleInSeconds is adjusted via Inspector but only in multiples(60s). When its time to start the cycle its transformed in seconds.
    /// DayCycleInSeconds return _dayCycleInSeconds.
    /// </summary>
    public float DayCycleInSeconds
    {
        get { return _dayCycleInSeconds; }
    }


    #endregion

    #region Get/Set_Public_Acessor
    /// <summary>
    /// Start hour in the range 0 to 24, consumed by SetEnvStartSettings in Start. Values above 24
    /// are clamped to 24. When scene loading is enabled and a SceneLoadManager exists,
    /// SetUpComponents overwrites it with the stored hour.
    /// </summary>
    public float _StartAt
    {
        get
        {
            return _startAt;
        }

        set
        {
            _startAt = value;
        }
    }

    public float _TimeOfDay
    {
        get { return _timeOfDay; }
    }

    public float _InGameClockHour
    {
        get { return _inGameClockHour; }
    }

    public float _InGameClockMinutes
    {
        get { return _inGameClockMinutes; }
    }

    public string _TimeMultiplier
    {
        get { return _timeMultiplier; }
    }

    /// <summary>
    /// After Start these four values hold seconds into the cycle, not fractions.
    /// SeasonalCorrections recomputes them on every Update, so a value written through these
    /// setters lasts only until the next frame.
    /// </summary>
    public float _SunRise
    {
        get
        {
            return SunRise;
        }

        set
        {
            SunRise = value;
        }
    }

    public float _SunSet
    {
        get
        {
            return SunSet;
        }

        set
        {
            SunSet = value;
        }
    }

    public float _EveningStart
    {
        get
        {
            return EveningStart;
        }

        set
        {
            EveningStart = value;
        }
    }

    public float _MidMorningStart
    {
        get
        {
            return MidMorningStart;
        }

        set
        {
            MidMorningStart = value;
        }
    }

    /// <summary>
    /// The phase lengths are computed once in Start, from the Inspector fractions multiplied by the
    /// cycle length, before SetCycleFixes replaces the boundaries.
    /// </summary>
    public float _SunSetLenght
    {
        get { return sunSetLenght; }
    }

    public float _SunRiseLenght
    {
        get { return sunRiseLenght; }
    }

    public int _DaysCount
    {
        get { return _daysCount; }
    }

    public string _DayCurrent
    {
        get { return Today.ToString(); }
    }

    /// <summary>
    /// Hour that TimeHookUp jumps to. It goes through the same clamp as the start hour.
    /// </summary>
    public float _HookTimeAt
    {
        get
        {
            return HookTimeAt;
        }

        set
        {
            HookTimeAt = value;
        }
    }

    public float ShcInSeconds
    {
        get { return shcInSeconds; }
    }

    public float SeasonalHourCorrection
    {
        get { return _seasonalHourCorrection; }
    }

    /// <summary>
    /// Returns a sampled colour only after InitCMColorGrabber has initialized the grabber for the
    /// static or cube-map blend modes. In Procedural and Blend6x6 the grabber is never initialized,
    /// so this returns white.
    /// </summary>
    public Color CubeMapColorOut
    {
        get
        {
            if (cubeMapColorGrabber != null && cubeMapColorGrabber.Initialized)
            {
                return cubeMapColorGrabber.PickColorAtSpot();
            }
            else
            {
                return Color.white;
            }
        }

    }

    #endregion




    //Setting Enabled = false effectively stop the time from running. 
    //Setting Enabled = true effectively resume time from where it stop.

    float _seasonalHourCorrection = 2f;




    #region TODRELATED
    /// <summary>
    /// Half the cycle, in seconds. It is the boundary between Morning and AfterNoon and is never
    /// shifted by season.
    /// </summary>
    float noonTime;
    float sunRiseLenght;
    float morningLenght;
    float afterNoonLenght;
    float sunSetLenght;
    float eveningLenght;
    [HideInInspector]
    public float _startAt;
    #endregion
    #region FreezeScriptsControls
    public bool FreezeSatellites;
    public bool FreezeSkyGradient;
    public bool FreezeGlobalIllumination;
    public bool FreezeSkyBox;
    public bool FreezeCloudsGradient;
    public bool FreezeFog;
    public bool FreezeSkyBoxHdr;
    #endregion
    /// <summary>
    /// The Inspector sets these as fractions of the day from 0 to 1. HookTimeAt is an hour from 0
    /// to 24.
    /// </summary>
    public float HookTimeAt;
    public float SunRise;
    public float SunSet;
    public float EveningStart;
    public float MidMorningStart;

    #region ScriptableShitRelated
    /// <summary>
    /// Smooth time passed to SmoothDamp for the sun and moon light intensities in AdjustLighting.
    /// Larger values make intensity changes slower.
    /// </summary>
    public float DirLightsSpeed = 0.5f;

    float timeRampStepsUniversal;
    /// <summary>
    /// Day fraction from 0 to 1 that feeds the skybox blend curves. Frames add deltaTime /
    /// DayCycleInSeconds, and it wraps by subtracting 1.
    /// </summary>
    public float TimeRampModifierUniversal;

    #region DirLights Stuff.

    public Transform[] Satellites;
    /// <summary>
    /// Parallel to Satellites by index. Start fills it, adding a Satellite component where one is
    /// missing.
    /// </summary>
    Satellite[] _satScripts;
    float _sunDegreeRotation;
    float _moonDegreeRotation;

    #endregion
    #region Sun Lights
    public Gradient DirLightsGradient;
    /// <summary>
    /// Set to the sun's gradient colour each frame so other effects can read it.
    /// </summary>
    public Color DirLightColor_Output;
    public Color MoonLightColor;
    public AnimationCurve SunLightCurve;
    public AnimationCurve SatLightCurve;
    /// <summary>
    /// Subtracted from both the sun and the moon curve intensities before they are clamped at 0.
    /// For example, a curve value of 1.2 with a dim of 0.5 gives 0.7, and a value of 0.3 gives 0.
    /// </summary>
    public float DirLightsCurrentDim;

    float sunLightGCRampModifier;
    float sunLightGCRampSteps;
    float sunLightIntensityRefSpeed;
    float satlLightIntensityRefSpeed;

    /// <summary>
    /// Flare brightness by weather: Max when clear, Mid when partly cloudy, Min otherwise.
    /// AdjustLighting adds 0.3 in the last 20 seconds before sunset.
    /// </summary>
    public float FlareIntensityMax = 1f;
    public float FlareIntensityMid = 0.5f;
    public float FlareIntensityMin = 0.1f;
    float sunFlareIntensityRefSpeed;
    public float FlareInOutTime = 0.05f;


    
    #endregion

    #region Ambient Light Stuff
    

    public AnimationCurve AmbLightSkyIntCurve;
    float ambLightIntensityNow;
    float ambLightRefSpeedIntensity;

    public Gradient SkyGradient;
    public Gradient EquatorGradient;
    public Gradient GroundGradient;
    Color EquatorGradientColNow;
    Color finalEquatorColor;
    float ambLightRampModifier;
    float ambLightGradientRampSteps;
    float ambLightRefSpeedRed;
    float ambLightRefSpeedGreen;
    float ambLightRefSpeedBlue;
    /// <summary>
    /// Runs the cloud-shadow cycle in AdjustLighting while the weather is not clear. It resets to 0
    /// after twice AmbLightCloudsShadowsTime.
    /// </summary>
    public float AmbLightCloudsShadowsTimer;

    public bool AmbLightUseGradient = true;
    public bool AmbLightDynIntensity = true;

    #endregion

    public enum AmbientLightModes
    {
        Custom,
        Color,
        Skybox,
        Trilight
    }

    public AmbientLightModes AmbientLightMode = AmbientLightModes.Skybox;
    public float AmbientLightSpeed = 1f;
    /// <summary>
    /// Percentage, from 0 to 100, taken off the ambient colour and intensity in non-clear weather.
    /// The default of 50 halves them. The cloud-shadow cycle raises and lowers it at runtime and
    /// clamps it, so the Inspector value is only its starting point.
    /// </summary>
    public float AmbLightAttenuator = 50f;
    public bool AmbLightCloudsShadows = true;
    public float AmbLightCloudsShadowsTime = 20f;
    public float AmbLightCloudsSpeed = 12f;

    #region Sky

    //Export for debugging only.
    public Material[] SkyBoxMaterials;

    public enum SkyBoxModes
    {
        Blend2CubeMaps, Blend3CubeMaps, Blend6x6, Procedural, StaticCubeMap, Static6x6
    }

    public SkyBoxModes SkyBoxMode = SkyBoxModes.Procedural;
    public AnimationCurve SkyboxBlendAB;
    public AnimationCurve SkyboxBlendC;
    public bool BlendCbyWeather;
    public float BlendCClear;
    public float BlendCOvc = 0.8f;
    public float BlendCPartlyC = 0.5f;
    public float SkyBoxOvcMixSpd = 0.05f;
    /// <summary>
    /// Blend targets used by MegaSwitchThing. It moves skyBoxBlendValue by SkyBoxOvcMixSpd per
    /// second and snaps it to 0 or 1 when a texture swap completes.
    /// </summary>
    float skyBoxBlendValue = 0.5f;
    float skyBoxBlendCValue = 0.5f;
    public float MorningSkyBoxBlendMod;
    public float EveningSkyBoxBlendMod;
    public bool SkyBoxIsBlending;
    public float SBRotSpeed = 0.2f;

    public bool RotateSkyBox;
    public float StartRotation;

    #endregion
    #region Sky Gradient
    public Gradient SkyBoxGradient;
    public bool SkyUseGradients = true;

    
    Color skyGradientColNow;
    float skyGradientRampModifier;
    float skyGradientRampSteps;
    float skyBoxRefSpeedRed;
    float skyBoxRefSpeedGreen;
    float skyBoxREfSpeedBlue;
    /// <summary>
    /// Percentage taken off each sky-tint channel in non-clear weather. 10 turns a red of 0.8 into
    /// 0.72.
    /// </summary>
    public float SkyGradientDesaturate = 10f;
    public float SkyGradientDesaturateSpeed = 1f;
    public bool previewSkyGradMods;

    /// <summary>
    /// Created on first use in InitCMColorGrabber and kept across later calls, including
    /// TimeHookUp.
    /// </summary>
    CubeMapColorGrabber cubeMapColorGrabber;
    #endregion

    #region Procedural SKy
    /// <summary>
    /// _SunSize targets for the procedural skybox. Proc_SunSize picks one by phase and forces 0
    /// when the weather is neither clear nor partly cloudy.
    /// </summary>
    public float ProcSunSize_Day = 0.5f;
    public float ProcSunSize_Night = 0.25f;
    public float ProcSunSize_SunRise = 0.6f;
    public float ProcSunSize_SunSet = 0.68f;

    #endregion

    #region Fog stuff!
    [HideInInspector]
    public bool UseFog = true;
    [HideInInspector]
    public Gradient FogGradient;
    public enum FogColorModes
    {
        GrabFromCubeMap, GrabFromGradient, FixColor
    }
    public bool ShaftColorFromDirLight = true;
    public FogColorModes FogColorMode = FogColorModes.FixColor;
    public enum FogDynamics
    {
        EGFog, Free
    }
    /// <summary>
    /// EGFog drives density and distances from the weather curves each frame. Free only eases
    /// exponential density toward the last fogDensityValue and leaves linear distances alone.
    /// </summary>
    public FogDynamics fogDyn;
    public float fogSpeedModifier = 0.5f;
    float fogGradientRampModifier;
    float fogGradientRampSteps;
    float fogLinEndRefSpeed;
    float fogLinStartRefSpeed;
    float fogExpRefSpeed;
    public bool ExpFogUsesCurves = true;
    public bool ExpFogFullClear = true;
    /// <summary>
    /// Fixed exponential densities used when ExpFogUsesCurves is false: the base value in clear or
    /// partly cloudy weather, the overcast value otherwise.
    /// </summary>
    public float BaseExpFogDensity = 0.0006f; //Vanilla blueprint;
    public float OvcExpFogDensity = 0.0009f;
    /// <summary>
    /// Target exponential density. AdjustFog sets it in EGFog mode, and Free mode keeps damping
    /// toward whatever it last held.
    /// </summary>
    public float fogDensityValue;

    Color fogFinalColor = Color.black;
    
    Color fogGradientColNow;
    float fogRefSpeedRed;
    float fogRefSpeedGreen;
    float fogRefSpeedBlue;
    public float FogColorSpeed = 1f;
    public float FogDesaturate = 50f;

    /// <summary>
    /// Fog types: Use Linear only. Exponential is testing only! Scrapped but might get back in future updates.
    /// </summary>
    [HideInInspector]
    public enum FogTypes
    {
        Linear, Exp
    }
    public FogTypes FogType;
    

    public AnimationCurve FogClearDensity;
    public AnimationCurve FogOvercastDensity;
    /// <summary>
    /// The linear fog start and end targets last computed by AdjustFog, which then damps
    /// RenderSettings toward them.
    /// </summary>
    [HideInInspector]
    public float FogLinStartValue;
    [HideInInspector]
    public float FogLinEndValue;
    public AnimationCurve LFogStartClear;
    public AnimationCurve LFogEndClear;
    public AnimationCurve LFogStartOvc;
    public AnimationCurve LFogEndOvc;


    #endregion

    #region AtmosGatorRelated
    /// <summary>
    /// Holds an instance of the Weather Engine Class.
    /// </summary>
    public AtmosGator AccessAtmosGatorScript;

    /// <summary>
    /// Copied into the AtmosGator by SetUpComponents, unless a SceneLoadManager supplies the stored
    /// weather instead.
    /// </summary>
    public AtmosGator.WeatherStatuses weatherAtStart;
    public AtmosGator.WeatherStatuses forecastWeather;

    public AtmosGator.Seasons currentSeason;

    public AtmosGator.WeatherEngineTypes wexType;

    public AtmosGator.WexChangeProbabilities Variability;
    #endregion

    #region GDomeOptions


    public enum SurroundingsClouds
    {
        TheGDome, None
    }
    public SurroundingsClouds SrdCloudsMode = SurroundingsClouds.TheGDome;
    DomeGator accessGDomeScript;
    public Gradient GDomeGradient;
    public float GDomeScale = 11f;
    public float GDomeColliderRadius = 600f;
    /// <summary>
    /// Ultra Quality generates objects from the base 12 Polygons geodesic.
    /// </summary>
    public DomeGator.GDomeQualityModes GDomeQualityMode = DomeGator.GDomeQualityModes.High;
    #endregion

    #region StarFieldRelated
    public bool ActivateStarfieldGS;
    public bool StarsGatorOn;
    public bool GenerateDomeTop = true;
    public Material StarfieldGSMat; //Should be replaced with a unlit vertex colored one
    /// <summary>
    /// Fade values passed to StarsGator.SetFadeTime. KGScanAndPerform shifts them once at Start in
    /// summer or winter.
    /// </summary>
    public int StarfieldIN = 25;
    public int StarfieldOUT = 75;
    public float StarfieldGSAlphaMin;
    public float StarfieldGSAlphaMax = 1f;
    public float StarfieldGSAlphaSpeed = 50f;

    #endregion

    #region GSpheresOptions

    public Material DomeTopMat;
    public Vector3 DomeTopAlphas;
    public float DomeTopFineScale;
    public bool DomeTopHasRotation;
    public float DomeTopRotSpeed;
    public Vector3 DomeTopPosition;

    /// <summary>
    /// Layer count passed to GSpheresGator.Initialize at the end of Start.
    /// </summary>
    [HideInInspector]
    public int GSLayers;
    public Material[] GSpheresMaterials;
    public Vector3[] GSpheresAlphas;
    public Vector2[] GSpheresInOutTimes; //the core
    public Vector3[] GSpheresRotations;
    public float[] GSpheresAlphaSpeeds; //the core
    public string[] GSpheresIDs;
    public bool[] GSpheresActivateByTime;

    public bool[] GSEnableDisable;
    public bool[] GSHasRotation;
    public float[] GSRotSpeeds;
    public float[] GSFineScales;
    public bool[] GSUseFixColor; //Special shaders preset: For auroras mainly.
    public Color[] GSFixColors; //Optioned for GSP with Aurora pre-fab
    public bool[] GSMeshType; //true for sphere
    public bool[] GSHasTL;
    public Vector2[] GSTLValues;
    public Vector2[] GSPerlinValues;
    public Vector4[] GSBrightness;//Colored pegasus only
   
    //The upper AS? This must be read at GSG!!The one used for emissive color as bg
    public Gradient GSGradientOne;

    #endregion

    /// <summary>
    /// Expand it in Constructor Inspector to see options. BlackList: testing for deactivation once earth is activated. There is also EarthGator class!
    /// </summary>
    #region Environment_Gator_Keys_Manipulation_For_Seasons
    public bool LandScape; //Checks active in Earthgator.
    /// <summary>
    /// KGScanAndPerform reads gradient flags 0 to 4 and writes flag 6, and reads curve flags 0 to
    /// 3. The arrays therefore need at least 7 and 4 entries whenever the season is summer or
    /// winter.
    /// </summary>
    public bool[] KGActiveGradients;
    public bool[] KGActiveCurves;

    #endregion

    #region EditorSetUp
    public bool InEditorSetUpDone; //check it once in version M finished.

    #endregion
    #region Audio
    public bool UseAmbienceAudioGator;
    public bool EnableGui;
    public bool FpsHudOn;

    AmbienceAudioGator accessAAG;
    #endregion

    #region EGPRO

    public bool EGProFeatsAvail;
    EGPro_Features accessEGProFeats;
    public bool EGProEnabled;
    /// <summary>
    /// TimeHookUp reads entry 0 to decide whether to call ShaftsInit.
    /// </summary>
    public bool[] EGProModulesState;
    public AnimationCurve ShaftsIntensityCurve;
    public bool ShaftIntenUseCurve = true;
    public float ShaftsOvctBoost = 1f;
    public Color SunThreshold_Clear;
    public Color SunThreshold_Ovc;

    #endregion

    #endregion




    // Use this for initialization
    private void OnEnable()
    {
        //Weather Event triggers Environment refresh.
        EGEventsManager.OnWexChanged += WeatherIsChanged;
    }

    /// <summary>
    /// The order matters. The world is renamed before SetUpGeo looks it up by GameWorldName, and
    /// SetOrbitalParameters runs before SetUpGeo because the pivot height uses sunPivotToSeason.
    /// SetUpComponents comes last because it may load a stored season and rebuild the geometry.
    /// </summary>
    void Awake()
    {
        EnvGatIsReady = true;

        // The tag is forced, so other code can find this object by "EnvGat" no matter how the
        // prefab was tagged.
        if (gameObject.tag != "EnvGat")
        {

            gameObject.tag = "EnvGat";
        }
        myTransform = transform;
        // Both components are expected on this GameObject. Every weather check in the class reads
        // from AccessAtmosGatorScript.
        AccessAtmosGatorScript = transform.GetComponent<AtmosGator>();
        accessAAG = transform.GetComponent<AmbienceAudioGator>();

        SetOrbitalParameters();
        myTransform.Find("Geo").name = GameWorldName;
        SetUpGeo();
        SetUpComponents();

        _timeMultiplier = null;

        // Five fixed easing rates, from slowest to fastest. The applied rate is the last one, 1,
        // so exposure eases with a Lerp factor of deltaTime.
        SkyBoxHdrSpeeds = new float[5] { 0.025f, 0.05f, 0.1f, 0.5f, 1f };//Low, Medium, Smooth,Fast,Ultra.

        skyBoxHdrAppliedSpeed = SkyBoxHdrSpeeds[4];
    }

    void Start()
    {
       

        #region DayLengthControl
        // For example, DayCycleInMinutes = 1 gives a 60-second day. The other examples in this
        // class assume that 60-second cycle.
        _dayCycleInSeconds = (DayCycleInMinutes * MINUTE);
        #endregion

        #region SkyLightSetUp

        if (SkyBoxMode != SkyBoxModes.StaticCubeMap || SkyBoxMode != SkyBoxModes.Static6x6)
            RenderSettings.skybox.SetFloat("_Blend", 0f);

        #endregion


        #region Start_CelestialBodies
        // Each Satellites entry gets a Satellite script. One is added when missing, so the later
        // loops can read cType, RotationType, HasLight and IsMoon without checks.
        _satScripts = new Satellite[Satellites.Length];
        for (int i = 0; i < Satellites.Length; i++)
        {

            Satellite newSatScript = Satellites[i].GetComponent<Satellite>();

            if (newSatScript == null)
            {
                if (EGState == EGStates.Dev)
                {
                    Debug.LogWarning("Sun Component not found!Adding it.");
                }

                Satellites[i].gameObject.AddComponent<Satellite>();
                newSatScript = Satellites[i].GetComponent<Satellite>();
            }
            //General Update for the pos of Sun and Moon will be good, probably for credits screen
            if (newSatScript.cType == Satellite.CelestialTypes.TheSun || newSatScript.cType == Satellite.CelestialTypes.TheMoon)
            {
                // Sun and moon start from their midnight position. SetEnvStartSettings then turns
                // them by the elapsed _timeOfDay in one step, and Update adds per-frame rotation
                // after that.
                newSatScript.ResetToMidnightPos(WorldRadius, DistanceGroundAtmos);
            }

            _satScripts[i] = newSatScript;
        }
        #endregion

        #region TimeStart_Defaults
        //TimeControl

        _timeOfDay = 0f;
        _tod = TimeOfDay.Night;
        // Sun rate is about 360 degrees per cycle, so about 6 degrees per second on a 60-second
        // day. The moon gets a full extra turn every 27 cycles, 360 / 1620, or about 0.222 degrees
        // per second, added on top of the sun rate.
        _sunDegreeRotation = 360.00003f / _dayCycleInSeconds;
        _moonDegreeRotation = 360f / (27f * _dayCycleInSeconds);


        // These products are overwritten when SetEnvStartSettings calls SeasonalCorrections. Only
        // the phase lengths computed just below keep these Inspector-based boundaries.
        SunRise *= _dayCycleInSeconds;
        SunSet *= _dayCycleInSeconds;
        EveningStart *= _dayCycleInSeconds;
        MidMorningStart *= _dayCycleInSeconds;

        noonTime = _dayCycleInSeconds / 2;

        // morningLenght runs from SunRise, not MidMorningStart, so it includes the sunrise phase.
        sunRiseLenght = MidMorningStart - SunRise;
        morningLenght = noonTime - SunRise;
        afterNoonLenght = SunSet - noonTime;
        sunSetLenght = EveningStart - SunSet;
        eveningLenght = _dayCycleInSeconds - EveningStart;

        // In-game hours per real second. On a 60-second day that is 24 / 60 = 0.4, and the minute
        // tick below is 0.4 × 60 = 24 minutes per second.
        inGameClockHourTick = (24f) / _dayCycleInSeconds;
        _inGameClockHour = 0f;

        _inGameClockMinutesTick = inGameClockHourTick * MINUTE;
        _inGameClockMinutes = 0f;

        if (TEV_1_IsActive || TEV_2_IsActive)
        {
            ResetTimedEventsBools();
        }
        #endregion

        #region SeasonalCorrections

        // With the default correction of 2 and a tick of 0.4: shcInSeconds = 5, shcInCents = 0.02,
        // and shcResetTime = 6 / 0.4 = 15 seconds.
        shcInSeconds = _seasonalHourCorrection / inGameClockHourTick;
        shcInCents = _seasonalHourCorrection / 100f;
        shcResetTime = 6f / inGameClockHourTick;

        // All ramp steps equal 1 / cycle seconds, so each ramp goes from 0 to 1 over one day. On a
        // 60-second day the step is about 0.0167 per second.
        timeRampStepsUniversal = 1f / _dayCycleInSeconds;
        #endregion

        #region GradientIncrementValues

        skyGradientRampSteps = 1f / _dayCycleInSeconds;
        sunLightGCRampSteps = 1f / _dayCycleInSeconds;
        ambLightGradientRampSteps = 1f / _dayCycleInSeconds;
        fogGradientRampSteps = 1f / _dayCycleInSeconds;

        // Seasonal key shifting runs only in summer and winter. It must come after shcInCents is
        // set, since that is the size of the shift.
        if (currentSeason != AtmosGator.Seasons.Autumn && currentSeason != AtmosGator.Seasons.Spring)
            KGScanAndPerform();

        #endregion

        // Sets the initial state from the start hour, which the Inspector or SetUpComponents may
        // have supplied.
        SetEnvStartSettings(_startAt);

        // Runs last, so the sphere layers are set up after the environment has reached its start
        // state.
        GSpheresGator.Instance.Initialize(transform, ActivateStarfieldGS, GSLayers, GenerateDomeTop);

    }



    /// <summary>
    /// Per-frame order: advance time, then the universal ramp, the day percentage, the phase and
    /// the seasonal boundaries. The visual subsystems that read them come next, each skippable
    /// through its Freeze flag.
    /// </summary>
    void Update()
    {
        // Enabling is re-applied every frame, so toggling UseAmbienceAudioGator at runtime takes
        // effect on the next frame.
        if (UseAmbienceAudioGator == false)
        {
            GetComponent<AmbienceAudioGator>().enabled = false;
        }
        else
        {
            GetComponent<AmbienceAudioGator>().enabled = true;
        }

        TempInput();
        TimeGenerator();

        TimeRampStepsUniversal(false);

        GetDayInPercentage();

        //Controls background modifications.
        ToD(false);

        // Calculate the Hour correction per year.
        SeasonalCorrections(false);

        #region U_FreezeScriptsControls

        //Once a freeze bool is set by an external script, the matching process stops.
        // Use this for controlling when time should starts\ end at scene transitions

        if (!FreezeSatellites)
        {
            CelestialBodiesRotation(false);
        }

        if (!FreezeFog)
        {
            AdjustFog();
        }

        // Each skybox mode runs only the processes its material uses. Every listed mode clears the
        // two weather-transition flags each frame, which StartWCS checks before starting a weather
        // change.
        if (SkyBoxMode == SkyBoxModes.Procedural)
        {
            if (!FreezeSkyBoxHdr)
                SkyBoxHdr(false);

            SkyBoxIsBlending = false;
            isChangingWeatherForSkyBoxBlend = false;
            isChangingWeatherForSky = false;
        }
        else if (SkyBoxMode == SkyBoxModes.Blend6x6)
        {
            if (!FreezeSkyBox)
                Blend6x6();

            isChangingWeatherForSkyBoxBlend = false;
            isChangingWeatherForSky = false;
        }
        else if (SkyBoxMode == SkyBoxModes.Blend2CubeMaps)
        {
            if (!FreezeSkyBox)
                Blend2CubeMaps();

            if (!FreezeSkyBoxHdr)
                SkyBoxHdr(false);

            isChangingWeatherForSkyBoxBlend = false;
            isChangingWeatherForSky = false;
        }
        else if (SkyBoxMode == SkyBoxModes.Blend3CubeMaps)
        {
            if (!FreezeSkyBox)
                Blend3CubeMaps();

            if (!FreezeSkyBoxHdr)
                SkyBoxHdr(false);

            isChangingWeatherForSkyBoxBlend = false;
            isChangingWeatherForSky = false;
        }
        else if ((SkyBoxMode == SkyBoxModes.Static6x6) || (SkyBoxMode == SkyBoxModes.StaticCubeMap))
        {
            if (!FreezeSkyBoxHdr)
                SkyBoxHdr(false);
            SkyBoxIsBlending = false;
            isChangingWeatherForSkyBoxBlend = false;
            isChangingWeatherForSky = false;
        }

        if (!FreezeSkyGradient)
        {
            SkyGradientAdjust();
        }

        if (!FreezeGlobalIllumination)
        {
            AdjustLighting();
        }
        #endregion
    }


    /// <summary>
    /// Brings every subsystem to the state for a given hour in one step. Time values come first,
    /// the phase before skybox HDR (Proc_SunSize reads _tod), the universal ramp before the blend
    /// setup (which reads it), and the colour grabber before the fog that may sample it. The ramp
    /// reset paths add to their fields, so those fields must be zero on entry.
    /// </summary>
    private void SetEnvStartSettings(float startPlayAt)
    {
        // Hours above 24 are clamped to 24. Negative hours are not clamped.
        if (startPlayAt > 24f)
        {
            _startAt = 24f;
            startPlayAt = 24f;
        }
        //Internal time has a cycle for twice the ingame clock hour 0-24. 
        //For this reason I feed times at Start Value as 24 and not 12. The Env_Gat is overused to do such simple thing, but its modular no need to use/code all areas.
        _timeOfDay = startPlayAt / inGameClockHourTick;
        // With a 0.4 tick, starting at 6 gives _timeOfDay = 15 seconds, 25% of the day. Starting
        // at 24 gives exactly 60 seconds, which matches no phase range in ToD.
        GetDayInPercentage();

        _inGameClockHour = startPlayAt;
        //We need it for Scene Transitions.

        TimeRampStepsUniversal(true);

        ToD(true);

        BlendSkyBoxSetUp();

        InitCMColorGrabber();

        SeasonalCorrections(true);

        SkyBoxHdr(true);

        SetFog();
        SkyGradientSetup();
        SetupEnvLighting();

        CelestialBodiesRotation(true);

        ResetAAGWexMixer();
    }

    /// <summary>
    /// Advances the seconds counter and the hour and minute clocks by the same deltaTime, then
    /// wraps each of them. Timed events are checked after the wraps, so a rollover frame tests the
    /// new day.
    /// </summary>
    void TimeGenerator()
    {
        _timeOfDay += Time.deltaTime;
        _inGameClockHour += inGameClockHourTick * Time.deltaTime;
        _inGameClockMinutes += _inGameClockMinutesTick * Time.deltaTime;


        // Subtracting 24 keeps any overshoot instead of dropping it. At high speeds one frame can
        // carry the clock well past midnight. Today moves forward and wraps from Saturday to
        // Sunday, and the timed-event latches are re-armed.
        if (_inGameClockHour > 24f)
        {
            _inGameClockHour -= 24f; //Or _inGameClockHour = 0 if we don't want occurrences due to residual time during high time speeds.
            _daysCount++;
            if (Today != Days.Saturday)
            {
                Today++;
            }
            else if (Today == Days.Saturday)
            {
                Today = Days.Sunday;
            }

            if (TEV_1_IsActive || TEV_2_IsActive)
            {
                ResetTimedEventsBools();
            }
        }
        // Subtracts 60 when the count reaches just under 60. With the 24-minutes-per-second tick,
        // 59.9 + 2.4 = 62.3 becomes 2.3.
        if (_inGameClockMinutes > 59.999f)
        {
            _inGameClockMinutes -= MINUTE;
        }

        if (_timeOfDay > _dayCycleInSeconds)
        {
            _timeOfDay -= _dayCycleInSeconds;
        }
        if (EventsManagerOn)
        {
            EGEMUpdate();
        }
    }

    /// <summary>
    /// Frames add deltaTime / cycle. The reset path adds _timeOfDay / cycle to the current value
    /// instead of assigning it, so callers zero TimeRampModifierUniversal first: TimeHookUp does so
    /// explicitly, and the field starts at 0 in Start. For example, 15 seconds on a 60-second day
    /// gives 0.25.
    /// </summary>
    void TimeRampStepsUniversal(bool reset)
    {
        if (!reset)
        {
            TimeRampModifierUniversal += timeRampStepsUniversal * Time.deltaTime;
        }
        else
        {
            timeRampStepsUniversal = 1f / _dayCycleInSeconds;
            TimeRampModifierUniversal += timeRampStepsUniversal * _timeOfDay;
        }

        if (TimeRampModifierUniversal > 1f)
        {
            TimeRampModifierUniversal -= 1f;
        }
        // Tiny values near midnight are snapped to exactly 0.
        if (TimeRampModifierUniversal < 0.00001f) //0 value at midnight was giving bug.
        {
            TimeRampModifierUniversal = 0f;
        }
    }



    /// <summary>
    /// Sets _tod from half-open ranges of _timeOfDay in seconds. On a 60-second autumn day the
    /// ranges are: Night 0–13.2, SunRise 13.2–18, Morning 18–30, AfterNoon 30–45, SunSet 45–48,
    /// Evening 48–60. The phase-change event fires only when the phase differs from the previous
    /// call.
    /// </summary>
    void ToD(bool reset)//TimeOfDay
    {
        _last_tod = _tod;

        if (_timeOfDay >= SunRise && _timeOfDay < MidMorningStart)
        {
            _tod = TimeOfDay.SunRise;
        }
        else if (_timeOfDay >= MidMorningStart && _timeOfDay < noonTime)
        {
            _tod = TimeOfDay.Morning;
        }
        else if (_timeOfDay >= noonTime && _timeOfDay < SunSet)
        {
            _tod = TimeOfDay.AfterNoon;
        }
        else if (_timeOfDay >= SunSet && _timeOfDay < EveningStart)
        {
            _tod = TimeOfDay.SunSet;
        }
        else if (_timeOfDay >= EveningStart && _timeOfDay < _dayCycleInSeconds)
        {
            _tod = TimeOfDay.Evening;
        }
        else if (_timeOfDay >= 0f && _timeOfDay < SunRise)
        {
            _tod = TimeOfDay.Night;
        }
        else if (reset == true)
        {
            // Reached only in reset mode when _timeOfDay matches no range, as at exactly one full
            // cycle. Hour 24 matches neither branch, so _tod keeps its previous value.
            if (_inGameClockHour == 12f)
            {
                _tod = TimeOfDay.AfterNoon;
            }
            else if (_inGameClockHour == 0f)
            {
                _tod = TimeOfDay.Night;
            }

        }
        else
        {
            // Clears the SmoothDamp velocities of both lights, so they start from rest once a
            // valid phase is reached again.
            sunLightIntensityRefSpeed = 0f;
            satlLightIntensityRefSpeed = 0f;
            _tod = TimeOfDay.Idle;
        }

        if (_last_tod != _tod && EventsManagerOn == true)
        {
            EGEventsManager.Instance.TriggerOnToDChanged();
        }
    }

    //Controls Timed Events Manager Feature
    void EGEMUpdate()
    {
        if (TEV_1_IsActive == true)
        {
            #region TEV_1_Manager
            if (TEV_1_repm == TEVRepeatModes.EveryDay)
            {
                // Firing requires the whole hour to match exactly, so a frame step that jumps over
                // the whole target hour skips the event for that day.
                if (tev_1_isCalled == false && Mathf.Floor(_inGameClockHour) == TEV_1_hh_mins.x && _inGameClockMinutes >= TEV_1_hh_mins.y)
                {
                    EGEventsManager.Instance.TrigTimeEvent(1);
                    tev_1_isCalled = true;
                }
            }
            else
            {
                if ((TEV_1_Day == Today) && (tev_1_isCalled == false && Mathf.Floor(_inGameClockHour) == TEV_1_hh_mins.x && _inGameClockMinutes >= TEV_1_hh_mins.y))
                {
                    EGEventsManager.Instance.TrigTimeEvent(1);
                    tev_1_isCalled = true;
                }
            }
            #endregion
        }

        if (TEV_2_IsActive == true)
        {

            #region TEV_2_Manager
            if (TEV_2_repm == TEVRepeatModes.EveryDay)
            {
                if (tev_2_isCalled == false && Mathf.Floor(_inGameClockHour) == TEV_2_hh_mins.x && _inGameClockMinutes >= TEV_2_hh_mins.y)
                {
                    EGEventsManager.Instance.TrigTimeEvent(2);
                    tev_2_isCalled = true;
                }
            }
            else
            {
                if ((TEV_2_Day == Today) && (tev_2_isCalled == false && Mathf.Floor(_inGameClockHour) == TEV_2_hh_mins.x && _inGameClockMinutes >= TEV_2_hh_mins.y))
                {
                    EGEventsManager.Instance.TrigTimeEvent(2);
                    tev_2_isCalled = true;
                }
            }
            #endregion
        }
    }

    void ResetTimedEventsBools()
    {
        tev_1_isCalled = false;
        tev_2_isCalled = false;
    }

    /// <summary>
    /// Percent of the cycle, rounded to a whole number. The new-day event fires when the value
    /// becomes 0 after being non-zero. For example, 59.8 of 60 seconds rounds to 100, and after the
    /// wrap 0.1 rounds to 0, which fires it. Starting at hour 0 does not fire it, because the
    /// previous value is also 0.
    /// </summary>
    void GetDayInPercentage()
    {
        float lastDayInPercentage = _dayInPercentage;
        _dayInPercentage = (_timeOfDay / _dayCycleInSeconds) * 100f;
        _dayInPercentage = Mathf.Round(_dayInPercentage);

        if (_dayInPercentage == 0 && lastDayInPercentage != 0)
        {
            EGEventsManager.Instance.TrigOnNewDay();
        }
    }

    //Seasonal corrections per year.
    void SeasonalCorrections(bool init)
    {
        // Runs on every Update as well as at set-up. It rebuilds the four phase boundaries from
        // fixed fractions, so they follow any change to currentSeason on the next frame.
        SetCycleFixes(currentSeason);
    }

    /// <summary>
    /// Builds boundaries from base fractions of 0.22, 0.30, 0.75 and 0.80. Summer moves the morning
    /// boundaries earlier and the evening ones later by shcInCents, and winter does the opposite.
    /// On a 60-second summer day with 0.02: SunRise 12, MidMorning 16.8, SunSet 46.2, Evening 49.2
    /// seconds. A season matching no branch leaves the values as they are before the
    /// multiplication.
    /// </summary>
    void SetCycleFixes(AtmosGator.Seasons seas)//Auttum and spring are the default stable seasons.
    {
        if ((seas == AtmosGator.Seasons.Autumn) || (seas == AtmosGator.Seasons.Spring))
        {
            SunRise = 0.22f;
            SunSet = 0.75f;
            EveningStart = 0.8f;
            MidMorningStart = 0.3f;
        }
        else if (seas == AtmosGator.Seasons.Summer)
        {

            //Source init
            SunRise = 0.22f - shcInCents;
            MidMorningStart = 0.3f - shcInCents;
            SunSet = 0.75f + shcInCents;
            EveningStart = 0.8f + shcInCents;
        }
        else if (seas == AtmosGator.Seasons.Winter)
        {
            //Source init
            SunRise = 0.22f + shcInCents;
            MidMorningStart = 0.3f + shcInCents;
            SunSet = 0.75f - shcInCents;
            EveningStart = 0.8f - shcInCents;
        }

        //Output final
        SunRise *= _dayCycleInSeconds;
        SunSet *= _dayCycleInSeconds;
        EveningStart *= _dayCycleInSeconds;
        MidMorningStart *= _dayCycleInSeconds;
    }

    #region CelestialBodies_Behaviour

    /// <summary>
    /// The Init path turns each body by the full elapsed angle in one step, assuming it starts from
    /// its midnight pose. The per-frame path applies only deltaTime's worth. Revolution-type suns
    /// spin on their own X axis, while others orbit sunPivot about world forward. Moons of the
    /// Revolution type are not moved.
    /// </summary>
    void CelestialBodiesRotation(bool Init)
    {
        if (Init)
        {
            for (int i = 0; i < _satScripts.Length; i++)
            {
                if (_satScripts[i].cType == Satellite.CelestialTypes.TheSun)
                {
                    if (_satScripts[i].RotationType == Satellite.RotationTypes.Revolution)
                    {
                        Satellites[i].Rotate(new Vector3(_sunDegreeRotation, 0f, 0f) * _timeOfDay);
                    }
                    else
                    {
                        Satellites[i].RotateAround(sunPivot.position, Vector3.forward, _sunDegreeRotation * _timeOfDay);
                    }

                }
                else if (_satScripts[i].cType == Satellite.CelestialTypes.TheMoon)
                {
                    if (Satellites[i].GetComponent<Satellite>().RotationType != Satellite.RotationTypes.Revolution)
                    {
                        // The moon's orbit angle is its stored start angle plus the combined sun
                        // and moon rate times elapsed seconds. A fixed tilt about world right
                        // follows, applied only in this Init path.
                        Satellites[i].RotateAround(myTransform.position, Vector3.forward,
                           _satScripts[i].moonStartRot + (_sunDegreeRotation + _moonDegreeRotation) * _timeOfDay);
                        Satellites[i].RotateAround(myTransform.position, Vector3.right, 6f);
                    }
                }

            }
        }
        else
        {
            for (int i = 0; i < _satScripts.Length; i++)
            {
                if (_satScripts[i].cType == Satellite.CelestialTypes.TheSun)
                {
                    if (_satScripts[i].RotationType == Satellite.RotationTypes.Revolution)
                    {
                        Satellites[i].Rotate(new Vector3(_sunDegreeRotation, 0f, 0f) * Time.deltaTime);
                    }
                    else
                    {
                        Satellites[i].RotateAround(sunPivot.position, Vector3.forward, _sunDegreeRotation * Time.deltaTime);
                    }
                }
                else if (_satScripts[i].cType == Satellite.CelestialTypes.TheMoon)
                {
                    if (Satellites[i].GetComponent<Satellite>().RotationType != Satellite.RotationTypes.Revolution)
                    {
                        Satellites[i].RotateAround(myTransform.position, Vector3.forward, (_sunDegreeRotation + _moonDegreeRotation) * Time.deltaTime);
                    }
                }
            }

        }
    }

    #endregion

    /// <summary>
    /// Per frame, eases _Exposure toward HDRCurve at the day fraction, minus the eased overcast
    /// offset, and stops it going below 0. The procedural skybox also eases _AtmosphereThickness,
    /// updates the sun size and turns RotateSkyBox off. Other modes may add SBRotSpeed degrees per
    /// second to _Rotation. The reset path rebuilds the fraction from _timeOfDay and writes the
    /// values directly.
    /// </summary>
    void SkyBoxHdr(bool reset)
    {
        if (!reset)
        {
            scatteringCurveRampSteps = 1f / DayCycleInSeconds;
            scatteringCurveRampModifier += scatteringCurveRampSteps * Time.deltaTime;

            if (scatteringCurveRampModifier > 1f)
            {
                scatteringCurveRampModifier -= 1f;
            }
            if (scatteringCurveRampModifier < 0)
            {
                scatteringCurveRampModifier = 0f;
            }

            if (CheckForClearWeather())
            {
                if (finalHDROvcAtt > 0f)
                {
                    finalHDROvcAtt = Mathf.Lerp(finalHDROvcAtt, 0f, 0.5f * Time.deltaTime);
                }
                else
                {
                    finalHDROvcAtt = 0f;
                }
            }
            else
            {
                if (finalHDROvcAtt < HDROvcAtt)
                {
                    finalHDROvcAtt = Mathf.Lerp(finalHDROvcAtt, HDROvcAtt, 0.5f * Time.deltaTime);
                }
                else
                {
                    finalHDROvcAtt = HDROvcAtt;
                }
            }

            // Lerp by deltaTime with the applied speed of 1 closes a share of the gap equal to the
            // frame time each frame. At 60 fps the exposure moves about 1.7% of the way to the
            // target per frame.
            float value = Mathf.Lerp(RenderSettings.skybox.GetFloat("_Exposure"), HDRCurve.Evaluate(scatteringCurveRampModifier) - finalHDROvcAtt, skyBoxHdrAppliedSpeed * Time.deltaTime);
            if (value <= 0)
            {
                value = 0f;
            }


            RenderSettings.skybox.SetFloat("_Exposure", value);

            if (SkyBoxMode == SkyBoxModes.Procedural)
            {
                RenderSettings.skybox.SetFloat("_AtmosphereThickness",
                    Mathf.Lerp(RenderSettings.skybox.GetFloat("_AtmosphereThickness"), AtmosThickness.Evaluate(scatteringCurveRampModifier), skyBoxHdrAppliedSpeed * Time.deltaTime));

                Proc_SunSize(reset);
                RotateSkyBox = false;
            }

            if (RotateSkyBox)
            {
                float rotValue = RenderSettings.skybox.GetFloat("_Rotation");
                rotValue += SBRotSpeed * Time.deltaTime;
                RenderSettings.skybox.SetFloat("_Rotation", rotValue);
            }
        }
        else
        {
            // The fraction is rebuilt from scratch here, so unlike the other ramps this reset does
            // not depend on the field being zeroed first.
            scatteringCurveRampModifier = 0f;
            scatteringCurveRampSteps = 1f / DayCycleInSeconds;
            scatteringCurveRampModifier = scatteringCurveRampModifier + scatteringCurveRampSteps * _timeOfDay;

            if (scatteringCurveRampModifier > 1f)
            {
                scatteringCurveRampModifier -= 1f;
            }
            if (scatteringCurveRampModifier < 0.00001f)//0 value at midnight was giving bug.
            {
                scatteringCurveRampModifier = 0f;
            }

            float ovcAtt = 0f;
            if (!CheckForClearWeather())
            {
                ovcAtt = HDROvcAtt;
            }
            else
            {
                ovcAtt = 0f;
            }

            RenderSettings.skybox.SetFloat("_Exposure", (HDRCurve.Evaluate(scatteringCurveRampModifier) - ovcAtt));

            if (SkyBoxMode == SkyBoxModes.Procedural)
            {
                RenderSettings.skybox.SetFloat("_AtmosphereThickness", AtmosThickness.Evaluate(scatteringCurveRampModifier));
                Proc_SunSize(reset);
            }


            if (RotateSkyBox)
            {
                RenderSettings.skybox.SetFloat("_Rotation", StartRotation);
            }
        }
    }

    /// <summary>
    /// Picks a target size. Evening and Night come first, then the last 15 seconds before SunSet,
    /// then from 90 seconds before SunRise to 35 seconds after it, otherwise the day size. The
    /// offsets are in absolute seconds, so on a 60-second autumn day the sunrise window reaches
    /// 48.2 seconds, and the span from 45 to 48 after SunSet gets the sunrise size.
    /// </summary>
    void Proc_SunSize(bool reset)
    {
        float initsize = RenderSettings.skybox.GetFloat("_SunSize");
        float finalsize = 0f;

        if (_tod == TimeOfDay.Evening || _tod == TimeOfDay.Night)
        {
            finalsize = ProcSunSize_Night;
        }
        else if (_timeOfDay > (SunSet - 15f) && _timeOfDay < SunSet)
        {
            finalsize = ProcSunSize_SunSet;
        }
        else if (_timeOfDay > (SunRise - 90f) && _timeOfDay < (SunRise + 35f))
        {
            finalsize = ProcSunSize_SunRise;
        }
        else
        {
            finalsize = ProcSunSize_Day;
        }

        if (AccessAtmosGatorScript.WeatherNow != AtmosGator.WeatherStatuses.clear &&
            AccessAtmosGatorScript.WeatherNow != AtmosGator.WeatherStatuses.partlyCloudy)
        {
            finalsize = 0f;
        }

        if (!reset)
        {
            // The Lerp factor is 0.05 × deltaTime, so the size approaches its target slowly, about
            // 5% of the remaining gap per second.
            RenderSettings.skybox.SetFloat("_SunSize", Mathf.Lerp(initsize, finalsize, 0.05f * Time.deltaTime));

        }
        else
        {
            RenderSettings.skybox.SetFloat("_SunSize", finalsize);
        }
    }

    /// <summary>
    /// Reset version of the sky tint: it adds _timeOfDay worth of steps to the ramp, so TimeHookUp
    /// zeroes the ramp first. It writes _Tint, or _SkyTint for the procedural shader, directly from
    /// the gradient.
    /// </summary>
    void SkyGradientSetup()
    {
        skyGradientRampModifier = skyGradientRampModifier + skyGradientRampSteps * _timeOfDay;

        if (skyGradientRampModifier > 1f)
        {
            skyGradientRampModifier -= 1f;
        }

        skyGradientColNow = SkyBoxGradient.Evaluate(skyGradientRampModifier);

        if (CheckForClearWeather())
        {

        }
        else
        {
            // Removes SkyGradientDesaturate percent from each channel. Alpha is untouched.
            skyGradientColNow.r = skyGradientColNow.r - ((skyGradientColNow.r / 100) * SkyGradientDesaturate);
            skyGradientColNow.g = skyGradientColNow.g - ((skyGradientColNow.g / 100) * SkyGradientDesaturate);
            skyGradientColNow.b = skyGradientColNow.b - ((skyGradientColNow.b / 100) * SkyGradientDesaturate);
        }

        if (SkyUseGradients == true)
        {
            if (SkyBoxMode != SkyBoxModes.Procedural)
                RenderSettings.skybox.SetColor("_Tint", skyGradientColNow);
            else
                RenderSettings.skybox.SetColor("_SkyTint", skyGradientColNow);
        }

    }

    /// <summary>
    /// Per-frame version: advances the ramp, computes the same target tint and SmoothDamps each
    /// channel from the material's current colour. Each channel keeps its own velocity field, so
    /// the channels stay in step across frames.
    /// </summary>
    void SkyGradientAdjust()
    {
        skyGradientRampModifier = skyGradientRampModifier + skyGradientRampSteps * Time.deltaTime;

        if (skyGradientRampModifier > 1f)
        {
            skyGradientRampModifier -= 1f;
        }

        skyGradientColNow = SkyBoxGradient.Evaluate(skyGradientRampModifier);

        if (CheckForClearWeather())
        {

        }
        else
        {
            skyGradientColNow.r = skyGradientColNow.r - ((skyGradientColNow.r / 100) * SkyGradientDesaturate);
            skyGradientColNow.g = skyGradientColNow.g - ((skyGradientColNow.g / 100) * SkyGradientDesaturate);
            skyGradientColNow.b = skyGradientColNow.b - ((skyGradientColNow.b / 100) * SkyGradientDesaturate);
        }

        if (SkyUseGradients == true)
        {
            if (SkyBoxMode != SkyBoxModes.Procedural)
            {
                Color sbColor = RenderSettings.skybox.GetColor("_Tint");
                sbColor.r = Mathf.SmoothDamp(sbColor.r, skyGradientColNow.r, ref skyBoxRefSpeedRed, SkyGradientDesaturateSpeed);
                sbColor.g = Mathf.SmoothDamp(sbColor.g, skyGradientColNow.g, ref skyBoxRefSpeedGreen, SkyGradientDesaturateSpeed);
                sbColor.b = Mathf.SmoothDamp(sbColor.b, skyGradientColNow.b, ref skyBoxREfSpeedBlue, SkyGradientDesaturateSpeed);
                RenderSettings.skybox.SetColor("_Tint", sbColor);
            }
            else
            {
                Color sbColor = RenderSettings.skybox.GetColor("_SkyTint");
                sbColor.r = Mathf.SmoothDamp(sbColor.r, skyGradientColNow.r, ref skyBoxRefSpeedRed, SkyGradientDesaturateSpeed);
                sbColor.g = Mathf.SmoothDamp(sbColor.g, skyGradientColNow.g, ref skyBoxRefSpeedGreen, SkyGradientDesaturateSpeed);
                sbColor.b = Mathf.SmoothDamp(sbColor.b, skyGradientColNow.b, ref skyBoxREfSpeedBlue, SkyGradientDesaturateSpeed);
                RenderSettings.skybox.SetColor("_SkyTint", sbColor);
            }
        }
    }

    /// <summary>
    /// Writes _Blend from SkyboxBlendAB at the universal ramp. _BlendC comes from SkyboxBlendC or,
    /// with BlendCbyWeather, from the clear, partly cloudy or overcast constant. Values are written
    /// directly, with no easing.
    /// </summary>
    void BlendSkyBoxSetUp()
    {
        if (SkyBoxMode != SkyBoxModes.StaticCubeMap || SkyBoxMode != SkyBoxModes.Static6x6 || SkyBoxMode != SkyBoxModes.Procedural)
        {
            RenderSettings.skybox.SetFloat("_Blend", this.SkyboxBlendAB.Evaluate(TimeRampModifierUniversal));

            if (BlendCbyWeather == false)
            {
                RenderSettings.skybox.SetFloat("_BlendC", SkyboxBlendC.Evaluate(TimeRampModifierUniversal));

            }
            else
            {
                if (AccessAtmosGatorScript.WeatherNow == AtmosGator.WeatherStatuses.clear)
                {
                    RenderSettings.skybox.SetFloat("_BlendC", BlendCClear);

                }
                else if (AccessAtmosGatorScript.WeatherNow == AtmosGator.WeatherStatuses.partlyCloudy)
                {
                    RenderSettings.skybox.SetFloat("_BlendC", BlendCPartlyC);
                }
                else
                {
                    RenderSettings.skybox.SetFloat("_BlendC", BlendCOvc);
                }

            }
        }
    }

    /// <summary>
    /// Eases _Blend toward the curve value by a Lerp factor of deltaTime. The 6x6 variant below
    /// does the same.
    /// </summary>
    void Blend2CubeMaps()
    {
        RenderSettings.skybox.SetFloat("_Blend", Mathf.Lerp(RenderSettings.skybox.GetFloat("_Blend"), this.SkyboxBlendAB.Evaluate(TimeRampModifierUniversal), 1f * Time.deltaTime));

    }

    void Blend3CubeMaps()
    {
        RenderSettings.skybox.SetFloat("_Blend", Mathf.Lerp(RenderSettings.skybox.GetFloat("_Blend"), this.SkyboxBlendAB.Evaluate(TimeRampModifierUniversal), 1f * Time.deltaTime));


        // Same easing for the third cube map. When BlendCbyWeather is set the target is a fixed
        // per-weather constant instead of the time curve.
        if (BlendCbyWeather == false)
        {
            RenderSettings.skybox.SetFloat("_BlendC", Mathf.Lerp(RenderSettings.skybox.GetFloat("_BlendC"), SkyboxBlendC.Evaluate(TimeRampModifierUniversal), 1f * Time.deltaTime));
        }
        else
        {
            if (AccessAtmosGatorScript.WeatherNow == AtmosGator.WeatherStatuses.clear)
            {
                RenderSettings.skybox.SetFloat("_BlendC", Mathf.Lerp(RenderSettings.skybox.GetFloat("_BlendC"), BlendCClear, 1f * Time.deltaTime));

            }
            else if (AccessAtmosGatorScript.WeatherNow == AtmosGator.WeatherStatuses.partlyCloudy)
            {
                RenderSettings.skybox.SetFloat("_BlendC", Mathf.Lerp(RenderSettings.skybox.GetFloat("_BlendC"), BlendCPartlyC, 1f * Time.deltaTime));
            }
            else
            {
                RenderSettings.skybox.SetFloat("_BlendC", Mathf.Lerp(RenderSettings.skybox.GetFloat("_BlendC"), BlendCOvc, 1f * Time.deltaTime));

            }
        }
    }
    void Blend6x6()
    {
        RenderSettings.skybox.SetFloat("_Blend", Mathf.Lerp(RenderSettings.skybox.GetFloat("_Blend"), this.SkyboxBlendAB.Evaluate(TimeRampModifierUniversal), 1f * Time.deltaTime));

    }

    /// <summary>
    /// Texture-swap step for weather transitions. In daylight phases it lowers skyBoxBlendValue
    /// while the material's _Blend is above 0, and at night raises it while _Blend is below 1. Once
    /// _Blend reaches that end, it reassigns textures through SwitchSkyBoxTex and SwitchSkyBoxTex1
    /// and clears isChangingWeatherForSkyBoxBlend. Non-clear weather uses index 2 where clear
    /// weather uses index 1.
    /// </summary>
    void MegaSwitchThing()
    {
        if (!CheckForClearWeather())
        {
            if (_tod != TimeOfDay.Night && _tod != TimeOfDay.Evening)
            {
                AccessAtmosGatorScript.SwitchSkyBoxTex(2);


                if (RenderSettings.skybox.GetFloat("_Blend") > 0f)
                {
                    skyBoxBlendValue = skyBoxBlendValue - SkyBoxOvcMixSpd * Time.deltaTime;
                }
                else
                {

                    AccessAtmosGatorScript.SwitchSkyBoxTex1(2);
                    skyBoxBlendValue = 1f;
                    AccessAtmosGatorScript.SwitchSkyBoxTex(0);
                    isChangingWeatherForSkyBoxBlend = false;
                }

            }
            else if (_tod == TimeOfDay.Evening)
            {
                if (RenderSettings.skybox.GetFloat("_Blend") > 0f)
                {
                    skyBoxBlendValue = skyBoxBlendValue - SkyBoxOvcMixSpd * Time.deltaTime;

                    if (EGState == EGStates.Dev)
                        Debug.LogError("I should never see this");
                }
                else
                {
                    AccessAtmosGatorScript.SwitchSkyBoxTex1(2);
                    skyBoxBlendValue = 0f;
                    isChangingWeatherForSkyBoxBlend = false;

                }
            }

            else if (_tod == TimeOfDay.Night)
            {
                AccessAtmosGatorScript.SwitchSkyBoxTex1(0);


                if (RenderSettings.skybox.GetFloat("_Blend") < 1f)
                {

                    skyBoxBlendValue = skyBoxBlendValue + SkyBoxOvcMixSpd * Time.deltaTime;
                }
                else
                {

                    AccessAtmosGatorScript.SwitchSkyBoxTex(0);
                    skyBoxBlendValue = 0f;
                    AccessAtmosGatorScript.SwitchSkyBoxTex1(2);
                    isChangingWeatherForSkyBoxBlend = false;

                }

            }


        }
        else
        {
            if (_tod != TimeOfDay.Night && _tod != TimeOfDay.Evening)
            {
                AccessAtmosGatorScript.SwitchSkyBoxTex(1);

                if (RenderSettings.skybox.GetFloat("_Blend") > 0f)
                {
                    skyBoxBlendValue = skyBoxBlendValue - SkyBoxOvcMixSpd * Time.deltaTime;
                }
                else
                {
                    AccessAtmosGatorScript.SwitchSkyBoxTex1(1);
                    skyBoxBlendValue = 1f;
                    AccessAtmosGatorScript.SwitchSkyBoxTex(0);
                    isChangingWeatherForSkyBoxBlend = false;
                }
            }
            else
            {
                AccessAtmosGatorScript.SwitchSkyBoxTex1(0);

                if (RenderSettings.skybox.GetFloat("_Blend") < 1f)
                {
                    skyBoxBlendValue = skyBoxBlendValue + SkyBoxOvcMixSpd * Time.deltaTime;
                }
                else
                {
                    AccessAtmosGatorScript.SwitchSkyBoxTex(0);
                    skyBoxBlendValue = 0f;
                    AccessAtmosGatorScript.SwitchSkyBoxTex1(1);
                    isChangingWeatherForSkyBoxBlend = false;
                }
            }
        }
    }

    /// <summary>
    /// Check for transition or not based on Clear or Partly cloudy right now and originally setted.
    /// </summary>
    /// <returns><c>true</c>, if clear weather was checked, <c>false</c> otherwise.</returns>
    public bool CheckForClearWeather()
    {
        // Partly cloudy counts as clear here. Every clear-versus-overcast choice in the class uses
        // this test unless it needs the stricter CheckForFullClearWex.
        if ((AccessAtmosGatorScript.WeatherNow == AtmosGator.WeatherStatuses.clear ||
            AccessAtmosGatorScript.WeatherNow == AtmosGator.WeatherStatuses.partlyCloudy))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Checks the forecast.
    /// </summary>
    /// <returns><c>true</c>, if clear weather forecast was checked, <c>false</c> otherwise.</returns>
    public bool CheckForClearWeatherForecast()
    {
        if ((AccessAtmosGatorScript.WeatherForecast == AtmosGator.WeatherStatuses.clear ||
            AccessAtmosGatorScript.WeatherForecast == AtmosGator.WeatherStatuses.partlyCloudy))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only for fully clear weather. It separates the maximum flare and the zero-density
    /// exponential fog from the partly cloudy case.
    /// </summary>
    public bool CheckForFullClearWex()
    {
        if (AccessAtmosGatorScript.WeatherNow == AtmosGator.WeatherStatuses.clear)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Wrap the bool status of transition.
    /// </summary>
    public void StartWCS()
    {
        // The weather change starts only when neither skybox-transition flag is set, so a new
        // sequence cannot begin in the middle of a blend.
        if (isChangingWeatherForSky == false && isChangingWeatherForSkyBoxBlend == false)
        {
            AccessAtmosGatorScript.StartWeatherChangeSequence();
        }
    }


    //everytime that Wex is set, resets and signalize to accelerate weather transition at the blend 
    bool isChangingWeatherForSky;
    /// <summary>
    /// Set while a weather transition is blending the sky or the skybox. Update clears the first
    /// two each frame in every listed skybox mode.
    /// </summary>
    bool isChangingWeatherForSkyBoxBlend;
    bool isChangingWeatherForDirLight;

    /// <summary>
    /// Reset version of lighting. It maps the mode enum onto RenderSettings.ambientMode, advances
    /// the sun and ambient ramps by _timeOfDay, and writes gradient colours, curve intensities and
    /// flare brightness directly with no damping. The Custom mode sets only ambientMode and writes
    /// no colours.
    /// </summary>
    void SetupEnvLighting()//well we talk about skybox lighting through ambient light and directional.
    {
        //Setting the mode.
        if (AmbientLightMode == AmbientLightModes.Custom)
        {
            RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Custom;
        }
        else if (AmbientLightMode == AmbientLightModes.Color)
        {
            RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;

        }
        else if (AmbientLightMode == AmbientLightModes.Skybox)
        {
            RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Skybox;

        }
        else if (AmbientLightMode == AmbientLightModes.Trilight)
        {
            RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Trilight;

        }

        //steps for the Sun and Ambient light.
        sunLightGCRampModifier += sunLightGCRampSteps * _timeOfDay;
        // These ramps accumulate, so they must be 0 before this reset. Otherwise the elapsed time
        // would be added twice.
        ambLightRampModifier += ambLightGradientRampSteps * _timeOfDay;

        if (sunLightGCRampModifier > 1f)
        {
            sunLightGCRampModifier -= 1f;
        }
        if (sunLightGCRampModifier < 0)
        {
            sunLightGCRampModifier = 0f;
        }

        if (ambLightRampModifier > 1f)
        {
            ambLightRampModifier -= 1f;
        }
        if (ambLightRampModifier < 0)
        {
            ambLightRampModifier = 0f;
        }

        Color finalDirLightsColor = DirLightsGradient.Evaluate(sunLightGCRampModifier);
        // The moon takes the same gradient colour as the sun in this reset path.
        MoonLightColor = finalDirLightsColor;

        EquatorGradientColNow = EquatorGradient.Evaluate(ambLightRampModifier);
        ambLightIntensityNow = this.AmbLightSkyIntCurve.Evaluate(ambLightRampModifier);
        //Weather Attenuation.
        if (!CheckForClearWeather())
        {
            // AmbLightAttenuator percent off each channel and off intensity. At the default 50, a
            // channel of 0.6 becomes 0.3.
            EquatorGradientColNow.r = EquatorGradientColNow.r - ((EquatorGradientColNow.r / 100) * AmbLightAttenuator);
            EquatorGradientColNow.g = EquatorGradientColNow.g - ((EquatorGradientColNow.g / 100) * AmbLightAttenuator);
            EquatorGradientColNow.b = EquatorGradientColNow.b - ((EquatorGradientColNow.b / 100) * AmbLightAttenuator);

            ambLightIntensityNow = ambLightIntensityNow - ((ambLightIntensityNow / 100) * AmbLightAttenuator);

           
        }


        // Trilight writes both the equator and sky colours. Color mode writes the flat ambient
        // colour, and Skybox writes both the sky colour and ambientLight.
        if (AmbLightUseGradient == true)
        {
            if (AmbientLightMode == AmbientLightModes.Trilight)
            {
                RenderSettings.ambientEquatorColor = EquatorGradientColNow;
                RenderSettings.ambientSkyColor = EquatorGradientColNow;

            }
            else if (AmbientLightMode == AmbientLightModes.Color)
            {
                RenderSettings.ambientLight = EquatorGradientColNow;
            }
            else if (AmbientLightMode == AmbientLightModes.Skybox)
            {
                RenderSettings.ambientSkyColor = EquatorGradientColNow;
                RenderSettings.ambientLight = EquatorGradientColNow;

            }
        }
        //Out
       
        if (AmbLightDynIntensity == true)
        {
            RenderSettings.ambientIntensity = ambLightIntensityNow;
        }

        /*Lights and Sflare Intensity:*/
        float finalIntensity = 0f;
        // Flare brightness by weather. Full clear is tested first, then partly cloudy.
        if (CheckForFullClearWex())
        {
            finalIntensity = FlareIntensityMax;

        }
        else if (AccessAtmosGatorScript.WeatherNow == AtmosGator.WeatherStatuses.partlyCloudy)
        {
            finalIntensity = FlareIntensityMid;
        }
        else
        {
            finalIntensity = FlareIntensityMin;

        }
        /*END OF LIGHT AND FLARE INTENSITY:*/

        float finalSunLightIntensity = 0f;
        float finalSatIntensity = 0f;
        finalSunLightIntensity = SunLightCurve.Evaluate(sunLightGCRampModifier);

        finalSatIntensity = SatLightCurve.Evaluate(sunLightGCRampModifier);

        // DirLightsCurrentDim is applied before the clamp, so a dim larger than the curve value
        // gives 0, never a negative intensity.
        finalSunLightIntensity -= DirLightsCurrentDim;
        finalSatIntensity -= DirLightsCurrentDim;

        if (finalSunLightIntensity < 0)
        {
            finalSunLightIntensity = 0f;
        }
        if (finalSatIntensity < 0)
        {
            finalSatIntensity = 0f;
        }



        // Only satellites with HasLight are touched. Each one needs a Light, and each non-moon
        // also needs a LensFlare component.
        for (int i = 0; i < _satScripts.Length; i++)
        {

            if (_satScripts[i].HasLight)
            {
                if (!_satScripts[i].IsMoon)//Sun
                {
                    //Lights
                    Satellites[i].GetComponent<Light>().intensity = finalSunLightIntensity;
                    Satellites[i].GetComponent<Light>().color = finalDirLightsColor;
                    DirLightColor_Output = finalDirLightsColor; //Light Shaft effect use it.
                    //Flares
                    Satellites[i].GetComponent<LensFlare>().brightness = finalIntensity;

                }
                else//Moon
                {
                    Satellites[i].GetComponent<Light>().intensity = finalSatIntensity;
                    Satellites[i].GetComponent<Light>().color = MoonLightColor;
                }
            }
        }
    }
    /// <summary>
    /// Per-frame lighting. Sun and ambient ramps advance by deltaTime, targets come from the same
    /// gradients and curves as SetupEnvLighting, and lights, flares and ambient settings SmoothDamp
    /// toward them. Each damped value keeps its own velocity field between frames.
    /// </summary>
    void AdjustLighting()
    {
        float finalSunLightIntensity = 0f;
        float finalIntensity = 0f;
        float finalSatIntensity = 0f;

        // Sun colour and intensity share one ramp, and the ambient gradient has a second ramp that
        // advances at the same rate.
        sunLightGCRampModifier = sunLightGCRampModifier + sunLightGCRampSteps * Time.deltaTime;

        if (sunLightGCRampModifier > 1f)
        {
            sunLightGCRampModifier -= 1f;
        }
        if (sunLightGCRampModifier < 0)
        {
            sunLightGCRampModifier = 0f;
        }
        //Lights
        Color finalDirLightsColor = DirLightsGradient.Evaluate(sunLightGCRampModifier);
        DirLightColor_Output = finalDirLightsColor;

        finalSunLightIntensity = SunLightCurve.Evaluate(sunLightGCRampModifier);


        finalSatIntensity = SatLightCurve.Evaluate(sunLightGCRampModifier);


        finalSunLightIntensity = finalSunLightIntensity - DirLightsCurrentDim;
        finalSatIntensity = finalSatIntensity - DirLightsCurrentDim;

        if (finalSunLightIntensity < 0)
        {
            finalSunLightIntensity = 0f;
        }

        if (finalSatIntensity < 0)
        {
            finalSatIntensity = 0f;
        }


        //Flare
        if (CheckForFullClearWex())
        {
            finalIntensity = FlareIntensityMax;

        }
        else if (AccessAtmosGatorScript.WeatherNow == AtmosGator.WeatherStatuses.partlyCloudy)
        {
            finalIntensity = FlareIntensityMid;
        }
        else
        {
            finalIntensity = FlareIntensityMin;
        }

        // Extra flare brightness during the last 20 seconds of AfterNoon before SunSet.
        if (_tod == TimeOfDay.AfterNoon && (SunSet - _timeOfDay) < 20f)
        {
            finalIntensity += 0.3f;
        }



        /*Ambient Light stuff*/
        ambLightRampModifier = ambLightRampModifier + ambLightGradientRampSteps * Time.deltaTime;

        if (ambLightRampModifier > 1f)
        {
            ambLightRampModifier -= 1f;
        }
        if (ambLightRampModifier < 0)
        {
            ambLightRampModifier = 0f;
        }



        EquatorGradientColNow = EquatorGradient.Evaluate(ambLightRampModifier);
        ambLightIntensityNow = this.AmbLightSkyIntCurve.Evaluate(ambLightRampModifier);


        //Weather Attenuation.
        if (AccessAtmosGatorScript.WeatherNow != AtmosGator.WeatherStatuses.clear)
        {
            //Cloud shadows thing
            if (AmbLightCloudsShadows)
            {
                // Cloud-shadow cycle, using the defaults of time 20 and speed 12: for 20 seconds
                // the attenuator rises 12 points per second, it holds from 20 to 24 seconds, falls
                // from 24 to 40, then the timer resets. The attenuator is clamped to 0–100 and
                // keeps its value when the weather clears.
                AmbLightCloudsShadowsTimer += Time.deltaTime;

                if (AmbLightCloudsShadowsTimer < AmbLightCloudsShadowsTime)
                {

                    AmbLightAttenuator = AmbLightAttenuator + AmbLightCloudsSpeed * Time.deltaTime;

                }
                else if (AmbLightCloudsShadowsTimer >= AmbLightCloudsShadowsTime)
                {
                    if (AmbLightCloudsShadowsTimer > AmbLightCloudsShadowsTime * 2f)
                    {
                        AmbLightCloudsShadowsTimer = 0f;
                    }
                    else if (AmbLightCloudsShadowsTimer > AmbLightCloudsShadowsTime + 4f)
                    {
                        AmbLightAttenuator = AmbLightAttenuator - AmbLightCloudsSpeed * Time.deltaTime;
                    }
                }

                AmbLightAttenuator = Mathf.Clamp(AmbLightAttenuator, 0f, 100f);

            }

            EquatorGradientColNow.r = EquatorGradientColNow.r - ((EquatorGradientColNow.r / 100) * AmbLightAttenuator);
            EquatorGradientColNow.g = EquatorGradientColNow.g - ((EquatorGradientColNow.g / 100) * AmbLightAttenuator);
            EquatorGradientColNow.b = EquatorGradientColNow.b - ((EquatorGradientColNow.b / 100) * AmbLightAttenuator);

            // The ambient intensity target moves only part of the way toward the attenuated value
            // each frame, and the SmoothDamp further down damps it again.
            float intFinalValue = ambLightIntensityNow - ((ambLightIntensityNow / 100) * AmbLightAttenuator);
            ambLightIntensityNow = Mathf.Lerp(ambLightIntensityNow, intFinalValue, 1f * Time.deltaTime);
        }
        else
        {
            ambLightIntensityNow = Mathf.Lerp(ambLightIntensityNow, ambLightIntensityNow, 1f * Time.deltaTime);
        }


        // The current colour is read from the RenderSettings field that matches the mode. The
        // three channels are then damped with separate velocity fields and written back according
        // to the mode.
        if (AmbLightUseGradient == true)
        {

            if (AmbientLightMode == AmbientLightModes.Trilight)
            {
                finalEquatorColor = RenderSettings.ambientEquatorColor;
            }
            else
            {
                finalEquatorColor = RenderSettings.ambientLight;
            }

            finalEquatorColor.r = Mathf.SmoothDamp(RenderSettings.ambientLight.r, EquatorGradientColNow.r, ref ambLightRefSpeedRed, AmbientLightSpeed);
            finalEquatorColor.g = Mathf.SmoothDamp(RenderSettings.ambientLight.g, EquatorGradientColNow.g, ref ambLightRefSpeedGreen, AmbientLightSpeed);
            finalEquatorColor.b = Mathf.SmoothDamp(RenderSettings.ambientLight.b, EquatorGradientColNow.b, ref ambLightRefSpeedBlue, AmbientLightSpeed);

            if (AmbientLightMode == AmbientLightModes.Trilight)
            {
                RenderSettings.ambientEquatorColor = finalEquatorColor;
                RenderSettings.ambientSkyColor = finalEquatorColor;

            }
            else if (AmbientLightMode == AmbientLightModes.Color)
            {
                RenderSettings.ambientLight = finalEquatorColor;
            }
            else if (AmbientLightMode == AmbientLightModes.Skybox)
            {
                RenderSettings.ambientLight = finalEquatorColor;
            }
        }



        //Out
        ambLightIntensityNow = Mathf.SmoothDamp(RenderSettings.ambientIntensity, ambLightIntensityNow, ref ambLightRefSpeedIntensity, AmbientLightSpeed); //[idle intensity]
        //Intensity
        if (AmbLightDynIntensity == true)
        {
            RenderSettings.ambientIntensity = ambLightIntensityNow;
        }
        /*END of Ambient*/



        for (int i = 0; i < _satScripts.Length; i++)
        {

            // Sun intensity and flare brightness damp with separate velocities. Flare uses
            // FlareInOutTime, so it can respond faster or slower than the light. The moon's colour
            // follows the sun's gradient colour in this path.
            if (_satScripts[i].HasLight)
            {
                if (!_satScripts[i].IsMoon)//sun
                {
                    float initialDirIntensity = _satScripts[i].GetComponent<Light>().intensity;
                    float initFlareIntensity = Satellites[i].GetComponent<LensFlare>().brightness;
                    //Lights

                    Satellites[i].GetComponent<Light>().intensity = Mathf.SmoothDamp(initialDirIntensity, finalSunLightIntensity, ref sunLightIntensityRefSpeed, DirLightsSpeed);
                    Satellites[i].GetComponent<Light>().color = finalDirLightsColor;
                    //Flares

                    Satellites[i].GetComponent<LensFlare>().brightness = Mathf.SmoothDamp(initFlareIntensity, finalIntensity, ref sunFlareIntensityRefSpeed, FlareInOutTime);

                }
                else
                {
                    //Lights
                    float initialSatIntensity = _satScripts[i].GetComponent<Light>().intensity;
                    Satellites[i].GetComponent<Light>().intensity = Mathf.SmoothDamp(initialSatIntensity, finalSatIntensity, ref satlLightIntensityRefSpeed, DirLightsSpeed);
                    Satellites[i].GetComponent<Light>().color = finalDirLightsColor;
                }
            }
        }

    }

    /// <summary>
    /// Reset version of fog, done only when RenderSettings.fog is on. It advances the fog ramp by
    /// _timeOfDay, picks the colour (gradient, cube-map sample or unchanged for FixColor), then
    /// sets exponential density or linear distances directly from the clear or overcast variants.
    /// </summary>
    void SetFog()
    {
        if (RenderSettings.fog)
        {
            // Accumulates like the other ramps, so it must be 0 on entry.
            fogGradientRampModifier = fogGradientRampModifier + fogGradientRampSteps * _timeOfDay;

            if (fogGradientRampModifier > 1f)
            {
                fogGradientRampModifier -= 1f;

            }

            if (FogColorMode == FogColorModes.GrabFromGradient)
            {
                fogGradientColNow = FogGradient.Evaluate(fogGradientRampModifier);

                if (!CheckForClearWeather())
                {
                    fogGradientColNow.r = fogGradientColNow.r - ((fogGradientColNow.r / 100) * FogDesaturate);
                    fogGradientColNow.g = fogGradientColNow.g - ((fogGradientColNow.g / 100) * FogDesaturate);
                    fogGradientColNow.b = fogGradientColNow.b - ((fogGradientColNow.b / 100) * FogDesaturate);
                }

                RenderSettings.fogColor = fogGradientColNow;

            }
            else if (FogColorMode == FogColorModes.GrabFromCubeMap)
            {
                if (cubeMapColorGrabber != null && cubeMapColorGrabber.Initialized)
                {
                    RenderSettings.fogColor = cubeMapColorGrabber.PickColorAtSpot();
                }
                else
                {
                    if (EGState == EGStates.Dev)
                        Debug.LogWarning("cubeMapColorGrabber is null or not Initialized!!//TODO");
                }

            }

            // Clear or partly cloudy uses the clear curve or BaseExpFogDensity; other weather uses
            // the overcast curve or OvcExpFogDensity.
            if (FogType == FogTypes.Exp)//exp fog
            {
                if (CheckForClearWeather())//0 = clear //1 = partly
                    //if the weather is clear or partly cloudy the fog uses the clear curve or the fixed Inspector Density
                {
                    if (ExpFogUsesCurves == false)
                    {
                        RenderSettings.fogDensity = this.BaseExpFogDensity;
                    }
                    else
                    {
                        RenderSettings.fogDensity = FogClearDensity.Evaluate(fogGradientRampModifier);
                    }
                }
                else
                {
                    if (ExpFogUsesCurves == false)
                    {
                        RenderSettings.fogDensity = OvcExpFogDensity;
                    }
                    else
                    {
                        RenderSettings.fogDensity = FogOvercastDensity.Evaluate(fogGradientRampModifier);
                    }
                }


            }
            else if (FogType == FogTypes.Linear)//linear fog
            {

                // Linear fog takes both distances from the curves at the fog ramp. There is no
                // fixed-value option here.
                if (CheckForClearWeather())
                {
                    RenderSettings.fogEndDistance = LFogEndClear.Evaluate(fogGradientRampModifier);
                    RenderSettings.fogStartDistance = LFogStartClear.Evaluate(fogGradientRampModifier);
                }
                else
                {
                    RenderSettings.fogEndDistance = LFogEndOvc.Evaluate(fogGradientRampModifier);
                    RenderSettings.fogStartDistance = LFogStartOvc.Evaluate(fogGradientRampModifier);
                }
            }
        }
    }

    /// <summary>
    /// Per-frame fog. It advances the ramp, damps the gradient colour channel by channel or samples
    /// the cube map, then, depending on fogDyn, damps density or linear distances toward
    /// weather-dependent targets. When fog is off in RenderSettings nothing runs, including the
    /// ramp, so it falls out of step with the other ramps.
    /// </summary>
    void AdjustFog()
    {
        if (RenderSettings.fog)
        {
            fogGradientRampModifier = fogGradientRampModifier + fogGradientRampSteps * Time.deltaTime;

            if (fogGradientRampModifier > 1f)
            {
                fogGradientRampModifier -= 1f;
            }

            if (FogColorMode == FogColorModes.GrabFromGradient)
            {
                fogGradientColNow = FogGradient.Evaluate(fogGradientRampModifier);

                if (!CheckForClearWeather())
                {
                    fogGradientColNow.r = fogGradientColNow.r - ((fogGradientColNow.r / 100) * FogDesaturate);
                    fogGradientColNow.g = fogGradientColNow.g - ((fogGradientColNow.g / 100) * FogDesaturate);
                    fogGradientColNow.b = fogGradientColNow.b - ((fogGradientColNow.b / 100) * FogDesaturate);
                }


                fogFinalColor = RenderSettings.fogColor;
                fogFinalColor.r = Mathf.SmoothDamp(RenderSettings.fogColor.r, fogGradientColNow.r, ref fogRefSpeedRed, FogColorSpeed);
                fogFinalColor.g = Mathf.SmoothDamp(RenderSettings.fogColor.g, fogGradientColNow.g, ref fogRefSpeedGreen, FogColorSpeed);
                fogFinalColor.b = Mathf.SmoothDamp(RenderSettings.fogColor.b, fogGradientColNow.b, ref fogRefSpeedBlue, FogColorSpeed);
                RenderSettings.fogColor = fogFinalColor;

            }
            else if (FogColorMode == FogColorModes.GrabFromCubeMap)
            {
                if (cubeMapColorGrabber != null && cubeMapColorGrabber.Initialized)
                {
                    RenderSettings.fogColor = cubeMapColorGrabber.PickColorAtSpot();
                }
                else
                {
                    if (EGState == EGStates.Dev)
                        Debug.LogWarning("cubeMapColorGrabber is null or not Initialized!!TODO");
                }

            }

            // EGFog recomputes targets from weather and curves. Free mode skips target computation
            // and damps exponential density toward the last fogDensityValue.
            if (fogDyn == FogDynamics.EGFog)
            {
                if (FogType == FogTypes.Exp)
                {
                    float density = 0f;
                    float fogSmoothSpeedValue = 0f;
                    fogSmoothSpeedValue = fogSpeedModifier;

                    if (CheckForClearWeather())
                    {
                        if (ExpFogUsesCurves == false)
                        {
                            // With ExpFogFullClear, a fully clear sky targets zero density, while
                            // partly cloudy still uses the base density.
                            if (ExpFogFullClear == false)
                            {
                                fogDensityValue = this.BaseExpFogDensity;
                            }
                            else
                            {
                                if (AccessAtmosGatorScript.WeatherNow == AtmosGator.WeatherStatuses.clear)
                                {
                                    fogDensityValue = 0f;
                                }
                                else
                                {
                                    fogDensityValue = BaseExpFogDensity;
                                }
                            }
                        }
                        else
                        {
                            fogDensityValue = FogClearDensity.Evaluate(fogGradientRampModifier);
                        }
                    }
                    else
                    {
                        if (ExpFogUsesCurves == false)
                        {
                            fogDensityValue = OvcExpFogDensity;
                        }
                        else
                        {
                            fogDensityValue = FogOvercastDensity.Evaluate(fogGradientRampModifier);
                        }
                    }
                    density = RenderSettings.fogDensity;
                    // Density approaches its target with smooth time fogSpeedModifier, default 0.5
                    // seconds. The velocity is kept in fogExpRefSpeed.
                    RenderSettings.fogDensity = Mathf.SmoothDamp(density, fogDensityValue, ref fogExpRefSpeed, fogSmoothSpeedValue);

                }
                else if (FogType == FogTypes.Linear)
                {
                    float FogStartValue = 0f;
                    float FogEndValue = 0f;
                    float fogSmoothSpeedValue = 0f;
                    fogSmoothSpeedValue = fogSpeedModifier;


                    FogStartValue = RenderSettings.fogStartDistance;
                    FogEndValue = RenderSettings.fogEndDistance;

                    if (CheckForClearWeather())
                    {
                        FogLinEndValue = LFogEndClear.Evaluate(fogGradientRampModifier);
                        FogLinStartValue = LFogStartClear.Evaluate(fogGradientRampModifier);
                    }
                    else
                    {
                        FogLinEndValue = LFogEndOvc.Evaluate(fogGradientRampModifier);
                        FogLinStartValue = LFogStartOvc.Evaluate(fogGradientRampModifier);
                    }
                    RenderSettings.fogEndDistance = Mathf.SmoothDamp(FogEndValue, FogLinEndValue, ref fogLinEndRefSpeed, fogSmoothSpeedValue);
                    RenderSettings.fogStartDistance = Mathf.SmoothDamp(FogStartValue, FogLinStartValue, ref fogLinStartRefSpeed, fogSmoothSpeedValue);
                }
            }
            else
            {
                // Free-mode exponential damping reuses the linear-end velocity field, and linear
                // fog is left unchanged.
                if (FogType == FogTypes.Exp)
                {
                    float density = 0f;
                    float fogSmoothSpeedValue = 0f;
                    fogSmoothSpeedValue = fogSpeedModifier;

                    density = RenderSettings.fogDensity;
                    RenderSettings.fogDensity = Mathf.SmoothDamp(density, fogDensityValue, ref fogLinEndRefSpeed, fogSmoothSpeedValue);

                }
            }
        }
    }

    /// <summary>
    /// Subscribed in OnEnable and removed in OnDisable. It switches the ambience audio snapshot to
    /// the new weather and lets the optional pro features react.
    /// </summary>
    void WeatherIsChanged()
    {
        ResetAAGWexMixer();

        if (accessEGProFeats != null)
        {
            accessEGProFeats.WexChanges();
        }
    }


    void OnDisable()
    {
        EGEventsManager.OnWexChanged -= WeatherIsChanged;
    }

    /// <summary>
    /// Sets run flags from DemoMode or EGState, seeds AtmosGator from stored scene state or
    /// Inspector values, and enables the events manager and ambience audio. It also configures
    /// RenderSettings fog, camera fading, pro features and the child objects for stars, landscape,
    /// GUI and FPS display.
    /// </summary>
    void SetUpComponents()
    {

        #region EGState_Controls
        // DemoMode forces GUI and events on and initializes the file manager. In the editor it
        // reads from a project-relative Xml folder; in a player build it passes true and an empty
        // path.
        if (DemoMode)
        {
            EnableGui = true;
            EventsManagerOn = true;
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                //Change it to a path that suits you better and make sure to reimport the library!
                STL_FileManager.Instance.Initialize(false, "EnvironmentGator/Resources/Xml");
            }
            else
            {
                //Always make sure this is set to true before any build!
                STL_FileManager.Instance.Initialize(true, string.Empty);
            }

        }
        else
        {
            if (EGState == EGStates.Dev)
            {
                EnableGui = true;
            }
            else if (EGState == EGStates.Build)
            {
                EnableGui = false;
                EventsManagerOn = true;
            }
        }
        // With scene loading enabled and a SceneLoadManager present, the stored hour, season and
        // weather replace the Inspector values. Orbit and geometry are rebuilt because the season
        // may have changed the sun pivot. Without a manager, the Inspector values are used and a
        // manager instance is initialized.
        if (SceneLoadOption == OnSceneLoadOptions.Enabled)
        {
            if (FindObjectOfType<SceneLoadManager>())
            {
                SceneLoadManager accessSLM = FindObjectOfType<SceneLoadManager>();
                _startAt = accessSLM.startAt;
                SetCurrentSeason(accessSLM.season);
                SetOrbitalParameters();
                SetUpGeo();
                // The weather engine type is always restored as dynamic, whatever was stored.
                SetCurrenWexParameters(accessSLM.currentWex, accessSLM.forecast, "dyn");
                accessSLM = null;
            }
            else
            {
                //We start with this or the input of the editor.
                AccessAtmosGatorScript.WeatherNow = weatherAtStart;
                AccessAtmosGatorScript.WeatherForecast = forecastWeather;
                AccessAtmosGatorScript.CurrentSeason = currentSeason;

                AccessAtmosGatorScript.WexType = wexType;
                AccessAtmosGatorScript.wexChangeProbabilty = Variability;

                SceneLoadManager.Instance.Initialize();
            }
        }
        else
        {
            //We start with this or the input of the editor.
            AccessAtmosGatorScript.WeatherNow = weatherAtStart;
            AccessAtmosGatorScript.WeatherForecast = forecastWeather;
            AccessAtmosGatorScript.CurrentSeason = currentSeason;

            AccessAtmosGatorScript.WexType = wexType;
            AccessAtmosGatorScript.wexChangeProbabilty = Variability;
        }

        #endregion

       

        #region EventsManagerContols
        // EGEventsManager.Instance is used elsewhere, such as by GetDayInPercentage, whether or
        // not this initialization ran.
        if (EventsManagerOn)
            EGEventsManager.Instance.Initialize();
        #endregion
        if (UseAmbienceAudioGator == false)
        {
            accessAAG.enabled = false;
        }
        else
        {
            accessAAG.enabled = true;
        }

        #region RenderSettingsControl

        // UseFog only turns RenderSettings fog on or off and sets its mode once. The fog methods
        // check RenderSettings.fog again each frame, so other code can toggle it.
        if (UseFog == false)
        {
            RenderSettings.fog = false;
        }
        else
        {
            if (FogType == FogTypes.Exp)
            {
                RenderSettings.fogMode = FogMode.Exponential;

            }
            else
            {
                RenderSettings.fogMode = FogMode.Linear;
            }

            RenderSettings.fog = true;
        }
        #endregion

        #region CameraControl
        // When no camera is listed, Camera.main is added, so a scene without a MainCamera-tagged
        // camera leaves a null entry here.
        if (Cameras.Count == 0)
        {
            Cameras.Add(Camera.main);
        }

        if (CameraFadeOn == true)
        {
            if (!Cameras[0].GetComponent<CameraFade>())
            {
                Cameras[0].gameObject.AddComponent<CameraFade>();
            }
            Cameras[0].GetComponent<CameraFade>().enabled = true;
        }
        else
        {
            if (Cameras[0].GetComponent<CameraFade>())
            {
                Cameras[0].GetComponent<CameraFade>().enabled = false;
            }
        }
        #endregion

        #region StarFieldControls
        // With pro features available, the component is added if missing and its reference cached.
        // Otherwise the reference is cleared so WeatherIsChanged and TimeHookUp skip it.
        if (EGProFeatsAvail)
        {
            if (!gameObject.GetComponent<EGPro_Features>())
            {
                gameObject.AddComponent<EGPro_Features>();
                accessEGProFeats = transform.GetComponent<EGPro_Features>();
            }
            else if (accessEGProFeats == null)
            {
                accessEGProFeats = transform.GetComponent<EGPro_Features>();
            }
        }
        else
        {
            accessEGProFeats = null;
        }

        #endregion

        #region Stars

        // The star fade values are passed here, before Start. The seasonal shift applied in
        // KGScanAndPerform therefore reaches StarsGator only if it reads them again later.
        if (StarsGatorOn == true)
        {
            transform.Find("StarsGator").gameObject.SetActive(true);
            transform.Find("StarsGator").gameObject.GetComponent<StarsGator>().SetFadeTime(StarfieldIN, StarfieldOUT);
        }
        else
        {
            transform.Find("StarsGator").gameObject.SetActive(false);
        }


        #endregion

        #region LandScapeSetUp
        if (LandScape)
        {
            transform.Find("EGLandScape").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("EGLandScape").gameObject.SetActive(false);
        }

        #endregion

        #region GUIControl
        //Controls The debugger.
        if (EnableGui)
        {
            transform.Find("EGGUI").transform.gameObject.SetActive(true);
        }
        else
        {
            transform.Find("EGGUI").transform.gameObject.SetActive(false);
        }
        #endregion

        #region FPSGUI

        if (FpsHudOn == false)
        {
            transform.Find("FPSHUD").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("FPSHUD").gameObject.SetActive(true);
        }


        #endregion

    }

    /// <summary>
    /// Season sets a base pivot offset: 0 for spring and autumn, -0.5 for winter, 0.5 for summer.
    /// SunArc is added and the sum is clamped to between -1 and 1. For example, summer with a
    /// SunArc of 0.7 gives 1.2, clamped to 1.
    /// </summary>
    void SetOrbitalParameters()
    {
        if ((currentSeason == AtmosGator.Seasons.Autumn) || (currentSeason == AtmosGator.Seasons.Spring))
        {
            sunPivotToSeason = 0f;
        }
        else if (currentSeason == AtmosGator.Seasons.Winter)
        {
            sunPivotToSeason = -0.5f;
        }
        else if (currentSeason == AtmosGator.Seasons.Summer)
        {
            sunPivotToSeason = 0.5f;
        }

        sunPivotToSeason += SunArc;

        if (sunPivotToSeason < -1)
        {
            sunPivotToSeason = -1f;
        }
        if (sunPivotToSeason > 1)
        {
            sunPivotToSeason = 1;
        }
    }

    /// <summary>
    /// Scales the world child uniformly to WorldRadius, at least 100, and moves it down by one full
    /// radius. It then places the sun pivot, scales the Sky child, and measures the gap between
    /// ground and atmosphere before hiding Sky and Ground. With a radius of 100 and SkyScale 1.025,
    /// the world sits at y = -100 and the gap is 2.5.
    /// </summary>
    void SetUpGeo()
    {
        #region WorldScaling

        if (WorldRadius < 100f)
        {
            WorldRadius = 100f;
        }

        WorldPositionOffset = WorldRadius / 2;

        //Scaling & Positioning the world.
        Transform worldObj = transform.Find(GameWorldName).transform;
        worldObj.localScale = new Vector3(WorldRadius, WorldRadius, WorldRadius);
        worldObj.position = new Vector3(0, -WorldPositionOffset * 2f, 0);


        sunPivot = worldObj.Find("SOP").transform;//sunOrbitPivot
        // The pivot is placed relative to this object's position at sunPivotToSeason times half
        // the radius. With 0.5 and a radius of 100, it sits 25 units above.
        sunPivot.transform.position = myTransform.position + Vector3.up * sunPivotToSeason * WorldPositionOffset;//upside dowm cartesian planes means that y is z and z is y.
        worldObj.Find("Sky").localScale = new Vector3(SkyScale, SkyScale, SkyScale);

        // Read from localScale.y after it has just been set, so this equals WorldRadius ×
        // (SkyScale − 1).
        DistanceGroundAtmos = (WorldRadius * worldObj.Find("Sky").localScale.y) - WorldRadius;
        worldObj.Find("Sky").gameObject.SetActive(false);
        worldObj.Find("Ground").gameObject.SetActive(false);


        #endregion
    }



    /// <summary>
    /// Returns percentageOutput percent of total. For example, 200 and 25 give 50.
    /// </summary>
    float FindPercentage(float total, float percentageOutput)
    {
        float resultPercentage = 0f;
        resultPercentage = (total / 100) * percentageOutput;
        return resultPercentage;
    }


    void OnDestroy()
    {
        // Stores the clock hour and lowercase season and weather names. SetCurrentSeason and
        // SetCurrenWexParameters match these lowercase forms when the next scene loads, for
        // example "partlycloudy" for partlyCloudy.
        if (SceneLoadOption == OnSceneLoadOptions.Enabled)
        {
            //HARDCODE WARNING!!
            SceneLoadManager.Instance.StoreValues(_InGameClockHour, AccessAtmosGatorScript.CurrentSeason.ToString().ToLower(),
                AccessAtmosGatorScript.WeatherNow.ToString().ToLower(), AccessAtmosGatorScript.WeatherForecast.ToString().ToLower());
        }
    }




    /// <summary>
    /// ALONG THIS THE INTERNAL WEX MIGHT CHANGE ON START FOR THE SEASON CORRECTION(START) THUS CHANGE THE EG BACKGROUND ASWELL!! <see cref="WeatherIsChanged"/>
    /// </summary>
	public void TimeHookUp()
    {

        // Dynamic weather is switched to fixed for the duration of the jump, so no weather change
        // starts halfway, and restored at the end.
        bool isOngoingTransition = false;

        if (AccessAtmosGatorScript.WexType == AtmosGator.WeatherEngineTypes.Dyn)
        {
            AccessAtmosGatorScript.WexType = AtmosGator.WeatherEngineTypes.Fix;
            isOngoingTransition = true;
        }


        //Reset to zero basically every value that could be setted atcourrent play time
        _tod = TimeOfDay.Idle;

        if (SkyBoxMode == SkyBoxModes.Blend2CubeMaps || SkyBoxMode == SkyBoxModes.Blend6x6)
        {
            RenderSettings.skybox.SetFloat("_Blend", 0f);
        }
        else if (SkyBoxMode == SkyBoxModes.Blend3CubeMaps)
        {
            RenderSettings.skybox.SetFloat("_Blend", 0f);
            RenderSettings.skybox.SetFloat("_BlendC", 0f);
        }

        // Every accumulator the reset paths add to is zeroed here. Without this,
        // SetEnvStartSettings would add the new elapsed time on top of the old ramps. Day count
        // and weekday are left unchanged.
        _timeOfDay = 0f;
        _inGameClockHour = 0f;
        _inGameClockMinutes = 0f;
        TimeRampModifierUniversal = 0f;
        skyGradientRampModifier = 0f;

        sunLightGCRampModifier = 0f;
        ambLightRampModifier = 0f;
        fogGradientRampModifier = 0f;

        // Clouds and sphere layers get a before and an after call around the environment reset.
        if (AccessAtmosGatorScript.SimEGClouds)
        {
            AccessAtmosGatorScript.PrepareCloudsForHookUp(false);
        }


        GSpheresGator.Instance.PerformHookUp(false);





        // The midnight pose is restored for every satellite, not only the sun and moon as in
        // Start, because CelestialBodiesRotation(true) rotates relative to the current pose.
        for (int i = 0; i < Satellites.Length; i++)
        {
            Satellites[i].GetComponent<Satellite>().ResetToMidnightPos(WorldRadius, DistanceGroundAtmos);
        }

        // HookTimeAt is an hour from 0 to 24 and goes through the same clamp and conversion as the
        // start hour.
        SetEnvStartSettings(HookTimeAt);

        if (AccessAtmosGatorScript.SimEGClouds)
        {
            AccessAtmosGatorScript.PrepareCloudsForHookUp(true);
        }


        GSpheresGator.Instance.PerformHookUp(true);

        if (isOngoingTransition)
        {
            AccessAtmosGatorScript.WexType = AtmosGator.WeatherEngineTypes.Dyn;

        }

        if (UseAmbienceAudioGator)
        {
            ResetAAGWexMixer();
        }
        
        // Shafts are reinitialized only when pro features are available and enabled and module 0
        // is on. accessEGProFeats must have been set by SetUpComponents.
        if (EGProFeatsAvail && EGProEnabled && EGProModulesState[0]) //Has Crepuscular
        {
            accessEGProFeats.ShaftsInit();
        }

    }

    /// <summary>
    /// Runs once at Start in summer or winter. It shifts starfield fade values, then asks KeysGator
    /// to move the keys of the enabled gradients and curves by shcInCents for the season, and
    /// destroys the KeysGator instance afterwards.
    /// </summary>
    void KGScanAndPerform()
    {

        //These two lines jump abruptly starfield settings depending on Season and I dont want that.
        if (currentSeason == AtmosGator.Seasons.Summer)
        {
            // With the default correction of 2: summer gives IN + 4 and OUT − 3 (25 → 29, 75 →
            // 72), and winter gives IN − 2 and OUT + 3.
            StarfieldIN = StarfieldIN + (int)(_seasonalHourCorrection + 2f);
            StarfieldOUT = StarfieldOUT - (int)(_seasonalHourCorrection + 1f);//minus 1f
        }
        else if (currentSeason == AtmosGator.Seasons.Winter)
        {
            StarfieldIN = StarfieldIN - (int)(_seasonalHourCorrection);//compensation for the time start minus 2f
            StarfieldOUT = StarfieldOUT + (int)(_seasonalHourCorrection + 1f);
        }

        #region EnvKeysGator
        KeysGator.Instance.Initialize();

        #region Seasonal_Gradients_Treatments
        if (KGActiveGradients[0]) { KeysGator.Instance.AdjustGradientKeys(FogGradient, shcInCents, currentSeason); }
        if (KGActiveGradients[1]) { KeysGator.Instance.AdjustGradientKeys(SkyBoxGradient, shcInCents, currentSeason); }
        if (KGActiveGradients[2]) { KeysGator.Instance.AdjustGradientKeys(GSGradientOne, shcInCents, currentSeason); }
        if (KGActiveGradients[3]) { KeysGator.Instance.AdjustGradientKeys(EquatorGradient, shcInCents, currentSeason); }
        if (KGActiveGradients[4]) { KeysGator.Instance.AdjustGradientKeys(DirLightsGradient, shcInCents, currentSeason); }


        // Flag 6 mirrors the AtmosGator setting, so entry 6 is written here rather than read from
        // the Inspector.
        if (AccessAtmosGatorScript.KGGInternal == true)
        {
            KGActiveGradients[6] = true;
            KeysGator.Instance.AdjustGradientKeys(AccessAtmosGatorScript.ACFGradient, shcInCents, currentSeason);
        }
        else
        {
            KGActiveGradients[6] = false;
        }

        #endregion

        #region Seasonal_Curves_Treatments
        if (KGActiveCurves[0])
        {
            KeysGator.Instance.AdjustCurveKey(HDRCurve, shcInCents, currentSeason);
            KeysGator.Instance.AdjustCurveKey(AtmosThickness, shcInCents, currentSeason);
        }
        if (KGActiveCurves[1])
        {
            KeysGator.Instance.AdjustCurveKey(FogClearDensity, shcInCents, currentSeason);
            KeysGator.Instance.AdjustCurveKey(FogOvercastDensity, shcInCents, currentSeason);
            KeysGator.Instance.AdjustCurveKey(LFogStartClear, shcInCents, currentSeason);
            KeysGator.Instance.AdjustCurveKey(LFogEndClear, shcInCents, currentSeason);
            KeysGator.Instance.AdjustCurveKey(LFogStartOvc, shcInCents, currentSeason);
            KeysGator.Instance.AdjustCurveKey(LFogEndOvc, shcInCents, currentSeason);
        }


        if (KGActiveCurves[2]) { KeysGator.Instance.AdjustCurveKey(SunLightCurve, shcInCents, currentSeason); }
        if (KGActiveCurves[3]) { KeysGator.Instance.AdjustCurveKey(SatLightCurve, shcInCents, currentSeason); }
        #endregion

        KeysGator.Instance.DestroyInstance();
        #endregion
    }

    /// <summary>
    /// Maps a lowercase season name to both the AtmosGator and the local field. Unknown strings
    /// leave both unchanged.
    /// </summary>
    void SetCurrentSeason(string season)
    {
        switch (season)
        {
            case "summer":
                AccessAtmosGatorScript.CurrentSeason = AtmosGator.Seasons.Summer;
                currentSeason = AtmosGator.Seasons.Summer;
                break;
            case "winter":
                AccessAtmosGatorScript.CurrentSeason = AtmosGator.Seasons.Winter;
                currentSeason = AtmosGator.Seasons.Winter;
                break;
            case "autumn":
                AccessAtmosGatorScript.CurrentSeason = AtmosGator.Seasons.Autumn;
                currentSeason = AtmosGator.Seasons.Autumn;
                break;
            case "spring":
                AccessAtmosGatorScript.CurrentSeason = AtmosGator.Seasons.Spring;
                currentSeason = AtmosGator.Seasons.Spring;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Maps lowercase weather names for the current weather and forecast, and "dyn" or "fix" for
    /// the engine type. An unrecognised string leaves that value unchanged.
    /// </summary>
    void SetCurrenWexParameters(string currentwex, string forecast, string type)
    {
        switch (currentwex)
        {
            case "clear":
                AccessAtmosGatorScript.WeatherNow = AtmosGator.WeatherStatuses.clear;
                break;
            case "partlycloudy":
                AccessAtmosGatorScript.WeatherNow = AtmosGator.WeatherStatuses.partlyCloudy;
                break;
            case "overcast":
                AccessAtmosGatorScript.WeatherNow = AtmosGator.WeatherStatuses.overcast;
                break;
            case "lightrain":
                AccessAtmosGatorScript.WeatherNow = AtmosGator.WeatherStatuses.lightRain;
                break;
            case "heavyrain":
                AccessAtmosGatorScript.WeatherNow = AtmosGator.WeatherStatuses.heavyRain;
                break;
            case "lightsnow":
                AccessAtmosGatorScript.WeatherNow = AtmosGator.WeatherStatuses.lightSnow;
                break;
            case "heavysnow":
                AccessAtmosGatorScript.WeatherNow = AtmosGator.WeatherStatuses.heavySnow;
                break;
            default:
                break;
        }

        switch (forecast)
        {
            case "clear":
                AccessAtmosGatorScript.WeatherForecast = AtmosGator.WeatherStatuses.clear;
                break;
            case "partlycloudy":
                AccessAtmosGatorScript.WeatherForecast = AtmosGator.WeatherStatuses.partlyCloudy;
                break;
            case "overcast":
                AccessAtmosGatorScript.WeatherForecast = AtmosGator.WeatherStatuses.overcast;
                break;
            case "lightrain":
                AccessAtmosGatorScript.WeatherForecast = AtmosGator.WeatherStatuses.lightRain;
                break;
            case "heavyrain":
                AccessAtmosGatorScript.WeatherForecast = AtmosGator.WeatherStatuses.heavyRain;
                break;
            case "lightsnow":
                AccessAtmosGatorScript.WeatherForecast = AtmosGator.WeatherStatuses.lightSnow;
                break;
            case "heavysnow":
                AccessAtmosGatorScript.WeatherForecast = AtmosGator.WeatherStatuses.heavySnow;
                break;
            default:
                break;
        }

        switch (type)
        {
            case "dyn":
                AccessAtmosGatorScript.WexType = AtmosGator.WeatherEngineTypes.Dyn;
                wexType = AtmosGator.WeatherEngineTypes.Dyn;
                break;
            case "fix":
                AccessAtmosGatorScript.WexType = AtmosGator.WeatherEngineTypes.Fix;
                wexType = AtmosGator.WeatherEngineTypes.Fix;
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Selects the ambience audio snapshot by the weather enum's name, in its original casing.
    /// </summary>
    void ResetAAGWexMixer()
    {
        accessAAG.SetWeatherMixerSnapShots(AccessAtmosGatorScript.WeatherNow.ToString());
    }

    #region TEST

    //Initializes CubematColorGrabber
    private void InitCMColorGrabber()
    {
        // The grabber is created once and then initialized with the number of cube maps the mode
        // uses: 1 for static modes, 2 or 3 for blends. Blend6x6 and Procedural return without
        // initializing it, which makes fog cube-map sampling log a warning and CubeMapColorOut
        // return white.
        if (cubeMapColorGrabber == null)
        {
            cubeMapColorGrabber = new CubeMapColorGrabber();
        }

        if (SkyBoxMode == SkyBoxModes.Static6x6 || SkyBoxMode == SkyBoxModes.StaticCubeMap)
        {
            cubeMapColorGrabber.Initialize(1);
        }
        else if (SkyBoxMode == SkyBoxModes.Blend2CubeMaps)
        {
            cubeMapColorGrabber.Initialize(2);
        }
        else if (SkyBoxMode == SkyBoxModes.Blend3CubeMaps)
        {
            cubeMapColorGrabber.Initialize(3);
        }
        else if (SkyBoxMode == SkyBoxModes.Blend6x6)
        {
            return;
        }
        else if (SkyBoxMode == SkyBoxModes.Procedural)
        {
            return;
        }
    }

    /// <summary>
    /// Loads a scene by its build index through Application.LoadLevel.
    /// </summary>
    public void EGTestLoadLevel(int levelIndex)
    {
        Application.LoadLevel(levelIndex);
    }

    public void SwitchGodMode()
    {
    }

    private void TempInput()
    {
    }



    #endregion

}
