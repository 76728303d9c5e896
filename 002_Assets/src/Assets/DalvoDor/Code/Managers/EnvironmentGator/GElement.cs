/*
 * Runs one weather-driven scene effect: a particle layer (clouds, mist, rain, snow or an effect)
 * or a wind zone, switched on and off by the weather its parent ElementsGator reports. A weather
 * check sets the private state, from the current weather's name, precipitation probability and
 * temperature. It runs on the first frame, every CheckTime seconds and whenever
 * EGEvents.OnWexChanged fires. Each frame Update first applies the current state by easing
 * particle emission toward its target or toward zero. It then runs the per-type cinematics, which
 * blend alpha, tint color, wind strength or movement. OnEnable must cache the owner and transform
 * before Start sets the emission target and starting state.
 */
using System;
using System.Linq;
using DalvoDor.EGSystem.Enumerations;
using UnityEngine;

namespace DalvoDor.EGSystem
{
    /// <summary>
    /// Needs to sit under an ElementsGator, because the weather checks and the cinematics read the
    /// preset and modules through that owner.
    /// </summary>
    public class GElement : MonoBehaviour
    {
        /// <summary>
        /// Overwritten with the GameObject's name on every enable, so inspector edits to it do not
        /// survive.
        /// </summary>
        public string Name;
        public EGEnumerations.GElementType Type;
        public EGEnumerations.GElementFxType FxType;


        /// <summary>
        /// Picks which preset gradient tints the particles in MistCinematics, CloudsCinematics and
        /// CustomFxCinematics; Default keeps the current RGB.
        /// </summary>
        public ColorModes ColorMode;
        public enum ColorModes
        {
            Default,
            Sun,
            Fog,
            Ambient,
        }
        /// <summary>
        /// When true, OnEnable turns on the four per-weather flags below; clearing it later does
        /// not turn them back off. Each flag matches the weather names Clear, PartlyCloudy,
        /// Overcast and Storm.
        /// </summary>
        public bool WexAll = false;
        public bool WexClear = false;
        public bool WexPartlyCloudy = false;
        public bool WexOvc = false;
        public bool WexStorm = false;

        /// <summary>
        /// Looked up only for Wind elements; WindCinematics writes to it every frame.
        /// </summary>
        private WindZone m_windZone;
        /// <summary>
        /// Smoothed wind strength; it eases toward the preset's MainWind before being written to
        /// the wind zone.
        /// </summary>
        private float m_MainWind;
        public ParticleSystem ParticleSystem;
        public Material ParticleMaterial;
        public Color ParticleMaterialColor;
        /// <summary>
        /// Scratch color sampled from a preset gradient; only its RGB is used, and alpha comes from
        /// Alpha.
        /// </summary>
        private Color m_adjustedAlphaColor;
        private Renderer m_ParticleRenderer;
        /// <summary>
        /// Mist and Clouds ease this toward the preset's particle alpha each frame; Custom effects
        /// use it as a fixed alpha.
        /// </summary>
        public float Alpha = .1f;

        /// <summary>
        /// x is the lowest and y the highest emission rate; Start picks one random target rate from
        /// this range.
        /// </summary>
        public Vector2 EmissionRange;

        private bool _isRendererOn;
        /// <summary>
        /// Emission rate this element fades up to while enabled; it also decides the light or heavy
        /// precipitation category.
        /// </summary>
        private float emissionRateRange;

        /// <summary>
        /// Lerp fraction per frame, not scaled by deltaTime: at .009, emission covers 0.9% of the
        /// remaining gap each frame.
        /// </summary>
        public float FadeInOutSpeed = .009f;
        public float TransformSpeed = 20.0f;
        /// <summary>
        /// Start deactivates the GameObject when this is false, which also runs OnDisable and drops
        /// the event subscription.
        /// </summary>
        public bool Activated = false;

        /// <summary>
        /// Only changed by the weather checks, by Start and by the flying-object timer; Update
        /// reads it every frame.
        /// </summary>
        private EGEnumerations.GElementStates _state = EGEnumerations.GElementStates.Disabled;
        public EGEnumerations.GElementStates State
        {
            get { return _state; }
        }

