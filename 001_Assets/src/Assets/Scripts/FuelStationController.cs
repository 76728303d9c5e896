/*
 * Holds a fuel stock in CurrentCapacity, shows it on an optional indicator, adds scheduled
 * deliveries once their game time has passed, and drives a tank sound and a pistol sound.
 * FuelController sets IsFueling and calls StartPlay and StopPlay while it draws fuel.
 * FrankensteinBelt reads HaveFuel and subtracts from CurrentCapacity directly. Update keeps the
 * level between zero and MaxCapacity.
 */
using FMODUnity;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace GoldDigger
{
    [BalanceSheet]
    public class FuelStationController : MonoBehaviour, SaveSystem.ISerializableComponent
    {
        [BalanceSheetPropertyDrawerKeyAttribute]
        [XmlIgnore]
        public string MaxCapacityPropertyDrawerKey;

        [BalanceSheet]
        public float MaxCapacity = 10000f;
        public float CurrentCapacity = 10000f;
        public bool IsInfinitySource = true;
        public bool IsFueling = false;
        public StudioEventEmitter FuelTankEmitter;
        public StudioEventEmitter PistolEmitter;
        public Indicator MyIndicator;

        public float GetCurrentCapacity
        {
            get
            {
                // An infinite source reports its maximum here, even though CurrentCapacity still
                // drops when fuel is drawn.
                return IsInfinitySource ? MaxCapacity : CurrentCapacity;
            }

        }

        public bool HaveFuel
        {
            // Unlike GetCurrentCapacity, this reads CurrentCapacity even when IsInfinitySource is
            // set.
            get { return CurrentCapacity > 0f; }
        }

        private void Start()
        {
            SROptions.Current.OnSetMaxFuelEveryWhere += SetMaxFuel;
        }

        public void SetMaxFuel()
        {
            CurrentCapacity = MaxCapacity;
        }

        public void Update()
        {
            if (MyIndicator)
            {
                if(HaveFuel)
                {
                    MyIndicator.SetState(Indicator.State.Green);
                    MyIndicator.SetPerc(GetCurrentCapacity / MaxCapacity);
                }
                else
                {
                    MyIndicator.SetState(Indicator.State.Red);
                }
            }

            // After RemoveAt, i steps back so no delivery is skipped. The clamp at the end drops
            // any amount above MaxCapacity.
            for (int i = 0; i < IncomingFuelDelivery.Count; i++)
            {
                if (IncomingFuelDelivery[i].DeliveryTime < GameStateManager.Instance.GameTime)
                {
                    CurrentCapacity += IncomingFuelDelivery[i].Capacity;
                    IncomingFuelDelivery.RemoveAt(i);
                    i--;
                }
            }
            // _isReleasing makes each change happen once per switch: the tank sound starts when
            // fueling begins, and Release is set while it plays after fueling stops.
            if (IsFueling)
            {
                if (FuelTankEmitter && _isReleasing)
                {
                    FuelTankEmitter.SetParameter("Release", 0);
                    FuelTankEmitter.Play();
                    _isReleasing = false;
                }
            }
            else
            {
                if (FuelTankEmitter)
                    if (FuelTankEmitter.IsPlaying())
                        if (!_isReleasing)
                        {
                            _isReleasing = true;
                            FuelTankEmitter.SetParameter("Release", 1);
                        }
            }
            CurrentCapacity = Mathf.Clamp(CurrentCapacity, 0f, MaxCapacity);
        }

        /// <summary>
        /// Starts true, so the first start of fueling plays the tank sound.
        /// </summary>
        private bool _isReleasing = true;

        /// <summary>
        /// Release is reset to 0 even when the sound is already playing, and Play is called only
        /// when it is not.
        /// </summary>
        public void StartPlay()
        {
            if (PistolEmitter)
            {
                PistolEmitter.SetParameter("Release", 0);
                if (!PistolEmitter.IsPlaying())
                    PistolEmitter.Play();
            }
        }

        public void StopPlay()
        {
            if (PistolEmitter)
            {
                if (PistolEmitter.IsPlaying())
                {
                    PistolEmitter.SetParameter("Release", 1);
                }
            }
        }

        public List<IncomingFueling> IncomingFuelDelivery = new List<IncomingFueling>();

        public List<SaveSystem.XmlKey> Serialize()
        {
            List<SaveSystem.XmlKey> xmlKeys = new List<SaveSystem.XmlKey>();
            xmlKeys.Add(new SaveSystem.XmlKey("CurrentCapacity", CurrentCapacity));
            xmlKeys.Add(new SaveSystem.XmlKey("DeliveryCount", IncomingFuelDelivery.Count));
            for (int i = 0; i < IncomingFuelDelivery.Count; i++)
            {
                // Each delivery is written as an indexed pair after the count, e.g.
                // DeliveryCount_0_Capacity and DeliveryCount_0_DeliveryTime.
                xmlKeys.Add(new SaveSystem.XmlKey("DeliveryCount_" + i + "_Capacity", IncomingFuelDelivery[i].Capacity));
                xmlKeys.Add(new SaveSystem.XmlKey("DeliveryCount_" + i + "_DeliveryTime", IncomingFuelDelivery[i].DeliveryTime));
            }
            return xmlKeys;
        }

        public void AfterDeserialize()
        {
        }

        /// <summary>
        /// A pending delivery: Update adds Capacity once game time passes DeliveryTime.
        /// </summary>
        [Serializable]
        public class IncomingFueling
        {
            public float DeliveryTime;
            public float Capacity;

            public IncomingFueling(float capacity, float deiveryTime)
            {
                Capacity = capacity;
                DeliveryTime = deiveryTime;
            }
        }
    }
}
