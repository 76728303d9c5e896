/*
 * Reparents every AreaStaticPrefabRoot found under this object to the nearest AreaGroup in the
 * scene when play starts. Start gathers all AreaGroup components first. PrepareChildren then moves
 * each marked child and, if DestroyAfter is set, removes this object.
 */
using SaveSystem;
using UnityEngine;

namespace GoldDigger
{
    public class AreaFindAllChildrenAndSetToAreaGroup : MonoBehaviour
    {
        public bool DestroyAfter = false;

        System.Collections.Generic.List<AreaGroup> AreasGroup = new System.Collections.Generic.List<AreaGroup>();
        private void Start()
        {
            AreasGroup.AddRange(FindObjectsOfType<AreaGroup>());

            PrepareChildren();
        }

        private void PrepareChildren()
        {
            AreaStaticPrefabRoot[] tr = GetComponentsInChildren<AreaStaticPrefabRoot>();
            foreach (var t in tr)
            {
                t.transform.SetParent(FindNearestGroup(t.transform));
            }
            if (DestroyAfter)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Linear scan by straight-line distance. A tie keeps the earlier group. With no groups it
        /// returns null, so SetParent moves the child to the scene root.
        /// </summary>
        private Transform FindNearestGroup(Transform pos)
        {
            Transform curBest = null;
            float bestDist = float.PositiveInfinity;
            foreach (var gr in AreasGroup)
            {
                float dist = Vector3.Distance(gr.transform.position, pos.position);
                if (dist < bestDist)
                {
                    curBest = gr.transform;
                    bestDist = dist;
                }
            }
            return curBest;
        }
    }
}