        void OnEnable()
        {
            // Balanced by the unsubscribe in OnDisable, so each enable adds exactly one handler.
            EGEvents.OnWexChanged += this.CheckWeather;

            if (GetComponentInParent<ElementsGator>() != null)
            {
                // Stays null when there is no ElementsGator above this object.
                owner = GetComponentInParent<ElementsGator>();
            }


            myTransform = transform;
            // Kept so a freely moving element can be put back after it fades out.
            startPosition = gameObject.transform.position;
            startRotation = gameObject.transform.rotation;

            // Makes the first Update run a weather check at once instead of waiting CheckTime
            // seconds.
            skipFirstUpdate = true;

            //Update name if it differs from the gameobject name
            if (Name != gameObject.name)
            {
                Name = gameObject.name;
            }


            //Custom Fx elements
            if (Type != EGEnumerations.GElementType.Fx)
            {
                // FxType only steers behaviour when Type is Fx, so every other type is normalised
                // to Custom.
                FxType = EGEnumerations.GElementFxType.Custom;
            }

            if (Type == EGEnumerations.GElementType.Wind)
            {
                if (GetComponent<WindZone>())
                {
                    // Only a Wind element on the same GameObject as a WindZone gets a zone.
                    m_windZone = GetComponent<WindZone>();
                }
            }

            if (m_windZone != null)
            {
                // Wind starts calm, and WindCinematics then eases windMain up toward the preset
                // value.
                m_windZone.windMain = 0;
                m_windZone.windPulseMagnitude = 1;
                m_windZone.windTurbulence = .1f;
                m_windZone.windPulseFrequency = .25f;
            }

            if (WexAll)
            {
                // Expands the catch-all flag so the weather checks only need the four specific
                // flags.
                WexClear = true;
                WexPartlyCloudy = true;
                WexOvc = true;
                WexStorm = true;
            }
        }

        void Start()
        {
            if (gameObject.GetComponent<ParticleSystem>())
            {
                ParticleSystem = gameObject.GetComponent<ParticleSystem>();
                m_ParticleRenderer = ParticleSystem.GetComponent<Renderer>();
                // Copies the shared material so later tint changes affect only this element's
                // renderer and not every user of the asset.
                ParticleMaterial = new Material(m_ParticleRenderer.sharedMaterial);
                if (m_ParticleRenderer)
                {
                    if (Type == EGEnumerations.GElementType.Clouds)
                    {
                        // Clouds get a lower sorting order than mist, so mist is drawn over
                        // clouds.
                        m_ParticleRenderer.sortingOrder = 1;
                    }
                    else if (Type == EGEnumerations.GElementType.Mist)
                    {
                        m_ParticleRenderer.sortingOrder = 2;
                    }
                }
            }



            if (Type != EGEnumerations.GElementType.Fx)
            {
                // Random.Range with floats can return either end: a range of (10, 50) gives a
                // target anywhere from 10 to 50. Non-Fx elements wait in StandBy until a weather
                // check picks a state.
                emissionRateRange = UnityEngine.Random.Range(EmissionRange.x, EmissionRange.y);
                _state = EGEnumerations.GElementStates.StandBy;
            }
            else
            {
                emissionRateRange = UnityEngine.Random.Range(EmissionRange.x, EmissionRange.y);
                // Effect elements start enabled, so they begin fading in before their delayed
                // weather check.
                _state = EGEnumerations.GElementStates.Enabled;
            }


            if (UseCustomStartPosition)
            {
                // Set as a local position before any detaching below, so it is taken relative to
                // the parent.
                myTransform.localPosition = CustomStartPosition;
            }
            if (DetachFromParent)
            {
                // Clearing the parent keeps the world pose, so the custom local position above is
                // kept in place.
                myTransform.parent = null;
            }

            //Turn off the renderer after init
            _isRendererOn = false;
            // The renderer stays hidden until TurnOnAndFadeIn schedules it back on.
            SetRendererModuleState();


            if (!Activated)
            {
                if (gameObject.activeInHierarchy)
                {
                    // Deactivating here stops Update and runs OnDisable for elements that are not
                    // Activated.
                    gameObject.SetActive(false);
                }
            }
            else
            {
                if (!gameObject.activeInHierarchy)
                {
                    gameObject.SetActive(true);
                }
            }
        }

