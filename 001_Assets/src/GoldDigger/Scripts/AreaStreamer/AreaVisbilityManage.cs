/*
 * Switches AreaGroup objects on and off when a collider tagged MainCamera enters this object's
 * trigger box. Awake sizes that box from the child terrain. Start builds the enable list, either
 * from an AreaTerrainOcclusion child's hit list plus groups within 100 units, or, without one,
 * from child groups plus groups within 380 units, and puts every other AreaGroup in the disable
 * list. The first switch across all instances happens in one frame; later ones spread the changes
 * over frames.
 */
using UnityEngine;
using TerrainUtils;
using System.Collections.Generic;
using System.Collections;
using MeshCombiner;
using GoldDiggerS;
using SaveSystem;
using System.Linq;

namespace GoldDigger
{
    public class AreaVisbilityManage : MonoBehaviour
    {
        List<AreaGroup> AreaToEnable = new List<AreaGroup>();
        List<AreaGroup> AreaToDisable = new List<AreaGroup>();
        /// <summary>
        /// Static, so it is shared by every instance: only the first UpdateMe anywhere runs without
        /// waiting between changes.
        /// </summary>
        static bool firstTime = true;
        private void Awake()
        {
            var m = GetComponentInChildren<Terrain>(true);
            var col = gameObject.AddComponent<BoxCollider>();
            // Requires a Terrain child. Each side equals the terrain width, plus 1000 upward;
            // width 500 gives size (500, 1500, 500) and centre (250, 250, 250).
            col.size = Vector3.one * m.terrainData.size.x + Vector3.up * 1000f;
            col.center = Vector3.one * m.terrainData.size.x * 0.5f;
            col.isTrigger = true;
            gameObject.AddComponent<AreaObjectParentManage>();
        }

        void Start()
        {
            if (GetComponentInChildren<AreaTerrainOcclusion>() != null)
            {
                var tab = GetComponentInChildren<AreaTerrainOcclusion>().hited.ToArray();
                for (int i = 0; i < tab.Length; i++)
                {
                    var ff = tab[i].GetComponent<AreaGroup>();
                    if (ff != null)
                    {
                        AreaToEnable.Add(ff);
                    }
                }
                var areas = FindObjectsOfType<AreaGroup>();
                for (int i = 0; i < areas.Length; i++)
                {
                    var area = areas[i];
                    // The Exists check keeps groups from the hit list from being added twice.
                    if (Vector3.Distance(transform.position, area.transform.position) < 100 && !AreaToEnable.Exists(p => p == area))
                    {
                        AreaToEnable.Add(area);
                    }
                }
            }
            else
            {
                AreaToEnable.AddRange(GetComponentsInChildren<AreaGroup>());
                var areas = FindObjectsOfType<AreaGroup>();
                foreach (var item in areas)
                {
                    // A child group within 380 units is added twice; this is harmless because
                    // Remove and the activeInHierarchy checks skip it the second time.
                    if (Vector3.Distance(transform.position, item.transform.position) < 380)
                    {
                        AreaToEnable.Add(item);
                    }
                }
            }


            // Every AreaGroup in the scene that is not in the enable list gets disabled.
            AreaToDisable = new List<AreaGroup>(FindObjectsOfType<AreaGroup>());
            foreach (var item in AreaToEnable)
            {
                AreaToDisable.Remove(item);
            }

        }


        void OnTriggerEnter(Collider other)
        {
            if (other.tag == "MainCamera")
            {
                StartCoroutine(UpdateMe());
            }

        }
        IEnumerator UpdateMe()
        {
            // After the first time, each change waits for the end of a frame, so at most one group
            // switches per frame.
            if (!firstTime)
            {
                foreach (var item in AreaToDisable)
                {
                    if (item.gameObject.activeInHierarchy)
                    {
                        yield return new WaitForEndOfFrame();
                        item.gameObject.SetActive(false);
                    }

                }

                foreach (var area in AreaToEnable)
                {
                    if (!area.gameObject.activeInHierarchy)
                    {
                        yield return new WaitForEndOfFrame();
                        area.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                foreach (var item in AreaToDisable)
                {
                    if (item.gameObject.activeInHierarchy)
                    {

                        item.gameObject.SetActive(false);
                    }
                }

                foreach (var area in AreaToEnable)
                {
                    if (!area.gameObject.activeInHierarchy)
                    {

                        area.gameObject.SetActive(true);
                    }
                }
                firstTime = false;
            }
        }

        /// <summary>
        /// DisableAll and EnableAll act only on the enable list, ignoring activeInHierarchy.
        /// </summary>
        public void DisableAll()
        {
            foreach (var area in AreaToEnable)
            {

                area.gameObject.SetActive(false);

            }
        }
        public void EnableAll()
        {
            foreach (var area in AreaToEnable)
            {

                area.gameObject.SetActive(true);

            }
        }

    }
}
