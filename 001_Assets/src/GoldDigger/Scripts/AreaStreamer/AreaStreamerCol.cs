/*
 * Loads and unloads the scene based on trigger contact with an object tagged MainCamera. Entering
 * this object's trigger starts Load and swaps which collider set is active. Leaving it starts
 * UnloadScene once the minimum loaded time has run out. SetColliders switches between the
 * CollidersLoad set and the CollidersUnload set.
 */
using UnityEngine;

namespace GoldDigger
{
    public class AreaStreamerCol : AreaStreamerBase
    {
        [Tooltip("Collidery do ładowania musi być bliżej niż do wyładowania sceny")]
        public GameObject[] CollidersLoad;
        public GameObject[] CollidersUnload;
        // Use this for initialization
        protected override void Start()
        {
            base.Start();

        }

        // Update is called once per frame
        void Update()
        {
            // Counts timeloaded down each frame until it drops below zero. An exit before that is
            // ignored, so the scene stays at least MinTimeLoaded seconds after Load finishes.
            if (timeloaded >= 0)
            {
                timeloaded -= Time.deltaTime;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("MainCamera"))
            {
                if (!loaded && !loading)
                {
                    if (unloadingwait)
                    {
                        StopCoroutine(UnloadCor);
                        UnloadCor = null;
                        unloadingwait = false;
                        unloading = false;
                    }
                    else
                    {
                        StartCoroutine(Load());
                        SetColliders(false);
                    }
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {

            if (other.CompareTag("MainCamera"))
            {
                if (loaded && !unloading && timeloaded <= 0)
                {
                    // The handle is kept so a later enter can stop the pending unload.
                    UnloadCor = StartCoroutine(UnloadScene());
                    SetColliders(true);
                }
            }
        }

        /// <summary>
        /// With true, every Collider on the CollidersLoad objects is enabled and every Collider on
        /// the CollidersUnload objects is disabled; false does the reverse.
        /// </summary>
        private void SetColliders(bool v)
        {
            foreach (var item in CollidersLoad)
            {
                foreach (var item2 in item.GetComponents<Collider>())
                {
                    item2.enabled = v;
                }
            }
            foreach (var item in CollidersUnload)
            {
                foreach (var item2 in item.GetComponents<Collider>())
                {
                    item2.enabled = !v;
                }
            }
        }
    }
}
