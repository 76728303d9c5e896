/*
 * A checker that, once its CheckObjects coroutine is running, tests every ten seconds whether all
 * listed objects are active and sends EventOnEnable to the mission manager each time they are.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
    public class CheckObjectsActive : MonoBehaviour
    {
        public GameplayEvent EventOnEnable;
        public List<GameObject> ObjectList;
        void Start()
        {
            
        }

        private IEnumerator CheckObjects()
        {
            yield return new WaitForSeconds(10);
            bool isActive = true;
            foreach (GameObject o in ObjectList)
            {
                // Null or destroyed entries are skipped, so an empty list counts as all active.
                if (o && !o.activeInHierarchy)
                {
                    isActive = false;
                }
                
            }
            if (isActive)
            {
                Singleton<MissionManager>.Instance.OnGameplayEvent(EventOnEnable);
            }
            // Starts a new copy of itself, so the check repeats and the event is raised on every
            // pass where all objects are active.
            StartCoroutine(CheckObjects());
        }
    }
}
