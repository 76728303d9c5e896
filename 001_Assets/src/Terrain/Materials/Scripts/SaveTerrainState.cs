using UnityEngine;

/// <summary>
/// Attach this to your terrain to fix the problem of changed textures after re-entry
/// </summary>
public class SaveTerrainState : MonoBehaviour
{
    TerrainData tdata;
    float[,] heigths;
    float[,,] alphamap;

    void Start()
    {
        var t = GetComponent<Terrain>();
        tdata = t.terrainData;
        // Snapshot the full heightmap and alphamap so they can be written back later.
        heigths = tdata.GetHeights(0, 0, tdata.heightmapWidth, tdata.heightmapHeight);
        alphamap = tdata.GetAlphamaps(0, 0, tdata.alphamapWidth, tdata.alphamapHeight);
    }


    /// <summary>
    /// Restores the snapshot so that runtime edits to the TerrainData are reverted.
    /// </summary>
    private void OnDisable()
    {
       
            Debug.Log("Disable");
            tdata.SetHeights(0, 0, heigths);
            tdata.SetAlphamaps(0, 0, alphamap);
        

    }

}