        void Update()
        {
            //Transitions
            switch (_state)
            {
                // Runs every frame, so each fade moves a bit per frame until the weather check
                // changes the state.
                case EGEnumerations.GElementStates.Disabled:
                    FadeOutAndTurnOff(FadeInOutSpeed);
                    break;
                case EGEnumerations.GElementStates.Enabled:
                    TurnOnAndFadeIn(FadeInOutSpeed);
                    break;
                case EGEnumerations.GElementStates.StandBy:
                    StandByState();
                    break;
            }

            if (!skipFirstUpdate)
            {
                // Counts seconds since the last periodic check.
                CheckTimer += 1.0f * Time.deltaTime;

                // Flying objects are left out because FlyingObjectCinematics reads and resets this
                // timer on its own. With CheckTime 30, other elements recheck about every 30
                // seconds.
                if (CheckTimer > CheckTime && !(Type == EGEnumerations.GElementType.Fx && FxType == EGEnumerations.GElementFxType.FlyingObject))
                {
                    CheckWeather();
                    CheckTimer = 0;
                }
            }
            else
            {

                // The first frame checks the weather at once, so the element does not sit for a
                // whole CheckTime in its starting state.
                CheckWeather();
                skipFirstUpdate = false;
            }



            if (Type == EGEnumerations.GElementType.Mist)
            {
                MistCinematics();
            }


            if (Type == EGEnumerations.GElementType.Clouds)
            {
                CloudsCinematics();
            }


            if (Type == EGEnumerations.GElementType.Wind)
            {
                WindCinematics();
            }

            //Fx
            if (Type == EGEnumerations.GElementType.Fx)
            {
                if (FxType == EGEnumerations.GElementFxType.FlyingObject)
                {
                    FlyingObjectCinematics();
                }
                if (FxType == EGEnumerations.GElementFxType.Dust)
                {
                    DustCinematics();
                }
                if (FxType == EGEnumerations.GElementFxType.Custom)
                {
                    CustomFxCinematics();
                }


            }
        }

        private void FadeOutAndTurnOff(float speed)
        {


            if (ParticleSystem != null)
            {
                // Moves a fixed fraction toward zero each frame: from 40 at speed .009 it drops to
                // 39.64, then falls under 1 after about 410 frames.
                ParticleSystem.emissionRate = Mathf.Lerp(ParticleSystem.emissionRate, 0, speed);

                //special case for mist that doesn't need particle restart between snow and rain
                if (Type == EGEnumerations.GElementType.Mist)
                {
                    // Mist only stops emitting and keeps its live particles and renderer, so they
                    // can die out on their own.
                    if (ParticleSystem.emissionRate < 1)
                    {
                        ParticleSystem.Stop();
                        ParticleSystem.emissionRate = 0;
                    }

                    return;
                }

                if (ParticleSystem.emissionRate < 1)
                {
                    // Clear removes the live particles at once. This block runs again every frame
                    // while the state stays Disabled.
                    ParticleSystem.Clear();
                    ParticleSystem.Stop();
                    ParticleSystem.emissionRate = 0;

                    _isRendererOn = false;
                    SetRendererModuleState();


                    //If free reset the position
                    if (MovesFree)
                    {
                        if (UseCustomStartPosition && transform.position != CustomStartPosition)
                        {
                            ResetPosition(CustomStartPosition);
                        }

                        if (!UseCustomStartPosition && transform.position != startPosition)
                        {
                            ResetPosition(startPosition);
                        }
                    }
                }
            }
        }

        private void TurnOnAndFadeIn(float speed)
        {
            if (ParticleSystem != null)
            {


                if (Type == EGEnumerations.GElementType.Mist)
                {
                    //to much clip at start, so waitin for the mesh to get form
                    _isRendererOn = true;
                    // Runs every frame while enabled, so a new delayed renderer switch-on is
                    // queued each frame; mist waits longer than other types.
                    Invoke("SetRendererModuleState", .7f);
                }
                else
                {
                    _isRendererOn = true;
                    Invoke("SetRendererModuleState", .5f);
                }


                if (ParticleSystem.isPlaying == false)
                {
                    ParticleSystem.Play();
                }


                // Eases toward the target until within 1 of it and then snaps. With a target of 30
                // from zero, the first frame gives 0.27.
                if (ParticleSystem.emissionRate < (emissionRateRange - 1.0f))
                {
                    ParticleSystem.emissionRate = Mathf.Lerp(ParticleSystem.emissionRate, emissionRateRange, speed);
                }
                else
                {
                    ParticleSystem.emissionRate = emissionRateRange;
                }
            }
        }

