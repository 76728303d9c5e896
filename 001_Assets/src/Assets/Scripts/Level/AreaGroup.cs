/*
 * Prepares an area for culling and keeps a list of the objects that share its parent.
 * CreateAreaGroup wraps this object in an "Area_" parent when needed and makes sure that parent
 * has an AreaObjectParentManage and this object an AreaCullingGroup. It also sets how many list
 * entries the toggle coroutines handle per frame. RefreshList fills MyGameObjectsL from the
 * siblings, and EnableAll and DisableAll walk that list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
    public class AreaGroup : MonoBehaviour
    {
        public List<GameObject> MyGameObjectsL = new List<GameObject>();
        public string GroupParentName = "MeshTerrainLOD";


        int GroupLength;

        public void CreateAreaGroup()
        {
            // Batch size chosen so a full toggle spans about 60 frames: 150 objects give 2 per
            // frame, while 30 objects give 0, which is raised to 1.
            GroupLength = MyGameObjectsL.Count / 60;
            GroupLength = Mathf.Max(1, GroupLength);
            // Needs a parent. The wrapper copies this object's pose under the old parent, so its
            // world placement is kept when this object moves into it.
            if (!transform.parent.name.StartsWith("Area_"))
            {

                GameObject areaG = new GameObject();
                areaG.name = "Area_" + gameObject.name;
                areaG.transform.SetParent(transform.parent);
                areaG.transform.position = transform.position;
                areaG.transform.localScale = transform.localScale;
                areaG.transform.rotation = transform.rotation;

                transform.SetParent(areaG.transform);

            }

            var world = transform.parent;

            AreaObjectParentManage areaManage = world.GetComponent<AreaObjectParentManage>();
            if(areaManage == null)
            {
                areaManage = world.gameObject.AddComponent<AreaObjectParentManage>();               
            }

            // Only a freshly added culling component gets the four default bands; an existing one
            // keeps its own list.
            AreaCullingGroup areaCG = GetComponent<AreaCullingGroup>();
            if (areaCG == null)
            {
                areaCG = gameObject.AddComponent<AreaCullingGroup>();
                areaCG.CullingObjectsData.Clear();
                areaCG.CullingObjectsData.Add(new AreaCullingData(0, 1, 50));
                areaCG.CullingObjectsData.Add(new AreaCullingData(1, 10, 100));
                areaCG.CullingObjectsData.Add(new AreaCullingData(10, 30, 300));
                areaCG.CullingObjectsData.Add(new AreaCullingData(30, 500, 800));
            }
        }
        private void OnEnable()
        {
            if (GetComponent<Terrain>())
            {
                GetComponent<Terrain>().enabled = false;
            }
        }

        IEnumerator EnableAll()
        {

            // Null entries are skipped without counting. If GroupLength is still 0 because
            // CreateAreaGroup has not run, wait goes negative, never reaches zero, and everything
            // toggles in one frame.
            int wait = GroupLength;
            foreach (GameObject g in MyGameObjectsL)
            {
                if (g == null)
                {
                    continue;
                }
                g.gameObject.SetActive(true);
                wait--;
                if (wait == 0)
                {
                    wait = GroupLength;
                    yield return new WaitForEndOfFrame();
                }
            }
        }
        IEnumerator DisableAll()
        {
            int wait = GroupLength;
            foreach (GameObject g in MyGameObjectsL)
            {
                if (g == null)
                {
                    continue;
                }
                g.gameObject.SetActive(false);
                wait--;
                if (wait == 0)
                {
                    wait = GroupLength;
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        internal void RefreshList()
        {
            MyGameObjectsL.Clear();
            // Iterating a Transform yields its children, so this collects every sibling of this
            // object, including inactive ones.
            foreach (var child in transform.parent)
            {
                if ((Transform)child != transform)
                    MyGameObjectsL.Add(((Transform)child).gameObject);
            }
        }
    }
}
