/*
 * Builds a grid of all terrains not on the DynamicTerrain layer from their x/z positions and links
 * each one to its grid neighbours. This runs once from Awake, after the base setup. Cell size
 * comes from the first terrain's terrainData.size, so the terrains are assumed to be equal in
 * size; if two terrains round to the same cell, only the later one is kept. SetNeighbours only
 * logs terrains grouped by x and sorted by z.
 */
using System;
using System.Linq;
using UnityEngine;

public class ReduceTerrainResolution : TerrainUtils.TerrainDeformerBase
{
    Terrain[,] Terrains;

    protected override void Awake()
    {
        base.Awake();
        SetNeighbours2();
    }

    public void SetNeighbours2()
    {
        var Dyn = LayerMask.NameToLayer("DynamicTerrain");
        var terrains = UnityEngine.Object.FindObjectsOfType<Terrain>().Where(d => d.gameObject.layer != Dyn).ToArray();
        // With no matching terrain, First throws InvalidOperationException.
        var f = terrains.First();

        Vector2 Min = new Vector2();
        Vector2 Max = new Vector2();

        Min.x = terrains.Min(d => d.transform.position.x);
        Min.y = terrains.Min(d => d.transform.position.z);

        Max.x = terrains.Max(d => d.transform.position.x);
        Max.y = terrains.Max(d => d.transform.position.z);


        var Dif = Max - Min;
        var dsz = f.terrainData.size;

        // Example: terrains at x 0, 500 and 1000 with size.x 500 give Dif.x 1000 and w = 2 + 1 =
        // 3, and x 500 maps to column 1.
        var w = Mathf.CeilToInt(Dif.x / dsz.x) + 1;
        var h = Mathf.CeilToInt(Dif.y / dsz.z) + 1;
        Terrains = new Terrain[w, h];

        foreach (var d in terrains)
        {
            var x = Mathf.RoundToInt((d.transform.position.x - Min.x) / dsz.x);
            var z = Mathf.RoundToInt((d.transform.position.z - Min.y) / dsz.z);
            Terrains[x, z] = d;
        }

        for (int i = 0; i < w; i++)
        {
            for (int j = 0; j < h; j++)
            {
                if (Terrains[i, j] != null)
                {
                    Terrain t1 = null;
                    Terrain t2 = null;
                    Terrain t3 = null;
                    Terrain t4 = null;

                    if (i > 0) t1 = Terrains[(i - 1), j];
                    if (i < w - 1) t2 = Terrains[(i + 1), j];
                    if (j > 0) t4 = Terrains[i, (j - 1)];
                    if (j < h - 1) t3 = Terrains[i, (j + 1)];

                    // Unity's argument order is left, top, right, bottom, where left is -x and top
                    // is +z. Empty cells and grid edges pass null.
                    Terrains[i, j].SetNeighbors(t1, t3, t2, t4);
                }
            }
        }
    }

    public void SetNeighbours()
    {
        var terrains = UnityEngine.Object.FindObjectsOfType<Terrain>();

        var zz = terrains.GroupBy(x => x.transform.position.x).Select(x => x.OrderBy(y => y.transform.position.z).ToList()).ToList();


        for (int zi = 0; zi < zz.Count; zi++)
        {
            var x = zz[zi];

            foreach (var s in x)
            {
                Debug.LogFormat(string.Format("{0} {1} {2}", s.name, s.transform.position.x, s.transform.position.z));
            }
        }
    }
}
