/*
 * A PowerConsumer on a power splitter: after the base connection it copies the producer's
 * ElectricityProduced into MyPowerSplitter, and after disconnecting it sets that value to 0.
 */
using UnityEngine;

namespace GoldDigger
{
    public class PowerSplitterConsumer : GoldDigger.PowerConsumer
    {
        public PowerSplitter MyPowerSplitter;

        public override void ConnectWithPowerStation(GoldDigger.PowerStationController Producent)
        {
            base.ConnectWithPowerStation(Producent);
            // The value is copied once here and not updated afterwards.
            MyPowerSplitter.ElectricityProduced = Producent.ElectricityProduced;
        }

        public override void DisconnectWithPowerStation()
        {
            base.DisconnectWithPowerStation();
            MyPowerSplitter.ElectricityProduced = 0;
        }
    }
}
