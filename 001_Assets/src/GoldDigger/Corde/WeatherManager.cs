/*
 * Holds the ground-weather state: snow and rain cover levels in 0..1, season blend timing, and the
 * debug-option hooks that change weather, temperature, time and texture rebuild settings at run
 * time. Awake finds the engine and ground material manager, subscribes to SROptions events, and
 * drops ProceduralMaterials entries with no material before sizing the per-material time lists to
 * match. OnDestroy removes those subscriptions. UpdateSnow and UpdateRain integrate cover from the
 * current weather's precipitation and Temperature. UpdateSeason drives
 * SeasonController.SeasonBlend from the day percentage plus elapsed minutes and steps the season
 * when SeasonLengthInMinutes is reached.
 */
using VehiclePhysics;
using System.Collections.Generic;
using UnityEngine;


using DalvoDor.EGSystem;

namespace GoldDigger
{

    /// <summary>
    /// Per-material settings: the parameter names to drive, whether each effect is applied or
    /// inverted, and the material itself. WeatherManager.Awake drops entries whose Material is
    /// null.
    /// </summary>
    [System.Serializable]
    public class ProceduralMaterialWeather
    {
        public string RainParameterName;
        public bool ChangeRain;
        public bool InverseRainLevel;


        public string SnowParameterName;
        public bool ChangeSnow;
        public bool InverseSnowLevel;

        public string AutumnParameterName;
        public bool ChangeAutumn;
        public bool InverseAutmunLevel;

        public string NoLeavesParameterName;
        public bool ChangeVisibleLeavesInWinter;

        public bool InverseLeavesVisible;
        public ProceduralMaterial Material;


    }


    public class WeatherManager : Singleton<WeatherManager>
    {
        #region temperature

        /// <summary>
        /// Returns a fixed 23. UpdateSnow and UpdateRain branch on this value.
        /// </summary>
        public float Temperature
        {
            get
            {
                return 23;
            }
        }

        /// <summary>
        /// True only when the loaded preset's current weather is named exactly "Clear" (an ordinal,
        /// case-sensitive comparison). It doubles the melt and evaporation rates.
        /// </summary>
        public bool IsSkyClear
        {
            get
            {
                return Engine.LoadedPreset.WeatherNow.Name == "Clear";
            }
        }

        #endregion

        #region wheater overlay
        public SeasonController SeasonsController;
        public List<ProceduralMaterialWeather> ProceduralMaterials;
        public List<float> ProceduralMaterialsUpdateTime;
        public List<float> StatisticsTime;

        public float SnowOnMap = 0;
        public float RainOnMap = 0;

        public float PropertyDelta = 0.01f;
        public float SnowMeltSpeed = 1.0f;
        public float RainEvaporationSpeed = 1.0f;
        public VPGroundParticleEmitter WetGroundParticle;
        public VPGroundParticleEmitter SnowGroundParticle;
        public VPGroundParticleEmitter DryGroundParticle;
        public VPGroundMarksRenderer WetGroundMarks;
        public VPGroundMarksRenderer SnowGroundMarks;
        public VPGroundMarksRenderer DryGroundMarks;
        public ParticleSystem PS_Rain;
        public ParticleSystem PS_Snow;

        int LastProcesingIndex = -1;
        bool ProcessingSendTime = true;

        public int MaterialsCountRebuildInOneTime = 4;
        EGEngine Engine;

        public float RefreshMaterialsTime = 1;

        public float MaxRainLevel = 0.9f;
        VPGroundMaterialManager GroundMaterialManager;

        public float SeasonLengthInMinutes = 2;

        AtmosGator.Seasons lastSeason;

        /// <summary>
        /// Minutes of real time since the last season step, advanced by UpdateSeason.
        /// </summary>
        float _SeasonMinutesCount = 0;
        float _LastPctDay = 0;

        #endregion


        private void Awake()
        {
            Engine = FindObjectOfType<EGEngine>();
            SROptions.Current.OnWeatherTypeChange += Current_OnWeatherTypeChange;
            SROptions.Current.OnValueChanged += SRCheats_OnValueChanged;   
            GroundMaterialManager = FindObjectOfType<VPGroundMaterialManager>();
            ProceduralMaterialsUpdateTime = new List<float>();


            // Steps i back after RemoveAt, so the entry shifted into slot i is also checked.
            for (int i = 0; i < ProceduralMaterials.Count; i++)
            {
                if (ProceduralMaterials[i].Material == null)
                {
                    ProceduralMaterials.RemoveAt(i);
                    i--;
                }

            }

            // Adds one zero per remaining material. StatisticsTime is appended to rather than
            // recreated, so any serialized entries stay in front of these.
            for (int i = 0; i < ProceduralMaterials.Count; i++)
            {
                ProceduralMaterialsUpdateTime.Add(0);
                StatisticsTime.Add(0);
            }


            OnSeasonChange();

            ProceduralMaterial.substanceProcessorUsage = ProceduralProcessorUsage.Half;

        }
            
        /// <summary>
        /// Removes the handlers so SROptions holds no reference to this destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            SROptions.Current.OnWeatherTypeChange -= Current_OnWeatherTypeChange;
            SROptions.Current.OnValueChanged -= SRCheats_OnValueChanged;
        }