        private void StandByState()
        {
            if (ParticleSystem != null)
            {
                if (ParticleSystem.isPlaying)
                {
                    ParticleSystem.Stop();
                }
                // StandBy holds emission at zero with no fade, unlike Disabled.
                ParticleSystem.emissionRate = 0;
            }
        }

        void ResetPosition(Vector3 position)
        {
            myTransform.position = position;
            // Gives the reset object a random yaw between 0 and 360 degrees.
            myTransform.rotation = Quaternion.Euler(position.x, UnityEngine.Random.Range(0, 360), position.z);
        }


        /// <summary>
        /// Seconds between periodic weather checks; FlyingObjectCinematics also uses it as its
        /// on/off interval.
        /// </summary>
        public float CheckTime = 30;
        private float CheckTimer;

        private void CheckWeather()
        {
            if (Type != EGEnumerations.GElementType.Fx)
            {
                DoWeatherCheck();
            }
            else
            {
                // Effect elements re-check two seconds later; Invoke finds the method by its name
                // string, so renaming it breaks this call.
                Invoke("DoWeatherCheckDelayed", 2);
            }
        }

        private void DoWeatherCheck()
        {
            //II. Precipitation checks
            if (Type == EGEnumerations.GElementType.Rain || Type == EGEnumerations.GElementType.Snow)
            {
                // A precipitation probability of zero turns both rain and snow off without
                // rolling.
                if (owner.EGEngineRef.LoadedPreset.WeatherNow.PrecipitationProbability > 0)
                {
                    // At 2.1 degrees or more rain may fall and snow is off; below that the roles
                    // swap. At 1.5, rain is disabled and snow rolls for its chance.
                    if (owner.EGEngineRef.WeatherModule.TemperatureNow >= 2.1f)
                    {
                        if (Type == EGEnumerations.GElementType.Rain)
                        {
                            Probability();
                        }
                        else if (Type == EGEnumerations.GElementType.Snow)
                        {
                            _state = EGEnumerations.GElementStates.Disabled;
                        }
                    }
                    else
                    {
                        if (Type == EGEnumerations.GElementType.Rain)
                        {
                            _state = EGEnumerations.GElementStates.Disabled;
                        }
                        else if (Type == EGEnumerations.GElementType.Snow)
                        {
                            Probability();
                        }
                    }
                }
                else
                {
                    _state = EGEnumerations.GElementStates.Disabled;
                }
            }

            //II. Mist and Clouds icon states
            if (Type == EGEnumerations.GElementType.Mist || Type == EGEnumerations.GElementType.Clouds)
            {
                // Matched by exact weather name; any other name leaves the mist or cloud state as
                // it was. Wind elements are never changed here and stay in StandBy.
                if (owner.EGEngineRef.LoadedPreset.WeatherNow.Name == "Clear")
                {
                    if (WexClear)
                    {
                        _state = EGEnumerations.GElementStates.Enabled;
                    }
                    else
                    {
                        _state = EGEnumerations.GElementStates.Disabled;
                    }
                }
                else if (owner.EGEngineRef.LoadedPreset.WeatherNow.Name == "PartlyCloudy")
                {
                    if (WexPartlyCloudy)
                    {
                        _state = EGEnumerations.GElementStates.Enabled;
                    }
                    else
                    {
                        _state = EGEnumerations.GElementStates.Disabled;
                    }
                }
                else if (owner.EGEngineRef.LoadedPreset.WeatherNow.Name == "Overcast")
                {
                    if (WexOvc)
                    {
                        _state = EGEnumerations.GElementStates.Enabled;
                    }
                    else
                    {
                        _state = EGEnumerations.GElementStates.Disabled;
                    }
                }
                else if (owner.EGEngineRef.LoadedPreset.WeatherNow.Name == "Storm")
                {
                    if (WexStorm)
                    {
                        _state = EGEnumerations.GElementStates.Enabled;
                    }
                    else
                    {
                        _state = EGEnumerations.GElementStates.Disabled;
                    }
                }

            }
        }



