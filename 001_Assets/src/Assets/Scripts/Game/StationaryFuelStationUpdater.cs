/*
 * Calls MyFuelStation.Update once per frame from this component's own Update.
 */
using UnityEngine;
using GoldDigger;

namespace GoldDigger
{
    public class StationaryFuelStationUpdater : MonoBehaviour
    {
        public FuelStationController MyFuelStation;

        void Update()
        {
            MyFuelStation.Update();
        }
    }
}
