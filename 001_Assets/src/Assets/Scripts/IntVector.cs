using UnityEngine;

// A cell of the gold grid (GoldTerrainDigger.GeologicalGoldData).
public struct IntVector
{
    public int x;
    public int y;
    public int z;

    public static explicit operator IntVector(Vector3 v)
    {
        return new IntVector { x = (int)v.x, y = (int)v.y, z = (int)v.z };
    }

    public static implicit operator Vector3(IntVector v)
    {
        return new Vector3(v.x, v.y, v.z);
    }
}