        private void DoWeatherCheckDelayed()
        {
            //II. FX icon states
            if (Type == EGEnumerations.GElementType.Fx)
            {
                // Uses the same name-to-flag table as mist and clouds, but for effect elements
                // after the two-second delay.
                if (FxType == EGEnumerations.GElementFxType.Dust ||
                    FxType == EGEnumerations.GElementFxType.FlyingObject ||
                    FxType == EGEnumerations.GElementFxType.Custom
                    )
                {
                    if (owner.EGEngineRef.LoadedPreset.WeatherNow.Name == "Clear")
                    {
                        if (WexClear)
                        {
                            _state = EGEnumerations.GElementStates.Enabled;
                        }
                        else
                        {
                            _state = EGEnumerations.GElementStates.Disabled;
                        }
                    }
                    else if (owner.EGEngineRef.LoadedPreset.WeatherNow.Name == "PartlyCloudy")
                    {
                        if (WexPartlyCloudy)
                        {
                            _state = EGEnumerations.GElementStates.Enabled;
                        }
                        else
                        {
                            _state = EGEnumerations.GElementStates.Disabled;
                        }
                    }
                    else if (owner.EGEngineRef.LoadedPreset.WeatherNow.Name == "Overcast")
                    {
                        if (WexOvc)
                        {
                            _state = EGEnumerations.GElementStates.Enabled;
                        }
                        else
                        {
                            _state = EGEnumerations.GElementStates.Disabled;
                        }
                    }
                    else if (owner.EGEngineRef.LoadedPreset.WeatherNow.Name == "Storm")
                    {
                        if (WexStorm)
                        {
                            _state = EGEnumerations.GElementStates.Enabled;
                        }
                        else
                        {
                            _state = EGEnumerations.GElementStates.Disabled;
                        }
                    }
                }

            }
            //I. Precipitation check
            if (owner != null)
            {
                // Any active precipitation overrides the table above and turns the effect off;
                // this is the only check that allows a null owner.
                if (owner.CurrentPrecipitation != ElementsGator.Precipitations.None)
                {
                    _state = EGEnumerations.GElementStates.Disabled;
                }
            }

        }

        private void Probability()
        {
            // Above 90 is always on and 5 or below is always off; the values in between go to a
            // random roll.
            if (owner.EGEngineRef.LoadedPreset.WeatherNow.PrecipitationProbability > 90)
            {
                _state = EGEnumerations.GElementStates.Enabled;
            }
            else if (owner.EGEngineRef.LoadedPreset.WeatherNow.PrecipitationProbability <= 5)
            {
                _state = EGEnumerations.GElementStates.Disabled;
            }
            else
            {
                // The integer form of Random.Range leaves out the maximum, so the roll is a whole
                // number from 1 to 99. At probability 40, rolls 1 to 40 enable, 40 of 99 outcomes.
                // Each check rolls again, so rain or snow can change every CheckTime.
                float randNr = UnityEngine.Random.Range(1, 100);
                if (randNr <= owner.EGEngineRef.LoadedPreset.WeatherNow.PrecipitationProbability)
                {
                    _state = EGEnumerations.GElementStates.Enabled;
                }
                else
                {
                    _state = EGEnumerations.GElementStates.Disabled;
                }
            }
        }

        public ElementsGator.Precipitations CheckPrecipitationState()
        {
            if (Type == EGEnumerations.GElementType.Rain)
            {
                // The bound works out to the midpoint (x + y) / 2. With range (10, 50) the
                // midpoint is 30: a target of 20 is light rain and 35 is showers. A target of 0.01
                // or less falls into the heavy category. This reads the chosen target, not the
                // current emission or state.
                if (emissionRateRange > 0.01f && emissionRateRange < (EmissionRange.y - ((EmissionRange.y - EmissionRange.x) / 2)))
                {
                    return ElementsGator.Precipitations.LightRain;
                }
                else
                {
                    return ElementsGator.Precipitations.RainShowers;
                }
            }
            else if (Type == EGEnumerations.GElementType.Snow)
            {
                if (emissionRateRange > 0.01f && emissionRateRange < (EmissionRange.y - ((EmissionRange.y - EmissionRange.x) / 2)))
                {
                    return ElementsGator.Precipitations.LightSnow;
                }
                else
                {
                    return ElementsGator.Precipitations.Snow;
                }
            }


            // Types other than rain and snow never report precipitation.
            return ElementsGator.Precipitations.None;

        }

        private void DustCinematics()
        {
        }


