/*
 * Drives weather for the engine through the preset held by the base EGModule. On enable it
 * registers itself as module 7 and subscribes to the static day-phase and precipitation events,
 * which OnDisable removes. InitLogics snaps temperature to its target, configures Unity fog, and
 * starts a countdown, measured in minutes, from the current weather's length. Each MUpdate eases
 * the temperature, toggles fog, rolls for thunder and decrements the countdown. In Dynamic mode,
 * the countdown reaching zero swaps the forecast in as current weather and draws a new forecast by
 * weighted random choice.
 */
namespace DalvoDor.EGSystem
{
    using UnityEngine;
    using DalvoDor.EGSystem.Enumerations;

    [System.Serializable]
    public class EGWeatherModule : EGModule
    {

        private EGWexCondition weatherLast;
        /// <summary>
        /// Unrounded, smoothed value; TemperatureNow exposes it rounded.
        /// </summary>
        public float _temperatureNow;
        /// <summary>
        /// Thunder state: chance per roll, seconds between rolls, and seconds elapsed since the
        /// last roll.
        /// </summary>
        private float _thunderLightsProbability;
        private float _thunderLightsRate;
        private float _thunderLightsRateTimer;
        private float _thunderDistance;
        /// <summary>
        /// Counted in minutes because MUpdate subtracts deltaTime / 60; InitLogics replaces the
        /// initial 5 with the current weather's length.
        /// </summary>
        private float _NextWeaterChangeTime = 5;
        private ElementsGator.Precipitations _currentPrecipitation;
        private string m_Description = "Description: Weather manager. Set Weather Conditions parameters.";

        public EGWeatherModule()
        {

        }

        public float NextWeatherChangeTime
        {
            set { _NextWeaterChangeTime = value; }
            get { return _NextWeaterChangeTime; }


        }

        public ElementsGator.Precipitations CurrentPrecipitation
        {

            get { return _currentPrecipitation; }
        }

        /// <summary>
        /// The static events outlive this object, so each subscription here must stay paired with
        /// the removal in OnDisable, or handlers pile up and run more than once.
        /// </summary>
        public void OnEnable()
        {
            InitModuleInfos("Weather", 7, null, m_Description, ModuleType.Primary, 0.6f);

            // EVENTS
            EGEvents.OnDayPhaseChanged += DayPhaseChanged;
            EGEvents.OnSetCurrentPrecipitation += SetCurrentPrecipitation;

        }

        public override void InitModuleInfos(string pName, int pID, Sprite pIcon, string pDescription, ModuleType mType, float ScriptRevisionNumber)
        {
            base.InitModuleInfos(pName, pID, pIcon, pDescription, mType, ScriptRevisionNumber);
        }

        /// <summary>
        /// Temperature(false) jumps straight to the target instead of easing, so the first frame
        /// does not start from zero.
        /// </summary>
        public override void InitLogics(EGEngine pOwner)
        {
            base.InitLogics(pOwner);
            CheckWeatherChanges();
            Temperature(false);
            Fog(false);
            _NextWeaterChangeTime = MLoadedPreset.WeatherNow.GetLength();
        }

        /// <summary>
        /// The countdown is decremented before ChangeWeather, so the swap happens in the same frame
        /// it reaches zero.
        /// </summary>
        public void MUpdate()
        {
            CheckWeatherChanges();
            Temperature(true);
            Fog(true);
            Thunders();
            _NextWeaterChangeTime -= Time.deltaTime / 60;
            ChangeWeather();
        }

        public void SetCurrentPrecipitation(ElementsGator.Precipitations pPrecip)
        {
            _currentPrecipitation = pPrecip;
        }

