/*
 * Turns a Unity Terrain heightmap into a grid of static mesh chunks under a child named
 * GroupParentName, and switches terrains over to drawing those chunks. Export samples every
 * 2^saveResolution-th height, splits the grid into split×split chunks named Prefix + terrain name
 * + _i_j, and either builds new chunk objects or, with refresh, rewrites the meshes of chunks
 * already present. SetupMaterials then gives each chunk renderer a MeshTerrainMaterialSetup.
 * FindRenderes and DisableTerrainDraw find the chunk group by name to return or enable its
 * renderers.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GoldDigger
{
    public class AreaTerrainMesh : MonoBehaviour
    {
        /// <summary>
        /// Set by Export to the MeshFilter of the most recently created chunk.
        /// </summary>
        public MeshFilter mf;
        public Material materialToSet;
        public Terrain myTerrain;
        /// <summary>
        /// Offset added to every vertex in Export; this class does not assign it.
        /// </summary>
        Vector3 terrainPos;
        public int lastIndex = -1;
        [Range(1, 8)]
        public int ResolutionScale = 2;
        [Range(1,32)]
        public int Divide = 4;
        public string Prefix = "Mesh";
        public string GroupParentName = "MeshTerrainLOD"; 
        /// <summary>
        /// Static copy of the group name, used by the static FindRenderes, which cannot read the
        /// instance field.
        /// </summary>
        public static string GroupParentNameS = "MeshTerrainLOD";
        int progressUpdateInterval = 10000;

        /// <summary>
        /// Returns null when the transform has no chunk group child, otherwise the active
        /// MeshRenderers below it.
        /// </summary>
        public static Renderer[] FindRenderes(Transform trans)
        {
           
            var gr = trans.Find(GroupParentNameS);
             if (gr == null) return null; 
            
            return gr.GetComponentsInChildren<MeshRenderer>();
        }
        /// <summary>
        /// Terrains tagged DynamicTerrain keep their heightmap; every other terrain stops drawing
        /// it and has its chunk group and all active chunk renderers switched on.
        /// </summary>
        public void DisableTerrainDraw()
        {
            var ms = FindObjectsOfType<Terrain>();
            for (int i = 0; i < ms.Length; i++)
            {
                if (ms[i].gameObject.tag == "DynamicTerrain")
                {
                    continue;
                }
                ms[i].drawHeightmap = false;
                var gr = ms[i].transform.Find(GroupParentName);
                if (gr)
                {
                    gr.gameObject.SetActive(true);
                    var rends = gr.gameObject.GetComponentsInChildren<MeshRenderer>();
                    foreach (var item in rends)
                    {
                        item.enabled = true;
                    }
                }
            }
        }
        public void MakeMeshPrefs(int saveResolution, int split)
        {
            var gr = transform.Find(GroupParentName);
            if (gr == null) return; 
            for (int i = 0; i < split; i++)
            {
                for (int j = 0; j < split; j++)
                {
                    var subMesh = gr.Find(Prefix + gameObject.name + "_" + i + "_" + j);


                    if (subMesh)
                    {
                        var mf2 = subMesh.GetComponent<MeshFilter>();
                    }

                }
            }
        }
        void UpdatePrefabs(int split)
        {
            var gr = transform.Find(GroupParentName);
            if (gr == null) return; 
            for (int i = 0; i < split; i++)
            {
                for (int j = 0; j < split; j++)
                {
                    var subMesh = gr.Find(Prefix + gameObject.name + "_" + i + "_" + j);


                    if (subMesh)
                    {
                    }

                }
            }
        }
        void AssignPrefabs(int split)
        {
            var gr = transform.Find(GroupParentName);
            if (gr == null) return;
            for (int i = 0; i < split; i++)
            {
                for (int j = 0; j < split; j++)
                {
                    var subMesh = gr.Find(Prefix + gameObject.name + "_" + i + "_" + j);


                    if (subMesh)
                    {
                    }

                }
            }
        }
        /// <summary>
        /// A null terrain falls back to this object's Terrain. Only renderers whose object name
        /// starts with Prefix are set up; Start is called directly so the new generator name and
        /// splat texture take effect now.
        /// </summary>
        public void SetupMaterials(Terrain terrain, string genName, Texture2D splatTexture)
        {
            if (myTerrain == null)
            {
                myTerrain = GetComponent<Terrain>();
            }
            if (terrain == null)
            {
                terrain = myTerrain;
            }
            TerrainData terrainData = terrain.terrainData;

            var gr = terrain.transform.Find(GroupParentName);

            // Returns early without a chunk group, but the renderer search covers all children of
            // the terrain, not only the group.
            if (gr == null) return; var ms = terrain.GetComponentsInChildren<MeshRenderer>();
            foreach (var item in ms)
            {
                if (!item.gameObject.name.StartsWith(Prefix)) continue;

                var component = item.GetComponent<MeshTerrainMaterialSetup>();
                if (!component)
                {
                    component = item.gameObject.AddComponent<MeshTerrainMaterialSetup>();
                }
                component.MaterialGeneratorName = genName;
                component.MySplatTexture = splatTexture;
                component.Start();
            }
        }

        int totalCount;
        int counter;
        int tCount;
        public void Export(Terrain terrain, int saveResolution, int split, Material mat,bool refresh=true)
        {
            int layerI = LayerMask.NameToLayer("StaticGeometry");

            if (myTerrain == null)
            {
                myTerrain = GetComponent<Terrain>();
            }
            if (terrain == null)
            {
                terrain = myTerrain;
            }

            TerrainData terrainData = terrain.terrainData;
            var gr = terrain.transform.Find(GroupParentName);
            //Destroy ole
            GameObject root = null;
            // Without refresh the old group is destroyed and rebuilt from scratch; with refresh
            // the group is reused and only existing chunks are rewritten.
            if (gr != null)
            {
                if (!refresh)
                {
                    DestroyImmediate(gr.gameObject);
                }
                else
                {
                    root = gr.gameObject;

                }

            }



            if (root == null)
            {
                root = new GameObject(GroupParentName);
                root.transform.SetParent(terrain.transform);
                root.transform.localPosition = Vector3.zero;
            }

            int wh = terrainData.heightmapWidth;
            int hh = terrainData.heightmapHeight;

            Vector3 terrainScale = terrainData.size;


            // Sampling step in heightmap cells; saveResolution 1 gives 2, so every second height
            // is used.
            int rest = (int)Mathf.Pow(2f, saveResolution);

            // World size of one sampled step. Example: width 1000, 513 heights, rest 2 gives 1000
            // / 512 × 2 = 3.90625 per vertex; y stays the terrain height so normalized heights
            // scale to world units.
            terrainScale = new Vector3(terrainScale.x / (wh - 1) * rest, terrainScale.y, terrainScale.z / (hh - 1) * rest);
            Vector2 uvScale = new Vector2(1.0f / (wh - 1), 1.0f / (hh - 1));
            float[,] heightMap = terrainData.GetHeights(0, 0, wh, hh);

            // Sample count after stepping: (513 − 1) / 2 + 1 = 257 per side.
            wh = (wh - 1) / rest + 1;
            hh = (hh - 1) / rest + 1;


            for (int i = 0; i < split; i++)
            {
               


                for (int j = 0; j < split; j++)
                {

                    // Steps per chunk by integer division. Example: 257 samples, split 4 gives 64
                    // steps, 65 vertices per side; with split 3, 85 × 3 = 255 of 256 steps are
                    // covered.
                    int Meshw = (hh - 1) / split;
                    int Meshh = (wh - 1) / split;



                    List<Vector3> verticesList = new List<Vector3>();
                    List<Vector2> uvsList = new List<Vector2>();
                    List<int> trianglesList = new List<int>();
                    var mee = new Mesh();
                    Transform subMesh = null;
                    // In refresh mode a chunk with no existing child is skipped rather than
                    // created.
                    if (gr != null && refresh)
                    {
                        subMesh = gr.Find(Prefix + terrain.gameObject.name + "_" + i + "_" + j);
                        if (subMesh == null)
                        { continue; }


                    }
                    if (subMesh != null && refresh)
                    {
                        var mf2 = subMesh.GetComponent<MeshFilter>();
                        mee = mf2.sharedMesh;
                    }
                    else
                    {
                        var go = new GameObject(Prefix + terrain.gameObject.name + "_" + i + "_" + j);
                        go.isStatic = true;
                        go.layer = layerI;
                        var renderer = go.AddComponent<MeshRenderer>();
                        renderer.sharedMaterial = mat;

                        go.transform.SetParent(root.transform);

                        go.transform.localPosition = Vector3.zero;

                        mf = go.AddComponent<MeshFilter>();
                        mf.mesh = mee;
                    }

                    // Vertices are laid out with x outer and z inner, so vertex (x, z) has index x
                    // × (Meshh + 1) + z; GetHeights returns [row, column], hence z indexes first.
                    for (int x = 0; x < Meshw + 1; x++)
                    {


                        for (int z = 0; z < Meshh + 1; z++)
                        {

                            verticesList.Add(Vector3.Scale(terrainScale, new Vector3(x + i * Meshw, heightMap[(z + j * Meshh) * rest, (x + i * Meshw) * rest], z + j * Meshh)) + terrainPos);

                            uvsList.Add(Vector2.Scale(new Vector2((x + i * Meshh) * rest, (z + j * Meshh) * rest), uvScale));

                        }
                    }
                    // Clearing first lets a reused mesh take the new vertex list without clashing
                    // with its old triangles.
                    mee.Clear();

                    mee.SetVertices(verticesList);

                    mee.SetUVs(0, uvsList);

                    // Two triangles per cell. Example with Meshh 64, cell (0, 0): indices 1, 65, 0
                    // and 1, 66, 65. Meshes default to 16-bit indices, so a chunk must stay at or
                    // below 65535 vertices.
                    for (int x = 0; x < Meshw; x++)
                    {
                        for (int z = 0; z < Meshh; z++)
                        {
                            trianglesList.Add(x * (Meshh + 1) + z + 1);

                            trianglesList.Add((x + 1) * (Meshh + 1) + z);

                            trianglesList.Add(x * (Meshh + 1) + z);

                            trianglesList.Add(x * (Meshh + 1) + z + 1);

                            trianglesList.Add((x + 1) * (Meshh + 1) + z + 1);

                            trianglesList.Add((x + 1) * (Meshh + 1) + z);


                        }
                    }

                    mee.SetTriangles(trianglesList.ToArray(), 0);

                    // Recalculate the normals and bounds

                    mee.RecalculateBounds();

                    // Normals are computed after the triangles exist, because they are derived
                    // from them.
                    mee.RecalculateNormals();
                }


            }
        }



    }
}
