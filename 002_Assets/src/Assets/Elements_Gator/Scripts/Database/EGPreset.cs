/*
 * A serializable preset asset holds every setting of the sky and weather system: time of day,
 * latitude and season, four timed events, camera and post-effect switches, lighting curves, colour
 * gradients, celestial body parameters and weather data. Init is the reset path. It stores the
 * identity fields, overwrites a large subset of settings with defaults, creates fresh empty curves
 * and gradients, builds one weather condition per WeatherConditions value, sizes WeatherSequence
 * to the day phases and stamps the current date and time. The Checked properties wrap raw public
 * fields with clamping or snapping, and some of their getters write corrected values back into the
 * fields they read.
 */
using UnityEngine;
using System.Collections.Generic;
using DalvoDor.EGSystem.Enumerations;
using System;

namespace DalvoDor.EGSystem
{
    [System.Serializable]
    public class EGPreset : ScriptableObject
    {
        #region Enumerations
        /// <summary>
        /// WeatherSequence is sized from the count of these members, six, so each phase gets one
        /// slot.
        /// </summary>
        public enum DayPhases
        {
            Night,
            Dawn,
            Day,
            Noon,
            Dusk,
            Evening
        }
        public enum AmbientLightSources
        {
            Skybox,
            Gradient,
            Color
        }
        /// <summary>
        /// Numbering starts at 1, so Procedural is 1, Blend2CubeMaps is 2 and so on up to Solid at
        /// 8. The value 0 names no member, and the SkyBoxMode field initializer sets Procedural.
        /// </summary>
        public enum SkyBoxModes
        {
            Procedural = 1,
            Blend2CubeMaps,
            Blend3CubeMaps,
            Blend6x6,
            SingleCubeMap,
            Static6x6,
            Experimental,
            Solid
        }
        public enum WeatherSimulationTypes
        {
            Dynamic,
            Static
        }
        public enum DaysOfWeek
        {
            Sunday,
            Monday,
            Tuesday,
            Wednesday,
            Thursday,
            Friday,
            Saturday
        }
        public enum UFogModes
        {
            Linear,
            Exp,
            Exp2
        }
        public enum EGFogModes
        {
            Experimental,
            Default
        }
        /// <summary>
        /// CreateWeatherConditions walks the indices 0 to 3 and names each new EGWexCondition after
        /// the matching member, which relies on these values running contiguously from zero.
        /// </summary>
        public enum WeatherConditions
        {
            Clear,
            PartlyCloudy,
            Overcast,
            Storm
        }
        public enum TEVsRepeatModes
        {
            SingleDay,
            EveryDay
        }
        public enum Seasons
        {
            Summer,
            Autumn,
            Winter,
            Spring
        }
        #endregion
        #region Preset properties

        [UnityEngine.Header("PRESET INFOS")]
        public string Name;
        public string Description;
        public int ID;
        /// <summary>
        /// Hidden from the Inspector but still serialized because the field is public. Init sets it
        /// from its isWriteProtected argument.
        /// </summary>
        [HideInInspector]
        public bool WriteProtected;
        public bool isNew;
        /// <summary>
        /// Both strings are written by StampDateTime in the current culture's short formats, so
        /// their text varies with machine settings.
        /// </summary>
        public string dt_time;
        public string dt_date;