        private void Temperature(bool runtime)
        {
            if (!runtime) _temperatureNow = CalculateTemp();
            else
            {
                // With t = 0.1 * deltaTime at 60 fps (t ≈ 0.00167), going from 10 toward 20 gives
                // about 10.017 after one frame, and roughly 10% of the gap closes each second.
                _temperatureNow = Mathf.Lerp(_temperatureNow, CalculateTemp(), 0.1f * Time.deltaTime);
            }
        }
        /// <summary>
        /// Scales the current weather's temperature by day phase; for example, 15 becomes 7.5 at
        /// Night, 17 at Noon and about 13.64 by Day. Dividing shrinks negative values too, so -10
        /// becomes -5 at Night. The season switch does not change the result.
        /// </summary>
        private float CalculateTemp()
        {
            float result = 0;
            result = MLoadedPreset.WeatherNow.Temperature;

            switch (MLoadedPreset.currentDayPhase)
            {

                case EGPreset.DayPhases.Dawn:
                    result /= 1.5f;
                    break;
                case EGPreset.DayPhases.Day:
                    result /= 1.1f;
                    break;
                case EGPreset.DayPhases.Dusk:
                    result /= 1.2f;
                    break;
                case EGPreset.DayPhases.Evening:
                    result /= 1.5f;
                    break;
                case EGPreset.DayPhases.Night:
                    result /= 2f;
                    break;
                case EGPreset.DayPhases.Noon:
                    result += 2f;
                    break;
            }
            switch (MLoadedPreset.CurrentSeason)
            {

                case EGPreset.Seasons.Autumn:
                    break;
                case EGPreset.Seasons.Spring:
                    break;
                case EGPreset.Seasons.Summer:
                    break;
                case EGPreset.Seasons.Winter:
                    break;
            }
                return result;
        }
        private void Fog(bool runtime)
        {
            if (runtime)
            {
                // At runtime only the EG fog mode decides whether fog is on; mode and density stay
                // as set during setup.
                if (MLoadedPreset.EGFogMode == EGPreset.EGFogModes.Default)
                {

                    RenderSettings.fog = true;
                }
                else RenderSettings.fog = false;
            }
            else
            {
                // Fog is enabled first so that non-Default EG modes end setup with fog on; Default
                // turns it off below, and the first runtime call turns it back on.
                RenderSettings.fog = true;
                if (MLoadedPreset.UFogMode == EGPreset.UFogModes.Exp)
                    RenderSettings.fogMode = FogMode.Exponential;
                else if (MLoadedPreset.UFogMode == EGPreset.UFogModes.Exp2)
                    RenderSettings.fogMode = FogMode.ExponentialSquared;
                else if (MLoadedPreset.UFogMode == EGPreset.UFogModes.Linear)
                    RenderSettings.fogMode = FogMode.Linear;

                // Unity applies fogDensity only to the exponential modes; Linear fog uses its
                // start and end distances instead.
                RenderSettings.fogDensity = MLoadedPreset.UnityFogDensity;
                if (MLoadedPreset.EGFogMode == EGPreset.EGFogModes.Default)
                    RenderSettings.fog = false;
            }
        }

        /// <summary>
        /// Runs every frame from MUpdate, so the weather-changed event is raised each frame whether
        /// or not the weather changed.
        /// </summary>
        private void CheckWeatherChanges()
        {

            weatherLast = MLoadedPreset.WeatherNow;
            CalculateForecast();
            EGEvents.Instance.TrigWeatherIsChanged();
        }

        private void DayPhaseChanged(EGPreset.DayPhases currentPhase)
        {

            if (MLoadedPreset.WeatherSequence.Length > 0)
            {
            }

        }

        private void CalculateForecast()
        {
        }

