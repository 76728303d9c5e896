/*
 * Culls an area's terrain mesh pieces and its sibling objects with Unity CullingGroups, switching
 * each renderer between full rendering, shadows only and off. OnEnable collects the MeshRenderers
 * under the GroupParentName child into one group with a single draw distance. It sorts the
 * parent's other children into the size bands of CullingObjectsData, one group per band, then
 * builds matching shadow groups whose spheres are moved along the sun direction. View and shadow
 * callbacks set per-object flags, which SetRenderer and SetRendererPrefab combine. Update rebuilds
 * the shadow spheres when the sun turns, and OnDisable disposes every group.
 */
using VehiclePhysics;
using SaveSystem;
using System.Collections.Generic;
using TerrainUtils;
using UnityEngine;
using UnityEngine.Rendering;

namespace GoldDigger
{
    public class AreaCullingGroup : MonoBehaviour
    {
        /// <summary>
        /// Turns the largest half-extent into a sphere radius; bounds with extents (2, 5, 3) give 5
        /// × 1.414 ≈ 7.07.
        /// </summary>
        public const float sqrt2 = 1.4142135f;
        public string GroupParentName = "MeshTerrainLOD";

        public Transform Sun;
        /// <summary>
        /// One entry per size band. Index i here matches CullingPrefabs, CullingGroupsPrefabs and
        /// every per-band shadow array. MinSize and MaxSize choose the band, and MaxDistance times
        /// lodBias is its draw range.
        /// </summary>
        public List<AreaCullingData> CullingObjectsData = new List<AreaCullingData>();
        public float MaxTerrainDrawDistance = 350f;

        /// <summary>
        /// Objects sorted into bands: the outer index is the band, the inner index is the sphere
        /// index in that band's group.
        /// </summary>
        public List<List<GameObject>> CullingPrefabs = new List<List<GameObject>>();

        Vector3 lastDir;
        CullingGroup cg;
        CullingGroup _shadowcg;
        private List<CullingGroup> CullingGroupsPrefabs = new List<CullingGroup>();

        BoundingSphere[] boundingSphereShadow;
        MeshRenderer[] mr;
        /// <summary>
        /// Per terrain renderer, indexed like mr: whether it is in view within range, and whether
        /// its shadow sphere is in view.
        /// </summary>
        private bool[] _isVisible;
        private bool[] _hasShadow;

        private CullingGroup[] _cullingGroupsPrefabsShadow;
        private List<List<BoundingSphere>> boundingSpheresPrefabs = new List<List<BoundingSphere>>();
        private BoundingSphere[][] _boundingSpherePrefabShadow;

        /// <summary>
        /// Per band and object, the same two flags as _isVisible and _hasShadow for the terrain.
        /// </summary>
        private bool[][] _isVisiblePref;
        private bool[][] _hasShadowPref;
        /// <summary>
        /// Per band, object and renderer: true where the renderer's shadows were off when the area
        /// was enabled; SetRendererPrefab skips those renderers in every state.
        /// </summary>
        private bool[][][] _disabledShadows;
        private Renderer[][][] _renderers;
        private DrawInstancedObjects myDIO;


        public bool CalcShadows = true;

        /// <summary>
        /// Puts the area on the StaticGeometry layer and tags it as terrain when it has a
        /// TerrainCollider. If that collider has no physic material, it assigns the second ground
        /// material from the vehicle physics manager.
        /// </summary>
        private void Awake()
        {
            myDIO = gameObject.GetComponent<DrawInstancedObjects>();
            gameObject.layer = LayerMask.NameToLayer("StaticGeometry");
            if (TryGetComponent(out TerrainCollider collider))
            {
                gameObject.tag = "Terrain";
            }

            // collider comes from the out variable above and is null when TryGetComponent found
            // none.
            if (collider && collider.sharedMaterial == null && VPGroundMaterialManager.Instance)
            {
                collider.sharedMaterial = VPGroundMaterialManager.Instance.groundMaterials[1].physicMaterial;
            }
        }

