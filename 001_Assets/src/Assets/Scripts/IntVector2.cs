using System;

// A column of the gold grid (x, z), kept in saves and JSON.
[Serializable]
public struct IntVector2
{
    public int x;
    public int y;

    public IntVector2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}
