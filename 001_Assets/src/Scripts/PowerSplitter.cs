/*
 * Counts as working exactly when its own power consumer has power, replacing the base station's
 * fuel and load check.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace GoldDigger
{
    [BalanceSheet]
    public class PowerSplitter : PowerStationController
    {
        public PowerConsumer MyPowerConsumer;
        public override bool IsWorking
        {
            get
            {
                return MyPowerConsumer.HavePower;
            }
        }
    }
}
