/*
 * A water station fed by its own upstream WaterConsumer, so its water and filter state pass
 * straight through to downstream consumers. It reports a source whenever that consumer has a
 * producer, and it always reports working.
 */
using UnityEngine;
using GoldDigger;

namespace GoldDigger
{
    public class WaterSplitter : WaterStationController
    {
        public WaterConsumer MyWaterConsumer;

        public override bool HaveWaterIn
        {
            get
            {
                // Reading HaveWater also recolours the upstream consumer's indicator.
                return MyWaterConsumer.HaveWater;
            }
        }

        public override bool HaveFilterIn
        {
            get
            {
                return MyWaterConsumer.HaveFilter;
            }
        }

        public override bool HasWaterSource()
        {
            return MyWaterConsumer.Producent != null;
        }

        public override bool IsWorking
        {
            get
            {
                return true;
            }
        }
    }
}