        private void FlyingObjectCinematics()
        {
            // Each time the interval runs out a playing object is faded out, while a stopped one
            // gets a new weather check, so flights alternate with pauses.
            if (CheckTimer > CheckTime)
            {
                if (ParticleSystem.isPlaying)
                {
                    _state = EGEnumerations.GElementStates.Disabled;
                }
                else
                {
                    // For effect elements this check lands two seconds later, through the delayed
                    // path.
                    CheckWeather();
                }
                CheckTimer = 0;
            }

            // Moves along the object's own backward axis; a TransformSpeed of 20 covers 20 units
            // per second.
            myTransform.Translate(Vector3.back * TransformSpeed * Time.deltaTime);
        }

        private void CustomFxCinematics()
        {
            if (ColorMode == ColorModes.Fog)
            {
                // Samples the preset gradient at the time module's universal ramp value and keeps
                // this element's own Alpha.
                m_adjustedAlphaColor = owner.EGEngineRef.LoadedPreset.FogColor.Evaluate(owner.EGEngineRef.TimeModule.TimeRampModifierUniversal);

                ParticleMaterialColor = new Color(m_adjustedAlphaColor.r, m_adjustedAlphaColor.g,
                    m_adjustedAlphaColor.b, Alpha);
            }
            else if (ColorMode == ColorModes.Ambient)
            {
                m_adjustedAlphaColor = owner.EGEngineRef.LoadedPreset.AmbientSkyColor.Evaluate(owner.EGEngineRef.TimeModule.TimeRampModifierUniversal);

                ParticleMaterialColor = new Color(m_adjustedAlphaColor.r, m_adjustedAlphaColor.g,
                    m_adjustedAlphaColor.b, Alpha);
            }
            else if (ColorMode == ColorModes.Sun)
            {
                m_adjustedAlphaColor = owner.EGEngineRef.LoadedPreset.SunLightColor.Evaluate(owner.EGEngineRef.TimeModule.TimeRampModifierUniversal);
                ParticleMaterialColor = new Color(m_adjustedAlphaColor.r, m_adjustedAlphaColor.g,
                    m_adjustedAlphaColor.b, Alpha);
            }
            else if (ColorMode == ColorModes.Default)
            {
                // Default leaves the stored color, its alpha included, as it is; the result is
                // kept only in ParticleMaterialColor.
                ParticleMaterialColor = new Color(ParticleMaterialColor.r, ParticleMaterialColor.g,
                ParticleMaterialColor.b, ParticleMaterialColor.a);
            }
        }

        private void MistCinematics()
        {
            // Eases toward the preset's mist alpha by .5 times deltaTime each frame, about 0.8%
            // per frame at 60 fps. Values at or below .001 snap to zero so the fade actually ends.
            Alpha = Mathf.Lerp(Alpha, owner.EGEngineRef.LoadedPreset.WeatherNow.ParticleMistAlpha, .5f * Time.deltaTime);
            if (Alpha <= .001f)
            {
                Alpha = 0;
            }

            if (ColorMode == ColorModes.Fog)
            {
                m_adjustedAlphaColor = owner.EGEngineRef.LoadedPreset.FogColor.Evaluate(owner.EGEngineRef.TimeModule.TimeRampModifierUniversal);

                ParticleMaterialColor = new Color(m_adjustedAlphaColor.r, m_adjustedAlphaColor.g,
                    m_adjustedAlphaColor.b, Alpha);
            }
            else if (ColorMode == ColorModes.Ambient)
            {
                m_adjustedAlphaColor = owner.EGEngineRef.LoadedPreset.AmbientSkyColor.Evaluate(owner.EGEngineRef.TimeModule.TimeRampModifierUniversal);

                ParticleMaterialColor = new Color(m_adjustedAlphaColor.r, m_adjustedAlphaColor.g,
                    m_adjustedAlphaColor.b, Alpha);
            }
            else if (ColorMode == ColorModes.Sun)
            {
                m_adjustedAlphaColor = owner.EGEngineRef.LoadedPreset.SunLightColor.Evaluate(owner.EGEngineRef.TimeModule.TimeRampModifierUniversal);

                ParticleMaterialColor = new Color(m_adjustedAlphaColor.r, m_adjustedAlphaColor.g,
                    m_adjustedAlphaColor.b, Alpha);
            }
            else if (ColorMode == ColorModes.Default)
            {
                // Unlike the Custom effect path, Default here still swaps in the faded Alpha.
                ParticleMaterialColor = new Color(ParticleMaterialColor.r, ParticleMaterialColor.g,
                ParticleMaterialColor.b, Alpha);
            }
            // ParticleMaterial is set only when Start found a ParticleSystem. The color is set as
            // the start color and as the copied material's _TintColor, then that copy is put back
            // on the renderer.
            if (ParticleMaterial != null)
            {
                ParticleSystem.startColor = ParticleMaterialColor;
                ParticleMaterial.SetColor("_TintColor", ParticleMaterialColor);
                m_ParticleRenderer.sharedMaterial = ParticleMaterial;
            }
        }