        void OnEnable()
        {
            FindSun();
            // If the child is missing, mr keeps what an earlier enable stored, which is null the
            // first time.
            Transform parent = transform.Find(GroupParentName);
            if (parent)
            {
                mr = parent.GetComponentsInChildren<MeshRenderer>();

            }
            if (mr != null)
            {
                // Earlier culling may have switched renderers off, so all are turned back on
                // before the new groups report.
                foreach (var t in mr)
                {
                    t.gameObject.SetActive(true);
                    t.enabled = true;
                }

                if (mr.Length > 0)
                {
                    mr[0].transform.parent.gameObject.SetActive(true);
                }

            }

            if (mr != null && mr.Length > 0)
            {
                cg = new CullingGroup();

                BoundingSphere[] boundingSpheres = new BoundingSphere[mr.Length];
                _isVisible = new bool[mr.Length];
                _hasShadow = new bool[mr.Length];

                for (int i = 0; i < mr.Length; i++)
                {
                    boundingSpheres[i].position = mr[i].bounds.center;
                    boundingSpheres[i].radius = Mathf.Max(mr[i].bounds.extents.x, mr[i].bounds.extents.y, mr[i].bounds.extents.z) * sqrt2;
                    // Flags start true, so each piece draws with shadows until its group reports
                    // otherwise.
                    _isVisible[i] = true;
                    _hasShadow[i] = true;
                }
                // A single distance gives two bands: 0 within it and 1 beyond it. With lodBias 2
                // the terrain draws up to 700.
                cg.SetBoundingDistances(new float[] { MaxTerrainDrawDistance * QualitySettings.lodBias });

                cg.onStateChanged = CullingEvent;
                cg.SetBoundingSpheres(boundingSpheres);
                cg.SetBoundingSphereCount(boundingSpheres.Length);
                // Needs a camera tagged MainCamera; distances are measured from it.
                cg.targetCamera = Camera.main;
                cg.SetDistanceReferencePoint(Camera.main.transform);
            }




            // Rebuilds CullingPrefabs, their spheres and one new group per band, which the loop
            // below configures.
            SortPrefabsBySize();
            for (int i = 0; i < CullingGroupsPrefabs.Count; i++)
            {
                CullingGroupsPrefabs[i].SetBoundingDistances(new float[] { CullingObjectsData[i].MaxDistance * QualitySettings.lodBias });
                // j copies i so each callback keeps its own band index; a lambda capturing i would
                // see the loop variable's final value.
                int j = i;
                CullingGroupsPrefabs[i].onStateChanged = (sphere) => CullingEventMesh(sphere, j);
                CullingGroupsPrefabs[i].SetBoundingSpheres(boundingSpheresPrefabs[i].ToArray());
                CullingGroupsPrefabs[i].SetBoundingSphereCount(boundingSpheresPrefabs[i].Count);
                CullingGroupsPrefabs[i].targetCamera = Camera.main;
                CullingGroupsPrefabs[i].SetDistanceReferencePoint(Camera.main.transform);
            }


            _cullingGroupsPrefabsShadow = new CullingGroup[CullingGroupsPrefabs.Count];
            _boundingSpherePrefabShadow = new BoundingSphere[CullingGroupsPrefabs.Count][];
            _isVisiblePref = new bool[CullingGroupsPrefabs.Count][];
            _hasShadowPref = new bool[CullingGroupsPrefabs.Count][];

            _disabledShadows = new bool[CullingGroupsPrefabs.Count][][];
            _renderers = new Renderer[CullingGroupsPrefabs.Count][][];
            // Loops over CullingObjectsData while the arrays are sized by CullingGroupsPrefabs;
            // both counts match because SortPrefabsBySize adds one group per band.
            for (int i = 0; i < CullingObjectsData.Count; i++)
            {
                _cullingGroupsPrefabsShadow[i] = new CullingGroup();
                _boundingSpherePrefabShadow[i] = new BoundingSphere[CullingPrefabs[i].Count];
                _isVisiblePref[i] = new bool[CullingPrefabs[i].Count];
                _hasShadowPref[i] = new bool[CullingPrefabs[i].Count];
                _disabledShadows[i] = new bool[CullingPrefabs[i].Count][];
                _renderers[i] = new Renderer[CullingPrefabs[i].Count][];
                for (int j = 0; j < CullingPrefabs[i].Count; j++)
                {
                    _isVisiblePref[i][j] = true;
                    _hasShadowPref[i][j] = true;
                    _renderers[i][j] = CullingPrefabs[i][j].GetComponentsInChildren<Renderer>();
                    _disabledShadows[i][j] = new bool[_renderers[i][j].Length];
                    for (int k = 0; k < _renderers[i][j].Length; k++)
                    {
                        _disabledShadows[i][j][k] = _renderers[i][j][k].shadowCastingMode == ShadowCastingMode.Off;
                    }
                }


            }
            // Must run after the arrays above exist, since it fills _boundingSpherePrefabShadow
            // and the per-band shadow groups.
            CalculateShadowsGroups();

            if (myDIO)
            {

                myDIO.enabled = true;
            }

            QualitySettingsLoader.Instance.OnBiasChange += OnBiasChange;

        }