        /// <summary>
        /// DayCycleInMinutes is the length of a full day-night cycle in minutes. Init sets it to
        /// 30, and writing through CheckedDayCycleInMinutes turns 0 into 1.
        /// </summary>
        [UnityEngine.Header("TIME MODULE")]
        public float DayCycleInMinutes;
        public bool DayNightCycle;
        /// <summary>
        /// Start hour in decimal form; CheckedCycleStartMinutes reads its fractional part as a
        /// fraction of an hour.
        /// </summary>
        public float CycleStartTime;
        public float CycleStartMinutes;
        public float HookTimeAt;
        /// <summary>
        /// Only the setter checks the value. Exactly 0 becomes 1, so this path never stores a zero
        /// length, while negative values and direct writes to DayCycleInMinutes pass unchanged.
        /// </summary>
        public float CheckedDayCycleInMinutes
        {
            get
            {
                return DayCycleInMinutes;
            }
            set
            {
                if ( value == 0 )
                {
                    value = 1;
                }
                DayCycleInMinutes = value;
            }
        }
        /// <summary>
        /// Keeps the start time within 0 to 24. The getter also writes the clamped value back into
        /// CycleStartTime, so reading repairs an out-of-range serialized value; a stored 30 reads
        /// as 24 and stays 24.
        /// </summary>
        public float CheckedCycleStartTime
        {
            get
            {
                if ( CycleStartTime > 24 )
                {
                    CycleStartTime = 24;
                }
                if ( CycleStartTime < 0 )
                {
                    CycleStartTime = 0;
                }
                return CycleStartTime;
            }
            set
            {
                if ( value > 24 )
                {
                    value = 24;
                }
                if ( value < 0 )
                {
                    value = 0;
                }
                CycleStartTime = value;
            }
        }
        /// <summary>
        /// Derives whole minutes from the fractional hour. The fraction is scaled by 100 into
        /// CycleStartMinutes, then 0.6 times that is rounded. For CycleStartTime 6.5 the fraction
        /// 0.5 gives 50, and 0.6 times 50 returns 30; for 6.25 it gives 25 and returns 15. The
        /// getter stores the 0 to 100 scaled value into CycleStartMinutes, not the returned
        /// minutes.
        /// </summary>
        public float CheckedCycleStartMinutes
        {
            get
            {
                CycleStartMinutes = ( CheckedCycleStartTime - Mathf.Floor ( CheckedCycleStartTime ) ) * 100;
                if ( Mathf.Round ( 0.6f * CycleStartMinutes ) > 59.9999f )
                {
                    CycleStartMinutes -= 60;
                }
                if ( Mathf.Round ( 0.6f * CycleStartMinutes ) < 0 )
                {
                    CycleStartMinutes = 1;
                }
                return Mathf.Round ( 0.6f * CycleStartMinutes );
            }
        }
        public float Latitude;
        /// <summary>
        /// Written only by the CheckedLatitude getter, as the clamped latitude times pi over 180.
        /// </summary>
        public float LatitudeInRadian;
        public float DawnOffsetBySeason;
        public float DuskOffsetBySeason;

        public float SunMaxHeight;
        public DayPhases currentDayPhase;
        public DaysOfWeek Today;
        public int WeekCount;

        public Seasons CurrentSeason;

        /// <summary>
        /// The getter clamps Latitude to -90..90 and refreshes LatitudeInRadian, so
        /// LatitudeInRadian is current only after a read through this property. The setter snaps
        /// values into four bands: values strictly between -45 and 0 become -45, values below -45
        /// become -90, values between 0 and 45 become 45, and values above 45 become 90. Exactly 0,
        /// 45 and -45 pass unchanged, so 30 is stored as 45 and 60 as 90.
        /// </summary>
        public float CheckedLatitude
        {
            get
            {
                Latitude = Mathf.Clamp ( Latitude, -90, 90 );
                LatitudeInRadian = 0.0174532924f * Latitude;
                return Latitude;
            }
            set
            {
                if ( value < 0 && value > -45 )
                {
                    value = -45;
                }
                else if ( value < 0 && value < -45 )
                {
                    value = -90;
                }
                else if ( value > 0 && value < 45 )
                {
                    value = 45;
                }
                else if ( value > 0 && value > 45 )
                {
                    value = 90;
                }
                Latitude = value;
            }
        }

        /// <summary>
        /// Only the setter limits WeekCount to 1 to 4, so 0 becomes 1 and 7 becomes 4; the getter
        /// returns whatever is stored.
        /// </summary>
        public int CheckedWeekCount
        {
            get
            {
                return WeekCount;
            }
            set
            {
                if ( value < 1 )
                {
                    value = 1;
                }
                if ( value > 4 )
                {
                    value = 4;
                }
                WeekCount = value;
            }
        }

        /// <summary>
        /// The Freeze flags are public and serialized but hidden from the Inspector.
        /// </summary>
        [HideInInspector]
        public bool FreezeSatellites;
        [HideInInspector]
        public bool FreezeSkyGradient;
        [HideInInspector]
        public bool FreezeGlobalIllumination;
        [HideInInspector]
        public bool FreezeSkyBox;
        [HideInInspector]
        public bool FreezeCloudsGradient;
        [HideInInspector]
        public bool FreezeFog;
        [HideInInspector]
        public bool FreezeSkyBoxHdr;