        /// <summary>
        /// Unboxes arg2 to the exact type each option expects: float, or int for the two index and
        /// count options. Any other boxed type throws InvalidCastException.
        /// </summary>
        private void SRCheats_OnValueChanged(SROptions.EValueType arg1, object arg2)
        {
            if (arg1 == SROptions.EValueType.SNOWONMAP)
            {
                SnowOnMap = (float)arg2;
            }

            if (arg1 == SROptions.EValueType.RAINONMAP)
            {
                RainOnMap = (float)arg2;
            }

            if (arg1 == SROptions.EValueType.TEMPERATURE)
            {
                Engine.WeatherModule._temperatureNow = (float)arg2;

            }
            if (arg1 == SROptions.EValueType.HOUR)
            {
                Engine.LoadedPreset.CycleStartTime = (float)arg2;
                Engine.InitLogics();
            }
            if(arg1 == SROptions.EValueType.WEATHERSTATUS)
            {
                Engine.LoadedPreset.WeatherNow = Engine.LoadedPreset.CustomWeatherConditions[(int)arg2];
            }
            if (arg1 == SROptions.EValueType.PROCEDURAL_TEXTURES_REBUIILD_DELAY)
            {
                RefreshMaterialsTime = (float)arg2;
            }

            if (arg1 == SROptions.EValueType.PROCEDURAL_TEXTURE_REBUILD_IN_ONE_TIME)
            {
                MaterialsCountRebuildInOneTime = (int)arg2;
            }

   

        }

        /// <summary>
        /// true selects dynamic weather simulation and false selects static. This acts on the
        /// engine's loaded preset, not on SeasonController.DestinationPresent.
        /// </summary>
        private void Current_OnWeatherTypeChange(bool obj)
        {
            if(obj)
            {
                Engine.LoadedPreset.WeatherSimulationType = DalvoDor.EGSystem.EGPreset.WeatherSimulationTypes.Dynamic;
                
            }
            else
            {
                Engine.LoadedPreset.WeatherSimulationType = DalvoDor.EGSystem.EGPreset.WeatherSimulationTypes.Static;
            }
        }

        private void Update()
        {
            // Lowers _LastPctDay whenever the day percentage drops below it, for example when the
            // cycle wraps into a new day.
            if (EGInterface.Instance.GetEGDayCyclePercentage() < _LastPctDay)
                _LastPctDay = EGInterface.Instance.GetEGDayCyclePercentage();
        }
       
        private void  UpdateWeather()
        {

            UpdateSnow();
            UpdateRain();
            UpdateTire();



        }

        private void UpdateSnow()
        {
            // Snow builds at 1% of precipitation intensity per second; for example, intensity 1
            // for 100 seconds adds 1.0, which is the clamp limit.
            if (Temperature <= 0)
                SnowOnMap += Engine.LoadedPreset.WeatherNow.PrecipitationIntensity * Time.deltaTime * 0.01f;

            // Above freezing, snow melts at SnowMeltSpeed per second, and at twice that under a
            // clear sky.
            if (Temperature > 0 && SnowOnMap > 0)
                SnowOnMap -= SnowMeltSpeed * (IsSkyClear ? 2 : 1) * Time.deltaTime;

            SnowOnMap = Mathf.Clamp01(SnowOnMap);

        }

        private void UpdateRain()
        {
            // Whenever Temperature >= 0, rain builds and evaporates in the same frame. The net
            // change per second is intensity * 0.01 minus RainEvaporationSpeed (doubled under a
            // clear sky), and the clamp keeps the result at 0 or above.
            if (Temperature >= 0)
                RainOnMap += Engine.LoadedPreset.WeatherNow.PrecipitationIntensity * Time.deltaTime * 0.01f;


            if (Temperature >= 0 && RainOnMap > 0)
                RainOnMap -= RainEvaporationSpeed * (IsSkyClear ? 2 : 1) * Time.deltaTime;


            RainOnMap = Mathf.Clamp01(RainOnMap);

        }

        private void UpdateTire()
        {
        }

        private void UpdateSeason()
        {
            if(SeasonsController.UpdateTime)
            {
                // Blend = (day fraction + season minutes elapsed) / season length, reading the day
                // percentage as 0..100. For example, 50% of the day, 1 minute elapsed and a
                // 2-minute season give 0.75.
                SeasonsController.SeasonBlend = ((EGInterface.Instance.GetEGDayCyclePercentage()/100) + _SeasonMinutesCount) / (SeasonLengthInMinutes * 1f);
                _SeasonMinutesCount += Time.deltaTime/60;
                // When the count reaches the season length, the season advances and the count
                // restarts; SetNextSeason resets SeasonBlend to 0.
                if (SeasonLengthInMinutes <= _SeasonMinutesCount)
                {
                    SeasonsController.CheckCanNextSeason();
                    _SeasonMinutesCount = 0;
                }
            }


        }

        private void UpdateProceduralTextures()
        {

        }


        private void OnSeasonChange()
        {
        }

    }
}