        /// <summary>
        /// Sorts the parent's other children into size bands. It skips the terrain child named
        /// GroupParentName, this object, inactive children and children without renderers. Needs at
        /// least one band entry, because sizes outside every band fall to index 0.
        /// </summary>
        public void SortPrefabsBySize()
        {
            CullingPrefabs.Clear();
            boundingSpheresPrefabs.Clear();
            CullingGroupsPrefabs.Clear();
            for (int i = 0; i < CullingObjectsData.Count; i++)
            {
                CullingPrefabs.Add(new List<GameObject>());
                boundingSpheresPrefabs.Add(new List<BoundingSphere>());
                CullingGroupsPrefabs.Add(new CullingGroup());

            }

            for (int i = 0; i < transform.parent.childCount; i++)
            {
                GameObject child = transform.parent.GetChild(i).gameObject;
                if (child.name == GroupParentName || child.transform == transform) continue;
                if (!child.activeSelf) continue;
                Bounds? cd = GetSize(child);

                if (cd == null)
                    continue;
                float size = GetSize(cd.Value);

                int index = GetCullingGroupIndex(size);
                CullingPrefabs[index].Add(child);

                // The sphere is centred on the combined renderer bounds, and its radius is the
                // same size value used to pick the band.
                boundingSpheresPrefabs[index].Add(new BoundingSphere(cd.Value.center, size));
            }
        }

        /// <summary>
        /// Rescales every distance band when the quality loader reports a new lodBias; with
        /// MaxDistance 300 and lodBias 1.5 the band ends at 450.
        /// </summary>
        private void OnBiasChange()
        {
            for (int i = 0; i < CullingGroupsPrefabs.Count; i++)
            {

                CullingGroupsPrefabs[i].SetBoundingDistances(new float[] { CullingObjectsData[i].MaxDistance * QualitySettings.lodBias });
            }
            if (cg != null)
            {
                cg.SetBoundingDistances(new float[] { MaxTerrainDrawDistance * QualitySettings.lodBias });
            }
        }

        public void SetEnableCullingGroups(bool isEnable)
        {
            // Does nothing when no terrain group exists, which also leaves the per-band groups
            // untouched.
            if (cg == null) return;
            cg.enabled = isEnable;
            if (_shadowcg != null) _shadowcg.enabled = isEnable;
            foreach (CullingGroup group in CullingGroupsPrefabs)
            {
                group.enabled = isEnable;
            }
            foreach (CullingGroup group in _cullingGroupsPrefabsShadow)
            {
                group.enabled = isEnable;
            }
        }

        private void Update()
        {
            // Rebuilds the shadow spheres only after the sun direction has moved by more than
            // Utils.SunRefresh, measured as the squared distance between the forward vectors.
            if ((lastDir - Sun.forward).sqrMagnitude > Utils.SunRefresh)
            {
                lastDir = Sun.forward;
                CalculateShadowsGroups();
            }
        }

        void FindSun()
        {
            if (Sun == null)
            {
                // Needs a scene object named Sun when none is assigned. lastDir is set so Update
                // does not rebuild at once.
                Sun = GameObject.Find("Sun").GetComponent<Transform>();
            }
            lastDir = Sun.forward;
        }