        /// <summary>
        /// EGEventsOn gets its true value from its field initializer. Init does not reset it, so
        /// the flag keeps any prior value when a preset is re-initialized.
        /// </summary>
        [UnityEngine.Header("EVENTS MODULE")]
        public bool EGEventsOn = true;

        /// <summary>
        /// Each of the four timed-event slots is made of an active flag, a time, a day and a repeat
        /// mode carrying the same number. The slots use the same 1 to 4 numbering as ClampTEVs and
        /// EGEvents.TrigTimedEvent.
        /// </summary>
        public bool TEV1_isActive;
        public bool TEV2_isActive;
        public bool TEV3_isActive;
        public bool TEV4_isActive;

        /// <summary>
        /// x holds the hour and y the minute, as ClampTEVs treats them.
        /// </summary>
        public Vector2 TEV1_hh_mins;
        public Vector2 TEV2_hh_mins;
        public Vector2 TEV3_hh_mins;
        public Vector2 TEV4_hh_mins;

        public DaysOfWeek TEV1_Day;
        public DaysOfWeek TEV2_Day;
        public DaysOfWeek TEV3_Day;
        public DaysOfWeek TEV4_Day;

        public TEVsRepeatModes TEV1_repeat = TEVsRepeatModes.EveryDay;
        public TEVsRepeatModes TEV2_repeat = TEVsRepeatModes.EveryDay;
        public TEVsRepeatModes TEV3_repeat = TEVsRepeatModes.EveryDay;
        public TEVsRepeatModes TEV4_repeat = TEVsRepeatModes.EveryDay;
        #region Limiters
        /// <summary>
        /// Clamps the time vector of the one slot chosen by pTEVNumber 1 to 4. The hour is kept
        /// within 0..24 and a negative minute becomes 0, so (-3, -5) becomes (0, 0) and (26, 10)
        /// becomes (24, 10). Any other number leaves every slot unchanged.
        /// </summary>
        public void ClampTEVs ( int pTEVNumber )
        {
            switch ( pTEVNumber )
            {
                case 1:
                    if ( TEV1_hh_mins.x > 24 )
                    {
                        TEV1_hh_mins.x = 24;
                    }
                    if ( TEV1_hh_mins.x < 0 )
                    {
                        TEV1_hh_mins.x = 0;
                    }
                    if ( TEV1_hh_mins.y > 59 )
                    {
                        TEV1_hh_mins.y = 1;
                    }
                    if ( TEV1_hh_mins.y < 0 )
                    {
                        TEV1_hh_mins.y = 0;
                    }
                    break;
                case 2:
                    if ( TEV2_hh_mins.x > 24 )
                    {
                        TEV2_hh_mins.x = 24;
                    }
                    if ( TEV2_hh_mins.x < 0 )
                    {
                        TEV2_hh_mins.x = 0;
                    }
                    if ( TEV2_hh_mins.y > 59 )
                    {
                        TEV2_hh_mins.y = 1;
                    }
                    if ( TEV2_hh_mins.y < 0 )
                    {
                        TEV2_hh_mins.y = 0;
                    }
                    break;
                case 3:
                    if ( TEV3_hh_mins.x > 24 )
                    {
                        TEV3_hh_mins.x = 24;
                    }
                    if ( TEV3_hh_mins.x < 0 )
                    {
                        TEV3_hh_mins.x = 0;
                    }
                    if ( TEV3_hh_mins.y > 59 )
                    {
                        TEV3_hh_mins.y = 1;
                    }
                    if ( TEV3_hh_mins.y < 0 )
                    {
                        TEV3_hh_mins.y = 0;
                    }
                    break;
                case 4:
                    if ( TEV4_hh_mins.x > 24 )
                    {
                        TEV4_hh_mins.x = 24;
                    }
                    if ( TEV4_hh_mins.x < 0 )
                    {
                        TEV4_hh_mins.x = 0;
                    }
                    if ( TEV4_hh_mins.y > 59 )
                    {
                        TEV4_hh_mins.y = 1;
                    }
                    if ( TEV4_hh_mins.y < 0 )
                    {
                        TEV4_hh_mins.y = 0;
                    }
                    break;
            }
        }
        #endregion