        /// <summary>
        /// Roulette selection over the condition weights. With probabilities 1 and 3, the total is
        /// 4, and rnd = 2.5 skips the first entry (cumulative 1) and picks the second (cumulative
        /// 4). When all weights are zero, rnd is 0 and the first entry matches. The list must hold
        /// at least one condition, because index 0 is read as the fallback.
        /// </summary>
        private EGWexCondition GetNextWeather()
        {

            float totalProb = 0;

            for (int i = 0; i < MLoadedPreset.CustomWeatherConditions.Count; i++)
            {

                totalProb = totalProb + MLoadedPreset.CustomWeatherConditions[i].Probability;
            }

            float rnd = Random.Range(0, totalProb);
            totalProb = 0;

            for (int i = 0; i < MLoadedPreset.CustomWeatherConditions.Count; i++)
            {
                totalProb = totalProb + MLoadedPreset.CustomWeatherConditions[i].Probability;

                if (totalProb >= rnd)
                {
                    Debug.Log("next weather is: " + MLoadedPreset.CustomWeatherConditions[i].Name);
                    return MLoadedPreset.CustomWeatherConditions[i];

                }
            }


            // Reached only if float rounding leaves the cumulative sum just below rnd.
            return MLoadedPreset.CustomWeatherConditions[0];
        }

        private void ChangeWeather()

        {


            if (MLoadedPreset.WeatherSimulationType == EGPreset.WeatherSimulationTypes.Dynamic)
            {


                // The new countdown comes from the weather just swapped in, and the following
                // forecast is drawn only after the swap.
                if (_NextWeaterChangeTime <= 0)
                {


                    MLoadedPreset.WeatherNow = MLoadedPreset.WeatherForecast;
                    _NextWeaterChangeTime = MLoadedPreset.WeatherNow.GetLength();
                    MLoadedPreset.WeatherForecast = GetNextWeather();
                }



            }
        }

        /// <summary>
        /// Weather is matched by name. A name other than the three listed keeps the previous
        /// probability and rate, which start at 0, so a roll with 0% chance happens every frame.
        /// For example, Overcast rolls every 8 seconds with a 70% chance.
        /// </summary>
        private void Thunders()
        {
            // only on bad weather conditions
            if (MLoadedPreset.WeatherNow.Name != "Clear")
            {
                _thunderLightsRateTimer += 1 * Time.deltaTime;

                if (MLoadedPreset.WeatherNow.Name == "PartlyCloudy")
                {
                    _thunderLightsProbability = 0.1f;
                    _thunderLightsRate = 30f;
                }

                if (MLoadedPreset.WeatherNow.Name == "Overcast")
                {
                    _thunderLightsProbability = 0.7f;
                    _thunderLightsRate = 8f;
                }

                if (MLoadedPreset.WeatherNow.Name == "Storm")
                {
                    _thunderLightsProbability = 0.99f;
                    _thunderLightsRate = 6f;
                }

                if (_thunderLightsRateTimer > _thunderLightsRate)
                {

                    float rnd = Random.Range(0.0f, 1.0f);
                    if (rnd < _thunderLightsProbability)
                    {
                        // Snow and light snow suppress the thunder event, but the timer still
                        // resets, so the next roll waits a full interval.
                        if (_currentPrecipitation != ElementsGator.Precipitations.Snow && _currentPrecipitation != ElementsGator.Precipitations.LightSnow)
                        {
                            EGEvents.Instance.TrigSpawnThunderLights();
                            if (Owner.Settings.DebugModules) Debug.Log("EVENT: THUNDER ");
                        }


                        _thunderLightsRateTimer = 0;
                    }

                    else
                    {
                        if (Owner.Settings.DebugModules) Debug.Log("NO THUNDER EVENT");
                        _thunderLightsRateTimer = 0;
                    }


                }
            }

        }

        private void OnDisable()
        {

            EGEvents.OnDayPhaseChanged -= DayPhaseChanged;
            EGEvents.OnSetCurrentPrecipitation -= SetCurrentPrecipitation;
        }


        /// <summary>
        /// Mathf.Round rounds halves to the even integer, so 12.5 reads as 12 and 13.64 as 14.
        /// </summary>
        public float TemperatureNow
        {
            get { return Mathf.Round(_temperatureNow); }
        }
    }
}
