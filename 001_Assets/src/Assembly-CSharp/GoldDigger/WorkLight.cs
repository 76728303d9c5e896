/*
 * Turns a light object and its vehicle-light emission on or off each frame to match whether the
 * PowerConsumer on this object has power.
 */
using UnityEngine;

namespace GoldDigger
{
    public class WorkLight : MonoBehaviour
    {
        private PowerConsumer MyPowerConsumer;
        public GameObject MyLights;
        public LightsController.EmissionVehicleLight LightEmision;

        private void Start()
        {
            MyPowerConsumer = GetComponent<PowerConsumer>();
        }

        void Update()
        {
            // MyPowerConsumer comes from GetComponent in Start, so the object needs a
            // PowerConsumer or this throws.
            MyLights.SetActive(MyPowerConsumer.HavePower);
            if (MyPowerConsumer.HavePower)
            {
                LightEmision.Enable(14.4f);
            }
            else
            {
                LightEmision.Disable();
            }
        }
    }
}