        /// <summary>
        /// Init turns WorldRadiusAuto on with a 500 offset and a 6000 far clip plane; WorldRadius
        /// itself is not set there.
        /// </summary>
        [UnityEngine.Header("SCENE MODULE")]
        public bool WorldRadiusAuto;
        public float CameraFarClipPlane;
        public float WorldRadius;
        public float WorldRadiusOffset;
        public float SpaceRadiusOffset;
        public float SkyRadiusOffset;

        public bool CameraHDROn;
        public bool CameraFXsOn;
        public float CameraFOV;
        public bool SunShaftsOn;
        public bool GlobalFogOn;
        public EGEnumerations.GlobalFogScaleMode GlobalFogScaleMode;
        public bool BloomOn;
        public bool FishEyeOn;
        public bool ColorCorrectionOn;
        public bool DepthOfFieldOn;
        public float FocalLength;
        public float Aperture;
        public float FocalSize;
        public bool VignettingOn;

        public bool AntialiasingOn;
        public UnityStandardAssets.ImageEffects.AAMode AAMode;

        public bool ToneMappingOn;
        public UnityStandardAssets.ImageEffects.Tonemapping.TonemapperType ToneMapperType;

        /// <summary>
        /// Init does not reset SunRotationCurve, unlike the other curves below, so it keeps its
        /// previous keys.
        /// </summary>
        [UnityEngine.Header("CURVES MODULE")]

        public AnimationCurve SunRotationCurve;
        public AnimationCurve SunLightIntensity;
        public AnimationCurve SatLightIntensity;
        public AnimationCurve AmbientLightIntensity;
        public AnimationCurve SkyExposure;
        public AnimationCurve AtmosThickness;
        public AnimationCurve _SkyIntensity;
        public AnimationCurve _SkyExponent1;
        public AnimationCurve StarsFieldMultiplier;
        public AnimationCurve SkyboxBlendAB;
        public AnimationCurve SkyboxBlendC;
        public AnimationCurve GFogHeight;
        public AnimationCurve GFogContrast;
        public AnimationCurve GFogTurbidity;
        public AnimationCurve FreeCurve_1;
        public AnimationCurve FreeCurve_2;
        public AnimationCurve FreeCurve_3;
        //Post FX
        public AnimationCurve BloomIntensity;
        public AnimationCurve SepBlurSpread;
        public AnimationCurve SunShaftIntensity;
        public AnimationCurve SunShaftBlurRadius;
        public AnimationCurve MaxRadius;
        public AnimationCurve MiddleGrey;

        /// <summary>
        /// Init replaces each gradient here with a new Gradient, discarding any configured colour
        /// keys.
        /// </summary>
        [UnityEngine.Header ( "GRADIENTS MODULE" )]

        public Gradient FogColor;
        public Gradient SunLightColor;
        public Gradient SunColor;
        public Gradient SkyTint;
        public Gradient SkyTopColor;
        public Gradient HorizonColor;
        public Gradient GroundTint;
        public Gradient AmbientSkyColor;
        public Gradient AmbientEquatorColor;
        public Gradient AmbientGroundColor;

        [UnityEngine.Header("CELESTIAL BODIES MODULE")]

