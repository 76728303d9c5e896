/*
 * A generator that powers the consumers in its list. It counts as working when enabled, fuelled
 * and able to cover the requests of its enabled consumers. Each Update burns fuel for the game
 * time since the previous frame, but only while working with at least one enabled consumer, and
 * big generators start or stop their engine sound and smoke to match. Consumers join and leave
 * through AddNewPowerConsumer and RemovePowerConsumer, which keep the generator's sockets
 * refreshed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using FMODUnity;
using GoldDigger;
using SaveSystem;
using UnityEngine;

namespace GoldDigger
{
    [BalanceSheet]
    public class PowerStationController : MonoBehaviour, ISerializableComponent
    {
        [BalanceSheetPropertyDrawerKey] [XmlIgnore] public string ConsumptionPerHPropertyDrawerKey;

        /// <summary>
        /// Fuel burned per unit of GameTime while running with an enabled consumer, scaled by
        /// FuelConsumptionMultiply.
        /// </summary>
        [BalanceSheet] public float ConsumptionPerH = 10f;

        public bool IsEnabled = true;
        public bool IsBigGenerator = false;
        public bool ProduceInfinity;

        public float ElectricityProduced = 5.0f;
        public List<PowerConsumer> _PowerStationConsumerList = new List<PowerConsumer>();

        public FuelStationController Fuel;
        [EventRef]
        public string EngineSound = string.Empty;
        public Vector2 EngineSoundOverrideAttenuation = Vector2.zero;
        [XmlIgnore]
        public StudioEventEmitter EngineSoundEmiter;
        private bool EngineIsPlaying;
        public PowerGenerator MyPowerGenerator;
        public GameObject SmokeParticles;
        public bool GlobalEnabledInPowerStation = false;

        /// <summary>
        /// True when enabled, fuelled and producing at least the summed ResourceRequest of enabled
        /// consumers: an output of 5 against enabled requests of 2 and 4 (total 6) fails. The
        /// InfinitePower option skips the load check but not the fuel check. Fuel is read without a
        /// null check here, so it must be assigned.
        /// </summary>
        public virtual bool IsWorking
        {
            get
            {
                if (IsEnabled && Fuel.HaveFuel)
                {
                    float needElectricity = 0.0f;
                    foreach (var pc in _PowerStationConsumerList)
                    {
                        if (pc.EnabledInPowerStation)
                            needElectricity += pc.ResourceRequest;
                    }

                    if (ElectricityProduced >= needElectricity || SROptions.Current.InfinitePower)
                        return true;
                }
                return false;
            }
        }


        public virtual void Start()
        {
            // Seeds the timestamp so that the first Update does not burn fuel for game time that
            // passed earlier.
            lastTimeFuelCheck = Singleton<GameStateManager>.Instance.GameTime;
        }

        public virtual void Awake()
        {
            // An engine emitter is added at runtime only when an event path is set; Update checks
            // for it before use.
            if(!string.IsNullOrEmpty(EngineSound))
            {
                EngineSoundEmiter = this.gameObject.AddComponent<StudioEventEmitter>();
                EngineSoundEmiter.SetAttenuation(EngineSoundOverrideAttenuation);
                EngineSoundEmiter.SetEvent(EngineSound);
            }
            if(SmokeParticles != null)
            {
                SmokeParticles.SetActive(false);
            }
        }

        /// <summary>
        /// Duplicates are ignored, but generator sockets are refreshed either way; setting
        /// Producent links the consumer back to this station.
        /// </summary>
        public void AddNewPowerConsumer(PowerConsumer consumer)
        {
            if (_PowerStationConsumerList.IndexOf(consumer) == -1)
            {
                _PowerStationConsumerList.Add(consumer);
                consumer.Producent = this;
            }
            if (MyPowerGenerator)
            {
                MyPowerGenerator.RefreshSockets();
            }
        }

        public void RemovePowerConsumer(PowerConsumer consumer)
        {
            _PowerStationConsumerList.Remove(consumer);
            if (MyPowerGenerator)
            {
                MyPowerGenerator.RefreshSockets();
            }
        }

        public bool IsConnected(PowerConsumer consumer)
        {
            return _PowerStationConsumerList.IndexOf(consumer) >= 0;
        }


        protected float lastTimeFuelCheck = 0.0f;

        public virtual void Update()
        {
            // The timestamp is reset at the end of every Update, even when idle, so time spent
            // stopped is never burned later.
            var dt = Singleton<GameStateManager>.Instance.GameTime - lastTimeFuelCheck;
            if (IsWorking)
            {
                // Fuel burns only while at least one connected consumer is enabled; a station with
                // no enabled consumer keeps its fuel.
                if (_PowerStationConsumerList.Exists(p=>p.EnabledInPowerStation)) //Check If has connected power machinery
                {
                    if (Fuel)
                    {
                        // Example: ConsumptionPerH 10 and dt 0.5 remove 5 times the multiplier,
                        // and the same amount is added to the statistics.
                        Fuel.CurrentCapacity -= ConsumptionPerH * dt * GameStateManager.FuelConsumptionMultiply;
                        Singleton<GameStatistics>.Instance.UsedFuel += ConsumptionPerH * dt * GameStateManager.FuelConsumptionMultiply;
                    }
                    // Engine sound and smoke are driven only for big generators, and
                    // EngineIsPlaying stops Play and Stop from repeating every frame.
                    if (EngineSoundEmiter && !EngineIsPlaying && IsBigGenerator)
                    {
                        EngineSoundEmiter.SetParameter("Release", 0f);
                        EngineSoundEmiter.Play();
                        EngineIsPlaying = true;
                        if(SmokeParticles != null)
                        {
                            SmokeParticles.SetActive(true);
                        }
                    }
                } else
                {
                    if (EngineSoundEmiter && EngineIsPlaying && IsBigGenerator)
                    {
                        EngineSoundEmiter.SetParameter("Release", 1f);
                        EngineSoundEmiter.Stop();
                        EngineIsPlaying = false;
                        if(SmokeParticles != null)
                        {
                            SmokeParticles.SetActive(false);
                        }
                    }
                }
            }
            else
            {
                if (EngineSoundEmiter && EngineIsPlaying && IsBigGenerator)
                {
                    EngineSoundEmiter.SetParameter("Release", 1f);
                    EngineSoundEmiter.Stop();
                    EngineIsPlaying = false;
                    if(SmokeParticles != null)
                    {
                        SmokeParticles.SetActive(false);
                    }
                }
            }
            lastTimeFuelCheck = Singleton<GameStateManager>.Instance.GameTime;
        }

        /// <summary>
        /// Stores the consumer count, then one entry per consumer's GameObject under an indexed
        /// key.
        /// </summary>
        public virtual List<XmlKey> Serialize()
        {
            List<XmlKey> result = new List<XmlKey>();

            result.Add(new XmlKey("IsEnabled", IsEnabled));
            result.Add(new XmlKey("_PowerStationConsumerList.Count", _PowerStationConsumerList.Count));
            for (int i = 0; i < _PowerStationConsumerList.Count; i++)
            {
                result.Add(new XmlKey("_PowerStationConsumerList" + i, _PowerStationConsumerList[i].gameObject));
            }
            return result;
        }

        public virtual void AfterDeserialize()
        {
        }
    }
}
