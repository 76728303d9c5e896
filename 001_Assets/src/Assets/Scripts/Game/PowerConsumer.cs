/*
 * Links a machine to a PowerStationController and reports whether it is powered. Connecting stores
 * the producer, registers with it and raises mission events for washplant or separator machines;
 * disconnecting unregisters. HavePower evaluates the power rule and, as a side effect, colours
 * PowerIndicator: green when powered, white when connected but unpowered, gray otherwise.
 * UpdateIndicator applies the same colouring without returning a value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
    public class PowerConsumer : MonoBehaviour, SaveSystem.ISerializableComponent
    {
        /// <summary>
        /// Per-consumer switch. Either this or the producer's GlobalEnabledInPowerStation is enough
        /// to satisfy the enable part of the power rule; PowerGeneratorSocket's start and stop
        /// buttons set it.
        /// </summary>
        public bool EnabledInPowerStation;
        public float ResourceRequest;
        public PowerStationController Producent;
        public Indicator PowerIndicator;

        /// <summary>
        /// Cached in Awake and only tested for presence, to choose which mission event a connection
        /// raises.
        /// </summary>
        private MobileWashplant _mobileWahsplant;
        private MagnetiteSeparator _magnetiteSeparator;

        void Awake()
        {
            _mobileWahsplant = GetComponentInParent<MobileWashplant>();
            _magnetiteSeparator = GetComponent<MagnetiteSeparator>();
        }

        /// <summary>
        /// The InfinitePower option overrides every other check. Example: a producer that is
        /// enabled and working but does not report this consumer in IsConnected yields false and a
        /// gray indicator.
        /// </summary>
        public bool HavePower
        {
            get
            {
                if (SROptions.Current.InfinitePower ||
                    (Producent != null && (EnabledInPowerStation || Producent.GlobalEnabledInPowerStation) &&
                     Producent.IsEnabled && Producent.IsWorking && Producent.IsConnected(this)))
                {
                    if (PowerIndicator) PowerIndicator.SetState(Indicator.State.Green);
                    return true;
                }
                else
                {
                    if (PowerIndicator)
                    {
                        if (Producent != null && Producent.IsConnected(this))
                        {
                            PowerIndicator.SetState(Indicator.State.White);
                        }
                        else
                        {
                            PowerIndicator.SetState(Indicator.State.Gray);
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// The parameter shadows the field, so the field is assigned through this.Producent before
        /// registering.
        /// </summary>
        public virtual void ConnectWithPowerStation(PowerStationController Producent)
        {
            if (_mobileWahsplant)
            {
                Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.GeneratorConnectedToWashplant);
            }

            if (_magnetiteSeparator)
            {
                Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.GeneratorConnectedToMagnetiteSeparator);
            }

            if (PowerIndicator) PowerIndicator.SetState(Indicator.State.White);
            this.Producent = Producent;
            Producent.AddNewPowerConsumer(this);
        }

        /// <summary>
        /// Expects a connected producer, since RemovePowerConsumer is called on Producent without a
        /// check.
        /// </summary>
        public virtual void DisconnectWithPowerStation()
        {
            if (PowerIndicator) PowerIndicator.SetState(Indicator.State.Gray);
            Producent.RemovePowerConsumer(this);
            Producent = null;
        }

        /// <summary>
        /// Saves the enable switch, the request amount and the producer reference; the indicator
        /// and cached components are not saved.
        /// </summary>
        public List<SaveSystem.XmlKey> Serialize()
        {
            var list = new List<SaveSystem.XmlKey>();
            list.Add(new SaveSystem.XmlKey("EnabledInPowerStation", EnabledInPowerStation));
            list.Add(new SaveSystem.XmlKey("ResourceRequest", ResourceRequest));
            list.Add(new SaveSystem.XmlKey("Producent", Producent));
            return list;
        }

        public void AfterDeserialize()
        {
        }

        /// <summary>
        /// Uses the same condition as HavePower; the two must be changed together to keep the
        /// indicator consistent.
        /// </summary>
        public void UpdateIndicator()
        {
            if (PowerIndicator)
            {
                if (SROptions.Current.InfinitePower ||
                    (Producent != null && (EnabledInPowerStation || Producent.GlobalEnabledInPowerStation) &&
                     Producent.IsEnabled && Producent.IsWorking && Producent.IsConnected(this)))
                {
                    PowerIndicator.SetState(Indicator.State.Green);
                }
                else
                {
                    if (Producent != null && Producent.IsConnected(this))
                    {
                        PowerIndicator.SetState(Indicator.State.White);
                    }
                    else
                    {
                        PowerIndicator.SetState(Indicator.State.Gray);
                    }
                }
            }
        }
    }
}