        public float SunScale;
        public float MoonScale;
        /// <summary>
        /// StarsFieldTexture and SunFlare are asset references that Init leaves untouched.
        /// </summary>
        public Texture StarsFieldTexture;
        public float StarsFieldIntensityMax;
        public float StarsFieldIntensityMin;
        public Color StarsFieldColor;
        public Color MoonLightColor;
        public Color MoonMeshColor;
        public bool SunUsesMeshCircle;
        public Color SunMeshColor;
        /// <summary>
        /// Two-component emission settings; Init sets both to (0.5, 0.5).
        /// </summary>
        public Vector2 SunEmissBoostAtt;
        public Vector2 MoonEmissBoostAtt;
        public bool SunUsesFlare;
        public Flare SunFlare;
        public float SunBounceIntensity;
        public LightShadows SunShadows;
        public float SunShadowBias;
        public float SunShadowNormalBias;
        public float SunShadowStrength;
        public float SunShadowNearPlane;
        public LightType MoonLightType;
        public LightRenderMode MoonRenderMode;
        public float MoonBounceIntensity;
        public LightShadows MoonShadows;
        public float MoonShadowBias;
        public float MoonShadowNormalBias;
        public float MoonShadowStrength;
        public float MoonShadowNearPlane;
        public bool RotateSkyBox;
        public float SkyBoxRotationSpeed;
        public float SunIntensity;
        public EGEnumerations.EGSkyBoxTypes EGSkyBoxType;

        [UnityEngine.Header("ILLUMINATION MODULE")]
        public AmbientLightSources AmbientLightSource;

        /// <summary>
        /// CustomWeatherConditions is filled by CreateWeatherConditions, which appends without
        /// clearing, so repeated calls accumulate entries.
        /// </summary>
        [UnityEngine.Header("WEATHER MODULE")]
        public List<EGWexCondition> CustomWeatherConditions;
        public EGCloudsSet EGCloudsSet;
        public EGWexCondition WeatherNow;
        public EGWexCondition WeatherForecast;
        public WeatherSimulationTypes WeatherSimulationType;
        public EGFogModes EGFogMode;
        public UFogModes UFogMode;
        public float UnityFogDensity;
        public EGEnumerations.FogColorModes FogColorMode;
        public bool FogColorExperimental;
        public float FogColorV;
        public float FogColorS;

        /// <summary>
        /// One integer per DayPhases member; Init allocates it with six zeros.
        /// </summary>
        public int[] WeatherSequence;
        public bool UseElementsGator;
        public bool UseThunderSystem;

        [UnityEngine.Header("SKY MODULE")]
        public SkyBoxModes SkyBoxMode = SkyBoxModes.Procedural;

        #endregion


        void OnEnable ()
        {

        }

