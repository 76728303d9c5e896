/*
 * Keeps a precipitation object following a target and switches particle systems that carry a
 * GElement component. OnEnable finds the engine, subscribes to weather changes and deactivates
 * those systems, and the first Update turns them back on. The weather is checked about one second
 * after start, every 25 seconds after that, and on each weather event. Each check runs three
 * seconds later through Invoke. When precipitation probability is above 5, CurrentPrecipitation is
 * taken from the first enabled GElement that is not of type Fx.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;
using DalvoDor.EGSystem;
using DalvoDor.EGSystem.Enumerations;

namespace DalvoDor.EGSystem
{
    public class ElementsGator : MonoBehaviour
    {
        public enum Precipitations { LightRain, RainShowers, LightSnow, Snow, None };
        Transform myTransform;
        public Transform TransformToFollow;
        public float MovementSpeed = 0.25f;
        private EGEngine _egEngineRef;
        public bool EGEngineFound;
        public List<ParticleSystem> PSystems;
        public Precipitations CurrentPrecipitation = Precipitations.None;
        private bool skipFirstUpdate;
        private bool skipSecondUpdate;
        /// <summary>
        /// Timer threshold, in seconds, for the one-off first weather check.
        /// </summary>
        private float secondUpdateSkipTime = 1;
        /// <summary>
        /// Interval, in seconds, between periodic weather checks.
        /// </summary>
        private float internalTimeCheck = 25f;
        private float internalMainTimer;
        private Vector3 startPosition;

        public EGEngine EGEngineRef
        {
            get
            {
                return _egEngineRef;
            }
        }

        void OnEnable()
        {
            // Sets the references to other objects existing in the scene.
            GetEGEngine();
            // Unsubscribed again in OnDisable.
            EGEvents.OnWexChanged += new EGEvents.WexChanged(CheckWeather);
            myTransform = transform;

            if (TransformToFollow != null)
            {
                // The first Update undoes this parenting and follows the target by interpolation
                // instead.
                myTransform.parent = TransformToFollow;
            }
            // Get all Particle Systems with Gelement components and deactivates them.
            GetParticleSystemsAndSetOff();        
        }
        void Start()
        {
            skipFirstUpdate = true;
            skipSecondUpdate = true;
            secondUpdateSkipTime = 1;
            if (TransformToFollow != null)
            {
                startPosition = TransformToFollow.position;
            }
            else
            {
                startPosition = myTransform.position;
            }
        }
        void Update()
        {
            internalMainTimer += 1 * Time.deltaTime;

            if (myTransform.parent != null)
            {
                myTransform.parent = null;
            }
            
            if (TransformToFollow != null)
            {
                // startPosition is overwritten every frame, so each step covers
                // MovementSpeed*deltaTime of the remaining distance. At 60 fps that is 0.25/60,
                // about 0.4% per frame, which makes the object trail the target smoothly.
                myTransform.position = Vector3.Lerp(startPosition, TransformToFollow.position, MovementSpeed * Time.deltaTime);
                startPosition = myTransform.position;
            }
            // Runs only once, because SetParticleSystemsOn clears the flag.
            if (skipFirstUpdate)
            {                        
                SetParticleSystemsOn();
            }
            // One-off check once the timer passes secondUpdateSkipTime. The timer is not reset
            // here, so the periodic check still counts from the start.
            if (skipSecondUpdate && internalMainTimer > secondUpdateSkipTime)
            {
                CheckWeather();            
                skipSecondUpdate = false;
            }
            if (internalMainTimer > internalTimeCheck)
            {
                CheckWeather();
                internalMainTimer = 0;
            }
        }    

        void GetParticleSystemsAndSetOff()
        {
            PSystems = new List<ParticleSystem>();
            // FindObjectsOfType returns only active objects, so only the systems that are active
            // at this moment are collected and switched off.
            ParticleSystem[] _pSystems = FindObjectsOfType<ParticleSystem>();
            foreach (ParticleSystem ps in _pSystems)
            {
                if (ps.GetComponent<GElement>())
                {
                    ps.gameObject.SetActive(false);
                    PSystems.Add(ps);
                }
            }
        }

        void SetParticleSystemsOn()
        {
            foreach (ParticleSystem ps in PSystems)
            {
                ps.gameObject.SetActive(true);
            }
            skipFirstUpdate = false;
        }

        /// <summary>
        /// This method gets the reference to an EGEngine if it is in or not in the scene.
        /// </summary>
        private void GetEGEngine()
        {
            // Searches only while no reference is held. EGEngineFound mirrors whether the search
            // succeeded.
            if (_egEngineRef == null)
            {
                if (FindObjectOfType<EGEngine>())
                {
                    _egEngineRef = FindObjectOfType<EGEngine>().GetComponent<EGEngine>();
                    EGEngineFound = true;
                    return;
                }
                else
                {
                    _egEngineRef = null;
                    EGEngineFound = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Method fired on weather change event.
        /// </summary>
        private void CheckWeather()
        {
            // Each call schedules its own delayed check, so several calls close together lead to
            // several checks.
            Invoke("DoWeatherCheckDelayed", 3);
        }
        /// <summary>
        /// This method will determine the weather depending on the events and will set off/on the particle systems.
        /// </summary>
        void DoWeatherCheckDelayed()
        {
            // A probability of 5 or less sets CurrentPrecipitation to None without raising the
            // event. A value of 6 goes on to check the particle systems.
            if (_egEngineRef.LoadedPreset.WeatherNow.PrecipitationProbability > 5)
            {
                if (PSystems != null && PSystems.Count > 0)
                {
                    for (int i = 0; i < PSystems.Count; i++)
                    {
                        // Stops at the first system that is enabled and not of type Fx. Its
                        // GElement decides the precipitation, which is then broadcast through
                        // EGEvents.
                        if (PSystems[i].GetComponent<GElement>().Type != EGEnumerations.GElementType.Fx && PSystems[i].GetComponent<GElement>().State == EGEnumerations.GElementStates.Enabled)
                        {
                            CurrentPrecipitation = PSystems[i].GetComponent<GElement>().CheckPrecipitationState();
                            EGEvents.Instance.TrigSetCurrentPrecipitation(CurrentPrecipitation);
                            break;
                        }
                    }
                }
            }
            else
            {
                CurrentPrecipitation = Precipitations.None;            
            }
        }    

        void OnDisable()
        {
            EGEvents.OnWexChanged -= new EGEvents.WexChanged(CheckWeather);
        }
    }//EOCls
}//EONsp
