/*
 * Serializable class that holds a two-dimensional float array of terrain data.
 */
using UnityEngine;

namespace TerrainUtils
{
    [System.Serializable]
    public class XmlTerrainData
    {
        public float[,] TerrainData;
    }
}