        /// <summary>
        /// Resets the preset to defaults. Identity fields come from the arguments, then many
        /// settings are overwritten. Fields it does not touch, such as the cycle start values,
        /// latitude, season, timed events, weather references and SunRotationCurve, keep their
        /// current values. Curves and gradients are replaced by new instances with no keys. The
        /// final steps build weather conditions, size WeatherSequence and stamp the date, in that
        /// order.
        /// </summary>
        public void Init ( string pName, int pID, string pDescription, bool pIsNew, bool isWriteProtected )
        {
            Name = pName;
            ID = pID;
            Description = pDescription;
            isNew = pIsNew;
            WriteProtected = isWriteProtected;

            //reset all:
            DayCycleInMinutes = 30;

            CameraFarClipPlane = 6000;
            WorldRadiusAuto = true;
            WorldRadiusOffset = 500;

            CameraFXsOn = false;
            SunShaftsOn = false;
            GlobalFogOn = false;
            UFogMode = UFogModes.Exp2;
            FogColorExperimental = false;
            GlobalFogScaleMode = EGEnumerations.GlobalFogScaleMode.ToWorldScale;
            BloomOn = false;
            FishEyeOn = false;
            ColorCorrectionOn = false;
            DepthOfFieldOn = false;
            FocalLength = 3.65f;
            FocalSize = 0.15f;
            Aperture = 0.14f;
            VignettingOn = false;

            AntialiasingOn = false;
            ToneMappingOn = false;

            SunScale = 0.4f;
            MoonScale = 0.25f;
            StarsFieldIntensityMin = 0f;
            StarsFieldIntensityMax = 1.8f;
            StarsFieldColor = new Color ( 0.8f, 0.7f, 0.6f, 0.4f );
            MoonLightColor = new Color ( 0.50f, 0.6f, 0.9f, 1f );
            SunBounceIntensity = 1f;
            SunShadows = LightShadows.Hard;
            SunShadowStrength = 1f;
            SunShadowBias = 0.3f;
            SunShadowNormalBias = 0.47f;
            SunShadowNearPlane = 0.25f;
            MoonLightType = LightType.Directional;
            MoonRenderMode = LightRenderMode.ForceVertex;
            MoonBounceIntensity = 0f;
            MoonShadows = LightShadows.Soft;
            MoonShadowStrength = 1f;
            MoonShadowBias = 0.1f;
            MoonShadowNormalBias = 0.4f;
            MoonShadowNearPlane = 1f;
            SunEmissBoostAtt = new Vector2 ( 0.5f, 0.5f );
            MoonEmissBoostAtt = new Vector2 ( 0.5f, 0.5f );
            RotateSkyBox = true;
            SkyBoxRotationSpeed = 0.1f;
            SunIntensity = 1.5f;
            EGSkyBoxType = EGEnumerations.EGSkyBoxTypes.Simple;
            FogColor = new Gradient ();
            SunLightColor = new Gradient ();
            SunColor = new Gradient ();
            SkyTint = new Gradient ();
            GroundTint = new Gradient ();
            AmbientSkyColor = new Gradient ();
            AmbientEquatorColor = new Gradient ();
            AmbientGroundColor = new Gradient ();
            SkyTopColor = new Gradient ();
            HorizonColor = new Gradient ();
            SunLightIntensity = new AnimationCurve ();
            SatLightIntensity = new AnimationCurve ();
            AmbientLightIntensity = new AnimationCurve ();
            SkyExposure = new AnimationCurve ();
            AtmosThickness = new AnimationCurve ();
            StarsFieldMultiplier = new AnimationCurve ();
            SkyboxBlendAB = new AnimationCurve ();
            SkyboxBlendC = new AnimationCurve ();
            GFogHeight = new AnimationCurve ();
            GFogContrast = new AnimationCurve ();
            GFogTurbidity = new AnimationCurve ();
            _SkyIntensity = new AnimationCurve ();
            _SkyExponent1 = new AnimationCurve ();
            FreeCurve_1 = new AnimationCurve ();
            FreeCurve_2 = new AnimationCurve ();
            FreeCurve_3 = new AnimationCurve ();
            //Post FX
            BloomIntensity = new AnimationCurve ();
            SepBlurSpread = new AnimationCurve ();
            SunShaftIntensity = new AnimationCurve ();
            SunShaftBlurRadius = new AnimationCurve ();
            MaxRadius = new AnimationCurve ();
            MiddleGrey = new AnimationCurve ();

            // Because CreateWeatherConditions appends to an existing list, calling Init on a
            // preset that already has conditions adds four more rather than replacing them.
            CreateWeatherConditions ();

            // Sized from the DayPhases count, so it holds six entries, all starting at 0.
            WeatherSequence = new int[Enum.GetValues ( typeof ( DayPhases ) ).Length];

            UnityFogDensity = 0.00002f;
            UseElementsGator = false;
            EGFogMode = EGFogModes.Default;
            FogColorMode = EGEnumerations.FogColorModes.FogGradient;
            UseThunderSystem = false;
            StampDateTime ();
        }

        /// <summary>
        /// Creates the list if it is null, then adds one condition per WeatherConditions member,
        /// four in all. Each is named after its member and given the same fixed starting values.
        /// Existing entries are kept, so a list with 4 entries grows to 8.
        /// </summary>
        public void CreateWeatherConditions ()
        {
            Debug.Log ( "CreateWeatherConditions" );
            if ( CustomWeatherConditions == null )
            {
                CustomWeatherConditions = new List<EGWexCondition> ();
            }
            EGWexCondition pWex;
            for ( int i = 0; i < Enum.GetValues ( typeof ( WeatherConditions ) ).Length; i++ )
            {
                pWex = new EGWexCondition ();
                pWex.Init ( Enum.GetName ( typeof ( WeatherConditions ), i ), 0f, 0f, 0f, 0f, 0f, 1f, 0.5f, 0.8f, 4.5f, 0f );
                CustomWeatherConditions.Add ( pWex );
                pWex = null;
            }
        }

        /// <summary>
        /// Records the current local date and time as strings formatted by the current culture.
        /// </summary>
        public void StampDateTime ()
        {
            dt_date = DateTime.Now.ToShortDateString ();
            dt_time = DateTime.Now.ToShortTimeString ();
        }
    }
}
