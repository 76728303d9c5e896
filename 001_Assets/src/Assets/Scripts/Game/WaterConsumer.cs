/*
 * Links a machine to a WaterStationController and reports whether it has water and a filter.
 * Connecting stores the producer, registers with it and raises mission events for washplant or
 * separator machines. Disconnecting unregisters, and a repeated disconnect only logs in debug
 * builds. HaveWater evaluates the water rule and, as a side effect, colours WaterIndicator: green
 * with water, white when connected but dry, gray otherwise. UpdateIndicator applies the same
 * colouring without returning a value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
    public class WaterConsumer : MonoBehaviour, SaveSystem.ISerializableComponent
    {
        public Indicator WaterIndicator;

        private MobileWashplant _mobileWahsplant;
        private MagnetiteSeparator _magnetiteSeparator;

        void Awake()
        {
            // Cached in Awake and only tested for presence, to choose which mission event a
            // connection raises.
            _mobileWahsplant = GetComponentInParent<MobileWashplant>();
            _magnetiteSeparator = GetComponent<MagnetiteSeparator>();
        }

        public float ResourceRequest;
        public WaterStationController Producent;

        /// <summary>
        /// InfiniteWater overrides every other check. Otherwise the producer must be enabled,
        /// working, report water in and list this consumer as connected. Example: a connected
        /// producer with HaveWaterIn false returns false and shows white.
        /// </summary>
        public bool HaveWater
        {
            get
            {
                if (SROptions.Current.InfiniteWater ||
                    (Producent != null && Producent.IsEnabled && Producent.IsWorking && Producent.HaveWaterIn &&
                     Producent.IsConnected(this)))
                {
                    if (WaterIndicator != null)
                    {
                        WaterIndicator.SetState(Indicator.State.Green);
                    }

                    return true;
                }
                else
                {
                    if (WaterIndicator != null)
                    {
                        if (Producent != null && Producent.IsConnected(this))
                        {
                            WaterIndicator.SetState(Indicator.State.White);
                        }
                        else
                        {
                            WaterIndicator.SetState(Indicator.State.Gray);
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Depends only on the producer's HaveFilterIn, not on the producer being enabled or
        /// working.
        /// </summary>
        public bool HaveFilter
        {
            get
            {
                if (Producent != null && Producent.HaveFilterIn)
                {
                    return true;
                }

                return false;
            }
        }

        public virtual void ConnectWithWaterStation(WaterStationController producent)
        {
            if (_mobileWahsplant)
            {
                Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.WaterStationConnectedToWahPlant);
            }

            if (_magnetiteSeparator)
            {
                Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.WaterStationConnectedToMagnetiteSeparator);
            }

            if (WaterIndicator != null) WaterIndicator.SetState(Indicator.State.White);
            // Assigned before AddNewWaterConsumer, so the field is already set when the producer
            // registers this consumer.
            Producent = producent;
            Producent.AddNewWaterConsumer(this);
        }

        public virtual void DisconnectWithWaterStation()
        {
            if (WaterIndicator != null) WaterIndicator.SetState(Indicator.State.Gray);
            // Guards against a second disconnect, which leaves the state unchanged apart from the
            // gray indicator.
            if (Producent)
            {
                Producent.RemoveWaterConsumer(this);
                Producent = null;
            }
            else
            {
                if (Debug.isDebugBuild)
                    Debug.Log("Drugi raz disconnect");
            }
        }

        /// <summary>
        /// Only the producer reference is saved; ResourceRequest and the indicator are not.
        /// </summary>
        public List<SaveSystem.XmlKey> Serialize()
        {
            var list = new List<SaveSystem.XmlKey>();
            list.Add(new SaveSystem.XmlKey("Producent", Producent));
            return list;
        }

        public void AfterDeserialize()
        {
        }

        /// <summary>
        /// Uses the same condition as HaveWater; the two must be changed together.
        /// </summary>
        public void UpdateIndicator()
        {
            if (WaterIndicator != null)
            {
                if (SROptions.Current.InfiniteWater ||
                    (Producent != null && Producent.IsEnabled && Producent.IsWorking && Producent.HaveWaterIn &&
                     Producent.IsConnected(this)))
                {
                    WaterIndicator.SetState(Indicator.State.Green);
                }
                else
                {
                    if (Producent != null && Producent.IsConnected(this))
                    {
                        WaterIndicator.SetState(Indicator.State.White);
                    }
                    else
                    {
                        WaterIndicator.SetState(Indicator.State.Gray);
                    }
                }
            }
        }
    }
}
