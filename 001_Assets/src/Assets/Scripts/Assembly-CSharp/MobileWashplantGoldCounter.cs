/*
 * A trigger on the mobile wash plant that processes entering dirt volumes and deletes rocks. Each
 * dirt volume has its gold scaled down, its mud logged against the nearest lot, and its contents
 * added to the plant. It is then thrown out or destroyed, and its amounts are zeroed.
 */
using System;
using UnityEngine;

namespace GoldDigger
{
    public class MobileWashplantGoldCounter : MonoBehaviour
    {
        public MobileWashplant WashPlant;
        public Transform TrommelPivot;
        public Transform RearPivot;
        public float GlobalMobileWashplantGoldRatio = 0.4f;

        private void OnTriggerEnter(Collider other)
        {
            if (other.tag == "VolumeDirt")
            {
                VirtualVolumeDirt component = other.gameObject.GetComponent<VirtualVolumeDirt>();
                if (component != null)
                {
                    // Gold is scaled before anything reads it. With the default ratio of 0.4, a
                    // volume carrying 10 gold feeds the plant 4.
                    component.Gold *= GlobalMobileWashplantGoldRatio;
                    var lot = Singleton<LaptopGlobalManager>.Instance.FindClosestLot(transform.position);
                    if (lot != null)
                        Singleton<GameStatistics>.Instance.AddMud(lot, component.DirtVolume);

                    WashPlant.FillBox(component.DirtVolume, component.Gold, component.Magnetite);

                    // Random.value lies between 0 and 1. Above 0.8 (about 20%) the object is moved
                    // to the forward throw point. Between 0.6 and 0.8 (about 20%) it goes to the
                    // rear one. Otherwise it is destroyed.
                    var rad = UnityEngine.Random.value;

                    if (rad > 0.8f)
                        component.gameObject.GetComponent<Rigidbody>().MovePosition(WashPlant.VolumeThrow.transform.position);
                    else if (rad > 0.6f)
                        component.gameObject.GetComponent<Rigidbody>().MovePosition(WashPlant.VolumeThrowBack.transform.position);
                    else
                        Destroy(component.gameObject);

                    // Zeroing the contents means a moved volume that re-enters the trigger adds
                    // nothing more. Destroy takes effect at frame end, so the writes still land on
                    // a live component.
                    component.Gold = 0f;
                    component.Magnetite = 0f;
                    component.DirtVolume = 0f;
                }
            }
            else if (other.tag == "Rock")
            {
                Destroy(other.gameObject);
            }
        }
    }
}
