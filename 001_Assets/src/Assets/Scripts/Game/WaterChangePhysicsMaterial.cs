/*
 * Ties colliders, an optional object and a looping sound to MyWaterConsumer.HaveWater. Start
 * builds the collider list and applies the current state once. Update reapplies only when
 * HaveWater differs from LastHaveWater. Reading HaveWater also recolours the consumer's indicator.
 */
using UnityEngine;
using FMODUnity;
using System.Collections.Generic;
using System.Linq;

namespace GoldDigger
{
    public class WaterChangePhysicsMaterial : MonoBehaviour
    {
        public WaterConsumer MyWaterConsumer;
        public List<Collider> MyColliders;
        public PhysicMaterial HaveWaterMaterial;
        public PhysicMaterial NoWaterMaterial;
        public bool LastHaveWater;
        public GameObject ObjectToEnableWhenHaveWater;
        public StudioEventEmitter Sound;
        private bool SoundIsPlaying;

        void Start()
        {
            // An empty inspector list takes every non-trigger collider under this object, inactive
            // ones included. A filled list is widened to every collider on each listed collider's
            // GameObject, triggers included, skipping duplicates.
            if (MyColliders.Count == 0)
            {
                MyColliders.AddRange(GetComponentsInChildren<Collider>(true).Where(p => p.isTrigger == false));
            }
            else
            {
                var toLook = new List<Collider>(MyColliders);
                MyColliders.Clear();
                foreach (var item in toLook)
                {
                    MyColliders.AddRange(item.GetComponents<Collider>().Where(p => !MyColliders.Contains(p)));
                }
            }
            // This first pass runs before the GetComponent fallback below, so it can use
            // NoWaterMaterial. If the consumer found afterwards has water, the mismatch with
            // LastHaveWater reapplies on the next Update.
            UpdateColliders();

            if (MyWaterConsumer == null)
            {
                MyWaterConsumer = GetComponent<WaterConsumer>();
            }
        }

        void Update()
        {
            if (MyWaterConsumer != null && LastHaveWater != MyWaterConsumer.HaveWater)
            {
                UpdateColliders();
            }
        }

        public void UpdateColliders()
        {
            // SoundIsPlaying limits Play to the moment water arrives. When water is lost, Release
            // is set to 1 rather than calling Stop.
            if (Sound != null && MyWaterConsumer != null && MyWaterConsumer.HaveWater && SoundIsPlaying == false)
            {
                Sound.SetParameter("Release", 0);
                Sound.Play();
                SoundIsPlaying = true;
            }
            else if (Sound != null)
            {
                if (MyWaterConsumer == null || !MyWaterConsumer.HaveWater)
                {
                    if (SoundIsPlaying)
                    {
                        Sound.SetParameter("Release", 1);
                        SoundIsPlaying = false;
                    }
                }
            }

            var mat = (MyWaterConsumer != null && MyWaterConsumer.HaveWater) ? HaveWaterMaterial : NoWaterMaterial;
            foreach (var item in MyColliders)
            {
                item.material = mat;
            }

            if (ObjectToEnableWhenHaveWater)
            {
                ObjectToEnableWhenHaveWater.SetActive((MyWaterConsumer != null && MyWaterConsumer.HaveWater) ? true : false);
            }
            
            // Without a consumer LastHaveWater never changes, so Update never reapplies.
            if (MyWaterConsumer)
            {
                LastHaveWater = MyWaterConsumer.HaveWater;
            }
        }
    }
}
