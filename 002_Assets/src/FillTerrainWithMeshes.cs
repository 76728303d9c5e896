/*
 * When UseInstaceShader is set, Awake records the world transform of every child under
 * MeshParents[0] as a matrix, in lists of at most 1023, and then deactivates that parent. Update
 * then draws the mesh of MeshPrefabsT1[0] at all those matrices every frame, making one instanced
 * call per submesh per list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace TerrainUtils
{
    public class FillTerrainWithMeshes : TerrainDeformerBase
    {
        [Range(0f, 1f)]
        public float RandomScaleMinMultiply = 0.1f;

        [Range(0f, 5f)]
        public float RandomScaleMaxMultiply = 0.1f;

        public int[] HowMuchToCreate = new int[8];

        [HideInInspector]
        public Transform[] MeshParents = new Transform[8];

        public Transform[] CombineMeshParents = new Transform[8];

        private List<CombineInstance> combine = new List<CombineInstance>();

        public string SelectedLayers;
        public bool UseInstaceShader;
        private List<Matrix4x4> _currLM;

        public GameObject[] MeshPrefabsT1;
        public GameObject[] MeshPrefabsT2;
        public GameObject[] MeshPrefabsT3;
        public GameObject[] MeshPrefabsT4;
        public GameObject[] MeshPrefabsT5;
        public GameObject[] MeshPrefabsT6;
        public GameObject[] MeshPrefabsT7;
        public GameObject[] MeshPrefabsT8;
        private List<GameObject[]> AllMeshPrefabs;

        private int vertex;

        [HideInInspector]
        public Matrix4x4[] Matrices;

        public List<List<Matrix4x4>> _matricesTmp = new List<List<Matrix4x4>>();

        protected override void Awake()
        {
            base.Awake();
            if (UseInstaceShader)
            {
                PrepareInstanceShaderData();
            }
        }

        private void PrepareInstanceShaderData()
        {
            AllMeshPrefabs = new List<GameObject[]>();
            AllMeshPrefabs.Add(MeshPrefabsT1);
            AllMeshPrefabs.Add(MeshPrefabsT2);
            AllMeshPrefabs.Add(MeshPrefabsT3);
            AllMeshPrefabs.Add(MeshPrefabsT4);
            AllMeshPrefabs.Add(MeshPrefabsT5);
            AllMeshPrefabs.Add(MeshPrefabsT6);
            AllMeshPrefabs.Add(MeshPrefabsT7);
            AllMeshPrefabs.Add(MeshPrefabsT8);
            // The loop bound lets only index 0 of MeshParents be processed.
            for (int j = 0; j < 1; j++)
            {
                Transform parent = MeshParents[j];
                if (parent == null || parent.childCount == 0) continue;
                parent.gameObject.SetActive(true);

                _matricesTmp = new List<List<Matrix4x4>>();
                _matricesTmp.Add(new List<Matrix4x4>());
                _currLM = _matricesTmp.Last();
                for (int i = 0; i < parent.childCount; i++)
                {
                    GameObject pref = parent.GetChild(i).gameObject;
                    // Starts a new list before the 1024th matrix, keeping each list within the
                    // DrawMeshInstanced limit of 1023.
                    if (_currLM.Count >= 1023)
                    {
                        _matricesTmp.Add(new List<Matrix4x4>());
                        _currLM = _matricesTmp.Last();
                    }
                    // lossyScale gives the child's world scale, so any parent scaling is included
                    // in the matrix.
                    _currLM.Add(Matrix4x4.TRS(pref.transform.position, pref.transform.rotation, pref.transform.lossyScale));
                }
                // Deactivating the parent hides the original child objects, so they do not show
                // alongside the instanced copies.
                parent.gameObject.SetActive(false);
            }
        }

        void Update()
        {
            if (!UseInstaceShader) return;
            // MeshPrefabsT1 needs at least one element with a MeshFilter and a Renderer. Every
            // recorded child is drawn with this single mesh, whatever its own mesh is.
            Mesh mesh = MeshPrefabsT1[0].GetComponent<MeshFilter>().sharedMesh;
            for (int j = 0; j < mesh.subMeshCount; j++)
            {
                // The material is taken from the slot with the same index as submesh j.
                Material mat = MeshPrefabsT1[0].GetComponent<Renderer>().sharedMaterials[j];
                foreach (List<Matrix4x4> matrix4X4s in _matricesTmp)
                {
                    Graphics.DrawMeshInstanced(mesh, j, mat, matrix4X4s);
                }
            }
        }
    }
}
