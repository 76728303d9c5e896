/*
 * Caches the Pickup found on this object or its parents at Start.
 */
using UnityEngine;

namespace GoldDigger
{
    public class PickupHook : MonoBehaviour
    {
        public Pickup Pickup;

        private void Start()
        {
            Pickup = GetComponentInParent<Pickup>();
        }
    }
}
