/*
 * A WaterConsumer on a water splitter: after the base connection it copies the producer's
 * WaterProduced into MyWaterSplitter, and after disconnecting it sets that value to 0.
 */
using UnityEngine;

namespace GoldDigger
{
    public class WaterExtentConsumer : WaterConsumer
    {
        public WaterSplitter MyWaterSplitter;

        public override void ConnectWithWaterStation(WaterStationController producent)
        {
            base.ConnectWithWaterStation(producent);
            // Reads the Producent field that the base call has just assigned.
            MyWaterSplitter.WaterProduced = Producent.WaterProduced;
        }

        public override void DisconnectWithWaterStation()
        {
            base.DisconnectWithWaterStation();
            MyWaterSplitter.WaterProduced = 0;
        }
    }
}