        void CalculateShadowsGroups()
        {
            if (!CalcShadows) return;
            if (_shadowcg == null)
            {
                _shadowcg = new CullingGroup();
            }
            Vector3 sunProjected;

            sunProjected = Sun.forward;
            // The shift follows the sun direction, scaled by ShadowCullingRange and by how far the
            // sun leans from vertical. With a range of 100 and forward (0.6, -0.8, 0), the
            // horizontal length is 0.6 and the shift is (36, -48, 0), of length 60. Each shadow
            // sphere then sits 30 along that line with radius 30, covering the segment from the
            // mesh centre to where its shadow falls. A sun pointing straight down gives zero shift
            // and zero radius.
            Vector3 shift = sunProjected * Utils.ShadowCullingRange * Vector3.ProjectOnPlane(sunProjected, Vector3.up).magnitude;
            float widthY = shift.magnitude / 2f;
            if (mr != null && mr.Length > 0)
            {
                // Allocated on the first call and reused; positions are overwritten each time the
                // sun moves.
                if (boundingSphereShadow == null)
                {
                    boundingSphereShadow = new BoundingSphere[mr.Length];
                }

                for (int i = 0; i < mr.Length; i++)
                {
                    boundingSphereShadow[i].position = mr[i].bounds.center + shift / 2f;
                    boundingSphereShadow[i].radius = widthY;
                }



                _shadowcg.SetBoundingDistances(new float[] { Utils.ShadowCullingRange2 });

                // Callback, spheres and camera are reassigned on every rebuild; the group itself
                // is created only once.
                _shadowcg.onStateChanged = CullingEventShadow;
                _shadowcg.SetBoundingSpheres(boundingSphereShadow);
                _shadowcg.SetBoundingSphereCount(boundingSphereShadow.Length);
                _shadowcg.targetCamera = Camera.main;
                _shadowcg.SetDistanceReferencePoint(Camera.main.transform);
            }


            for (int j = 0; j < CullingObjectsData.Count; j++)
            {
                for (int i = 0; i < CullingPrefabs[j].Count; i++)
                {
                    // Prefab spheres also move one radius further along the sun and grow by that
                    // radius, so the object's own size is added to the shadow reach.
                    _boundingSpherePrefabShadow[j][i].position = boundingSpheresPrefabs[j][i].position + shift / 2f + sunProjected * boundingSpheresPrefabs[j][i].radius;
                    _boundingSpherePrefabShadow[j][i].radius = widthY + boundingSpheresPrefabs[j][i].radius;
                }

                _cullingGroupsPrefabsShadow[j].SetBoundingDistances(new float[] { Utils.ShadowCullingRange2 });
                int tmpj = j;
                _cullingGroupsPrefabsShadow[j].onStateChanged = (sphere) => CullingEventMeshShadow(sphere, tmpj);
                _cullingGroupsPrefabsShadow[j].SetBoundingSpheres(_boundingSpherePrefabShadow[j]);
                _cullingGroupsPrefabsShadow[j].SetBoundingSphereCount(_boundingSpherePrefabShadow[j].Length);
                _cullingGroupsPrefabsShadow[j].targetCamera = Camera.main;
                _cullingGroupsPrefabsShadow[j].SetDistanceReferencePoint(Camera.main.transform);

            }


        }

        private void CullingEvent(CullingGroupEvent sphere)
        {
            // Drawn only when in view and in distance band 0, which is within
            // MaxTerrainDrawDistance times lodBias.
            _isVisible[sphere.index] = sphere.isVisible && sphere.currentDistance == 0;
            SetRenderer(sphere.index);
        }

        private void CullingEventShadow(CullingGroupEvent sphere)
        {
            _hasShadow[sphere.index] = sphere.isVisible;
            SetRenderer(sphere.index);
        }

        /// <summary>
        /// Combines both flags. In view gives full rendering with shadows; out of view but with the
        /// shadow sphere in view gives ShadowsOnly; otherwise the renderer is off. Both callbacks
        /// call this, so the latest state of each flag is used.
        /// </summary>
        void SetRenderer(int index)
        {
            if (_isVisible[index])
            {
                mr[index].enabled = true;
                mr[index].shadowCastingMode = ShadowCastingMode.On;
            }
            else
            {
                if (_hasShadow[index])
                {
                    mr[index].enabled = true;
                    mr[index].shadowCastingMode = ShadowCastingMode.ShadowsOnly;
                }
                else
                {
                    mr[index].enabled = false;
                }
            }
        }

        private void CullingEventMesh(CullingGroupEvent sphere, int arrayIndex)
        {
            // arrayIndex is the band, and sphere.index is the object within it.
            _isVisiblePref[arrayIndex][sphere.index] = sphere.isVisible && sphere.currentDistance == 0;
            SetRendererPrefab(arrayIndex, sphere.index);
        }

        private void CullingEventMeshShadow(CullingGroupEvent sphere, int arrayIndex)
        {
            _hasShadowPref[arrayIndex][sphere.index] = sphere.isVisible;
            SetRendererPrefab(arrayIndex, sphere.index);
        }