        private void CloudsCinematics()
        {
            // Same easing as mist, toward the preset's cloud particle alpha.
            Alpha = Mathf.Lerp(Alpha, owner.EGEngineRef.LoadedPreset.WeatherNow.ParticleCloudsAlpha, .5f * Time.deltaTime);
            if (Alpha <= .001f)
            {
                Alpha = 0;
            }

            if (ColorMode == ColorModes.Fog)
            {
                m_adjustedAlphaColor = owner.EGEngineRef.LoadedPreset.FogColor.Evaluate(owner.EGEngineRef.TimeModule.TimeRampModifierUniversal);

                ParticleMaterialColor = new Color(m_adjustedAlphaColor.r, m_adjustedAlphaColor.g,
                    m_adjustedAlphaColor.b, Alpha);
            }
            else if (ColorMode == ColorModes.Ambient)
            {
                m_adjustedAlphaColor = owner.EGEngineRef.LoadedPreset.AmbientSkyColor.Evaluate(owner.EGEngineRef.TimeModule.TimeRampModifierUniversal);

                ParticleMaterialColor = new Color(m_adjustedAlphaColor.r, m_adjustedAlphaColor.g,
                    m_adjustedAlphaColor.b, Alpha);
            }
            else if (ColorMode == ColorModes.Sun)
            {
                m_adjustedAlphaColor = owner.EGEngineRef.LoadedPreset.SunLightColor.Evaluate(owner.EGEngineRef.TimeModule.TimeRampModifierUniversal);

                ParticleMaterialColor = new Color(m_adjustedAlphaColor.r, m_adjustedAlphaColor.g,
                    m_adjustedAlphaColor.b, Alpha);
            }
            else if (ColorMode == ColorModes.Default)
            {
                ParticleMaterialColor = new Color(ParticleMaterialColor.r, ParticleMaterialColor.g,
                ParticleMaterialColor.b, Alpha);
            }

            if (ParticleMaterial != null)
            {
                ParticleSystem.startColor = ParticleMaterialColor;
                ParticleMaterial.SetColor("_TintColor", ParticleMaterialColor);
                m_ParticleRenderer.sharedMaterial = ParticleMaterial;
            }
        }

        private void WindCinematics()
        {
            // Eases by .5 times deltaTime per frame toward the preset's MainWind and snaps below
            // .01 to zero. It needs the wind zone found in OnEnable.
            m_MainWind = Mathf.Lerp(m_MainWind, owner.EGEngineRef.LoadedPreset.WeatherNow.MainWind, .5f * Time.deltaTime);
            if (m_MainWind <= .01f)
            {
                m_MainWind = 0;
            }
            m_windZone.windMain = m_MainWind;
        }

        /// <summary>
        /// Called directly and through delayed Invoke by name; it reads the renderer flag when it
        /// runs, so the latest state wins.
        /// </summary>
        private void SetRendererModuleState()
        {
            if (GetComponent<ParticleSystemRenderer>())
            {
                GetComponent<ParticleSystemRenderer>().enabled = _isRendererOn;
            }
        }


        private Transform myTransform;
        private Vector3 startPosition;
        private Quaternion startRotation;
        /// <summary>
        /// Applied once in Start, after any custom start position.
        /// </summary>
        public bool DetachFromParent = false;
        /// <summary>
        /// When true, a fully faded-out element is moved back to its start position with a random
        /// yaw.
        /// </summary>
        public bool MovesFree = false;
        public Vector3 CustomStartPosition;
        /// <summary>
        /// Makes CustomStartPosition the start point, instead of the position cached in OnEnable.
        /// </summary>
        public bool UseCustomStartPosition = false;

        private bool skipFirstUpdate;
        private ElementsGator owner;


        void OnDisable()
        {
            // Matches the subscription in OnEnable, so inactive elements stop reacting to weather
            // change events.
            EGEvents.OnWexChanged -= this.CheckWeather;
        }
    }
}
