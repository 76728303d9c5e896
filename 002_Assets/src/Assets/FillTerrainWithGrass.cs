/*
 * Sorts the terrain's tree instances by prototype and by a DrawResolution × DrawResolution grid of
 * terrain cells, then turns them into world matrices in chunks of at most 1023. Each frame, Update
 * draws those chunks with GPU instancing, using the renderer that GetLod picks from the prototype
 * prefab's LODGroup by camera distance. PrepareTreesInstanced must finish before Update runs: it
 * fills SortedInstances, then _treeMatrix, then calls PrepareLODS, which sizes _treeLodGroups from
 * _treeMatrix. Test reads material properties from billboardRenderer's billboard by reflection and
 * writes the render mesh and then the preview mesh into the same newMesh.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace TerrainUtils
{
    public class FillTerrainWithGrass : TerrainDeformerBase
    {
        public bool DrawTreesInstanced;
        public int GrassTextureLayer;
        public int[] GrassDensity;
        [Range(0, 1)] public float TreeDensity;
        public int[] TreePrototypesId;
        private int _undoListCount;
        /// <summary>
        /// Indexed [prototype, x cell, z cell], built from the terrain's treeInstances.
        /// </summary>
        private List<TreeInstance>[,,] SortedInstances;
        /// <summary>
        /// Same first three indices as SortedInstances, then chunk, then instance. A chunk holds at
        /// most 1023 matrices, the most one DrawMeshInstanced call accepts.
        /// </summary>
        public Matrix4x4[,,][][] _treeMatrix;
        /// <summary>
        /// Holds one entry per chunk of _treeMatrix. An entry is null when the prototype prefab has
        /// no LODGroup.
        /// </summary>
        public LODGroup[,,][] _treeLodGroups;
        public Transform LodsParent;

        BillboardRenderer billboardRenderer;
        MaterialPropertyBlock mpb;
        Mesh newMesh;
        protected override void Awake()
        {
            base.Awake();
            if (DrawTreesInstanced)
            {
                PrepareTreesInstanced();
                // The terrain's own tree drawing is switched off so the trees are not drawn a
                // second time over the instanced copies.
                myTerrain.drawTreesAndFoliage = false;
            }
        }

        void MakeRenderMesh(Mesh mesh, BillboardAsset billboard)
        {
            // Vertex positions are all zero and UV1 is a constant. The billboard's vertex
            // coordinates go into UV0, the same 0..1 coordinates that MakePreviewMesh scales into
            // positions.
            mesh.SetVertices(Enumerable.Repeat(Vector3.zero, billboard.vertexCount).ToList());
            mesh.SetColors(Enumerable.Repeat(Color.black, billboard.vertexCount).ToList());
            mesh.SetUVs(0, billboard.GetVertices().ToList());
            mesh.SetUVs(1, Enumerable.Repeat(new Vector4(1, 1, 0, 0), billboard.vertexCount).ToList());
            mesh.SetTriangles(billboard.GetIndices().Select(v => (int)v).ToList(), 0);
        }
        void MakePreviewMesh(Mesh mesh, BillboardAsset billboard)
        {
            var width = billboard.width;
            var height = billboard.height;
            var bottom = billboard.bottom;
            // The vertex list is repeated twice, once for a front face and once for a back face. x
            // is centred and scaled by width, and y is scaled by height and raised by bottom; for
            // example width 4 and v.x 0.75 give x = 0.25 * 4 = 1.
            mesh.SetVertices(Enumerable.Repeat(billboard.GetVertices().Select(v => new Vector3((v.x - 0.5f) * width, v.y * height + bottom, 0)), 2).SelectMany(s => s).ToList());
            // The first copy of the vertices gets +z normals and the second copy gets -z normals.
            mesh.SetNormals(Enumerable.Repeat(Vector3.forward, billboard.vertexCount).Concat(Enumerable.Repeat(-Vector3.forward, billboard.vertexCount)).ToList());
            var indices = new int[billboard.indexCount * 2];
            var tempindices = billboard.GetIndices();
            // The first half of indices copies each triangle as it is. The second half, offset by
            // indexCount, stores the same triangle with its first and last index swapped, which
            // reverses its winding.
            for (int v = 0; v < billboard.indexCount / 3; v++)
            {
                indices[v * 3] = tempindices[v * 3];
                indices[v * 3 + 1] = tempindices[v * 3 + 1];
                indices[v * 3 + 2] = tempindices[v * 3 + 2];
                indices[v * 3 + billboard.indexCount] = tempindices[v * 3 + 2];
                indices[v * 3 + 1 + billboard.indexCount] = tempindices[v * 3 + 1];
                indices[v * 3 + 2 + billboard.indexCount] = tempindices[v * 3];
            }
            mesh.SetTriangles(indices, 0);
        }

        public void Test()
        {
            var bb = billboardRenderer.billboard;
            var method = bb.GetType().GetMethod("MakeMaterialProperties", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

            mpb = new MaterialPropertyBlock();
            method.Invoke(bb, new object[] { mpb, Camera.main });

            newMesh = new Mesh();
            MakeRenderMesh(newMesh, bb);
            MakePreviewMesh(newMesh, bb);
        }

        /// <summary>
        /// Sets the number of grid cells along each terrain axis and is expected to be at least 1.
        /// The arrays are sized by this value, so PrepareTreesInstanced has to run again after it
        /// changes.
        /// </summary>
        public int DrawResolution = 1;
        public float MaxDist = 1000;
        /// <summary>
        /// Distance thresholds, in ascending order, used to choose LOD levels in GetLod.
        /// </summary>
        public float[] LodDist = { 100, 200, 300 };

        [Range(0, 1)] public float MinAlphaForScaling = 0.5f;
        [HideInInspector] public float MinH = 1f;
        [HideInInspector] public float MaxH = 1f;
        [HideInInspector] public float MinW = 1f;
        [HideInInspector] public float MaxW = 1f;

        void Update()
        {
            if (!DrawTreesInstanced) return;
            int trees = myTerrain.terrainData.treePrototypes.Length;
            for (int trId = 0; trId < trees; trId++)
            {
                for (int i = 0; i < DrawResolution; i++)
                {
                    for (int j = 0; j < DrawResolution; j++)
                    {
                        var mtx = _treeMatrix[trId, i, j];

                        for (int k = 0; k < mtx.Length; k++)
                        {
                            // The middle instance stands in for the whole chunk, so the LOD is
                            // chosen per chunk, not per tree. For a chunk of 1023 trees that is
                            // index 511.
                            var middle = mtx[k].Length / 2;
                            var renderer = GetLod(_treeLodGroups[trId, i, j][k],
                                mtx[k][middle].GetColumn(3));

                            // GetLod returns null beyond MaxDist or when no LODGroup exists, and
                            // the whole chunk is then skipped.
                            if (renderer != null)
                            {
                                var mesh = renderer.GetComponent<MeshFilter>().sharedMesh;
                                // Makes one instanced call per submesh, pairing material slot l
                                // with submesh l.
                                for (int l = 0; l < renderer.sharedMaterials.Length; l++)
                                {
                                    var mat = renderer.sharedMaterials[l];
                                    var v = mtx[k];
                                    {
                                        Graphics.DrawMeshInstanced(mesh, l, mat, v, v.Length, null, ShadowCastingMode.Off, true);

                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the first LOD whose LodDist threshold exceeds the distance to Camera.main, and
        /// uses only that level's first renderer. The last LOD level is never chosen. Example with
        /// 3 LODs and LodDist {100,200,300}: the loop runs for i &lt; 2, so 150 gives lods[1], and
        /// 250 falls through to lods[1].
        /// </summary>
        Renderer GetLod(LODGroup lODGroup, Vector3 pos)
        {
            Vector3 camPos = Camera.main.transform.position;
            float distance = (camPos - pos).magnitude;
            if (distance > MaxDist) return null;
            if (lODGroup == null) return null;

            var lods = lODGroup.GetLODs();

            for (int i = 0; i < Mathf.Min(lods.Length - 1, LodDist.Length); i++)
            {
                if (distance < LodDist[i]) return lods[i].renderers[0];
            }
            // When no threshold matched, this falls back to the second-to-last LOD, or to LOD 0 if
            // the group has a single level.
            return lods[Mathf.Max(lods.Length - 2, 0)].renderers[0];
        }

        void CreateLodsParent()
        {
            var parentName = "LodsObjects";
            Transform t = gameObject.transform.Find(parentName);
            if (t != null)
            {
                LodsParent = t;
            }
            else
            {
                var newTransform = new GameObject(parentName);
                newTransform.transform.SetParent(transform, false);
                LodsParent = newTransform.transform;
            }
        }
        /// <summary>
        /// Must run after _treeMatrix exists, because each array it creates is sized to that cell's
        /// chunk count. Every chunk of a prototype gets the same prefab LODGroup.
        /// </summary>
        void PrepareLODS()
        {
            var trees = myTerrain.terrainData.treePrototypes.Length;

            _treeLodGroups = new LODGroup[trees, DrawResolution, DrawResolution][];

            CreateLodsParent();

            for (int i = 0; i < trees; i++)
            {
                var treePrototype = myTerrain.terrainData.treePrototypes[i];
                var prefab = treePrototype.prefab;
                for (int j = 0; j < DrawResolution; j++)
                {
                    for (int k = 0; k < DrawResolution; k++)
                    {
                        int len = _treeMatrix[i, j, k].Length;
                        _treeLodGroups[i, j, k] = new LODGroup[len];

                        for (int m = 0; m < len; m++)
                        {
                            var go = prefab;
                            var lodGro = go.GetComponent<LODGroup>();
                            if (lodGro == null)
                            {
                                continue;
                            }
                            _treeLodGroups[i, j, k][m] = lodGro;

                        }
                    }
                }
            }
        }

        public void PrepareTreesInstanced()
        {
            // Runs Awake first when the terrain references are not set yet, so this method can be
            // called before the component has woken.
            if (_terrainData == null || myTerrain == null)
                Awake();
            int trees = myTerrain.terrainData.treePrototypes.Length;
            SortedInstances = new List<TreeInstance>[trees, DrawResolution, DrawResolution];

            for (int i = 0; i < trees; i++)
            {
                for (int j = 0; j < DrawResolution; j++)
                {
                    for (int k = 0; k < DrawResolution; k++)
                    {
                        SortedInstances[i, j, k] = new List<TreeInstance>();
                    }
                }
            }

            foreach (TreeInstance instance in myTerrain.terrainData.treeInstances)
            {
                // Tree positions are normalized to 0..1, and the Min clamps 1.0 into the last
                // cell. With DrawResolution 4, x 0.6 gives floor(2.4) = 2, and x 1.0 gives 4,
                // clamped to 3.
                int x = Mathf.Min(Mathf.FloorToInt(instance.position.x * DrawResolution), DrawResolution - 1);
                int z = Mathf.Min(Mathf.FloorToInt(instance.position.z * DrawResolution), DrawResolution - 1);

                SortedInstances[instance.prototypeIndex, x, z].Add(instance);
            }

            _treeMatrix = new Matrix4x4[trees, DrawResolution, DrawResolution][][];
            for (int i = 0; i < trees; i++)
            {
                for (int j = 0; j < DrawResolution; j++)
                {
                    for (int k = 0; k < DrawResolution; k++)
                    {
                        var currList = SortedInstances[i, j, k];
                        // Splits the cell into chunks of 1023. For example, 2500 instances give
                        // ceil(2.44) = 3 chunks of 1023, 1023 and 454. An empty cell gets 0
                        // chunks, and Update draws nothing for it.
                        int numMatrixes = Mathf.CeilToInt((float)currList.Count / 1023);
                        int lastCount = currList.Count;
                        _treeMatrix[i, j, k] = new Matrix4x4[numMatrixes][];
                        var curInstance = 0;
                        for (int m = 0; m < numMatrixes; m++)
                        {
                            int currMatrixCount;
                            if (lastCount > 1023)
                                currMatrixCount = 1023;
                            else currMatrixCount = lastCount;
                            lastCount -= currMatrixCount;

                            _treeMatrix[i, j, k][m] = new Matrix4x4[currMatrixCount];

                            var currMatrix = _treeMatrix[i, j, k][m];

                            for (int n = 0; n < currMatrixCount; n++)
                            {
                                var instance = currList[curInstance++];
                                // Rotation is applied about the y axis only, and widthScale scales
                                // both x and z.
                                currMatrix[n] = Matrix4x4.TRS(
                                            ConvertNormalizedToWorld(instance.position),
                                            Quaternion.Euler(0, instance.rotation, 0),
                                            new Vector3(instance.widthScale, instance.heightScale, instance.widthScale)
                                            );
                            }
                        }
                    }
                }
            }
            PrepareLODS();
        }
    }
}