        /// <summary>
        /// Same three states as SetRenderer, applied to every renderer of the object except those
        /// whose shadows were off at enable.
        /// </summary>
        void SetRendererPrefab(int group, int index)
        {
            if (_isVisiblePref[group][index])
            {
                for (int i = 0; i < _renderers[group][index].Length; i++)
                {
                    var m = _renderers[group][index][i];
                    if (_disabledShadows[group][index][i]) continue;
                    m.enabled = true;
                    m.shadowCastingMode = ShadowCastingMode.On;
                }
            }
            else
            {
                if (_hasShadowPref[group][index])
                {
                    for (int i = 0; i < _renderers[group][index].Length; i++)
                    {
                        var m = _renderers[group][index][i];
                        if (_disabledShadows[group][index][i]) continue;
                        m.enabled = true;
                        m.shadowCastingMode = ShadowCastingMode.ShadowsOnly;
                    }


                }
                else
                {
                    for (int i = 0; i < _renderers[group][index].Length; i++)
                    {
                        var m = _renderers[group][index][i];
                        if (_disabledShadows[group][index][i]) continue;
                        m.enabled = false;
                    }

                }

            }
        }

        public float GetSize(Bounds b)
        {
            return Mathf.Max(b.extents.x, b.extents.y, b.extents.z) * sqrt2;
        }

        public int GetCullingGroupIndex(Bounds b)
        {
            return GetCullingGroupIndex(GetSize(b));
        }

        public int GetCullingGroupIndex(GameObject gm)
        {
            // Needs at least one renderer under gm; otherwise reading Value on the null result
            // throws.
            return GetCullingGroupIndex(GetSize(GetSize(gm).Value));
        }

        /// <summary>
        /// The first band whose inclusive MinSize to MaxSize range holds the size wins. With bands
        /// [0, 1] and [1, 10], a size of 1 goes to band 0, and a size above every MaxSize also
        /// falls to band 0.
        /// </summary>
        public int GetCullingGroupIndex(float size)
        {
            for (int i = 0; i < CullingObjectsData.Count; i++)
            {
                if (CullingObjectsData[i].MaxSize >= size && CullingObjectsData[i].MinSize <= size)
                {
                    return i;
                }
            }

            return 0;
        }

        public Bounds? GetSize(GameObject MyGameobject)
        {
            // Renderers on inactive objects are not included. Returns the union of the remaining
            // world bounds, starting from the first renderer, or null when there are none.
            List<Renderer> rendererComponents = new List<Renderer>(MyGameobject.GetComponentsInChildren<Renderer>());


            if (rendererComponents.Count > 0)
            {
                Bounds bounds = rendererComponents[0].bounds;
                foreach (var bound in rendererComponents)
                {
                    bounds.Encapsulate(bound.bounds);
                }

                return bounds;
            }
            return null;

        }

        void OnDisable()
        {
            // Each CullingGroup is disposed and the lists are emptied, so the next OnEnable builds
            // fresh groups.
            if (cg != null)
            {
                cg.Dispose();
                cg = null;
            }
            if (_shadowcg != null)
            {
                _shadowcg.Dispose();
                _shadowcg = null;
            }
            if (CullingGroupsPrefabs != null)
            {
                foreach (CullingGroup group in CullingGroupsPrefabs)
                {
                    group.Dispose();
                }
                CullingGroupsPrefabs.Clear();
            }
            if (_cullingGroupsPrefabsShadow != null)
            {
                foreach (CullingGroup group in _cullingGroupsPrefabsShadow)
                {
                    group.Dispose();
                }
                // Replaced with an empty array so no later loop over it reaches a disposed group.
                _cullingGroupsPrefabsShadow = new CullingGroup[0];
            }

            if (myDIO)
            {

                myDIO.enabled = false;
            }
            // Unsubscribes only while the loader instance exists.
            if (QualitySettingsLoader.IsInstanced())
                QualitySettingsLoader.Instance.OnBiasChange -= OnBiasChange;
        }

        /// <summary>
        /// In the editor, draws the prefab bounding spheres of the selected area.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.yellow;

            foreach (var l in boundingSpheresPrefabs)
            {
                foreach (var s in l)
                {
                    Gizmos.DrawWireSphere(s.position, s.radius);
                }
            }
        }
    }
}
