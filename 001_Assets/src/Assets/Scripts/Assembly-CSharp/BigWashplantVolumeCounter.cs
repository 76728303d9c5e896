/*
 * A trigger that passes each entering dirt volume's dirt and gold to the wash plant, then destroys
 * that dirt object.
 */
using System;
using UnityEngine;

namespace GoldDigger
{
    public class BigWashplantVolumeCounter : MonoBehaviour
    {
        public BigWashplant WashPlant;

        private void OnTriggerEnter(Collider other)
        {
            VirtualVolumeDirt component = other.gameObject.GetComponent<VirtualVolumeDirt>();

            if (component != null)
            {
                this.WashPlant.FillBox(component.DirtVolume, component.Gold);
                // The destroy comes after FillBox, so the values are read before the object is
                // removed. An object that carries no VirtualVolumeDirt is ignored and left in
                // place.
                UnityEngine.Object.Destroy(component.gameObject);
            }
        }
    }
}
