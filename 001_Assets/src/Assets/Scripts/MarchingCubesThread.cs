using System;
using System.Collections.Generic;
using UnityEngine;

// Builds the debug mesh of the gold grid on a worker thread: the surface around the cells whose
// gold lies between Target and TargetMax (marching tetrahedra, six per cube), in grid coordinates,
// split into meshes below Unity's 65k-vertex limit.
public class MarchingCubesThread
{
    public float Target;
    public float TargetMax;
    public volatile bool Ready;
    public List<List<Vector3>> multi_verts = new List<List<Vector3>>();
    public List<List<int>> multi_index = new List<List<int>>();

    private const int MaxVerts = 65001;
    private static readonly int[,] Corners = { { 0, 0, 0 }, { 1, 0, 0 }, { 1, 1, 0 }, { 0, 1, 0 }, { 0, 0, 1 }, { 1, 0, 1 }, { 1, 1, 1 }, { 0, 1, 1 } };
    private static readonly int[,] Tetras = { { 0, 5, 1, 6 }, { 0, 1, 2, 6 }, { 0, 2, 3, 6 }, { 0, 3, 7, 6 }, { 0, 7, 4, 6 }, { 0, 4, 5, 6 } };

    private readonly float[,,] _data;
    private readonly int[] _in = new int[4];
    private readonly int[] _out = new int[4];
    private List<Vector3> _verts;
    private List<int> _index;

    public MarchingCubesThread(float[,,] data)
    {
        _data = data;
    }

    public void ThreadProc()
    {
        try
        {
            Build();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        Ready = true;
    }

    private void Build()
    {
        int nx = _data.GetLength(0), ny = _data.GetLength(1), nz = _data.GetLength(2);
        Vector3[] p = new Vector3[8];
        float[] v = new float[8];
        for (int x = 0; x < nx - 1; x++)
            for (int y = 0; y < ny - 1; y++)
                for (int z = 0; z < nz - 1; z++)
                {
                    for (int c = 0; c < 8; c++)
                    {
                        int cx = x + Corners[c, 0], cy = y + Corners[c, 1], cz = z + Corners[c, 2];
                        p[c] = new Vector3(cx, cy, cz);
                        float gold = _data[cx, cy, cz];
                        v[c] = Mathf.Min(gold - Target, TargetMax - gold);
                    }
                    for (int t = 0; t < 6; t++)
                        Tetra(p, v, t);
                }
    }

    private void Tetra(Vector3[] p, float[] v, int t)
    {
        int nIn = 0, nOut = 0;
        for (int k = 0; k < 4; k++)
        {
            int c = Tetras[t, k];
            if (v[c] >= 0f)
                _in[nIn++] = c;
            else
                _out[nOut++] = c;
        }
        if (nIn == 0 || nOut == 0)
            return;
        Vector3 outward = Centroid(p, _out, nOut) - Centroid(p, _in, nIn);
        if (nIn == 1 || nOut == 1)
        {
            int lone = nIn == 1 ? _in[0] : _out[0];
            int[] others = nIn == 1 ? _out : _in;
            Emit(Edge(p, v, lone, others[0]), Edge(p, v, lone, others[1]), Edge(p, v, lone, others[2]), outward);
        }
        else
        {
            Vector3 a = Edge(p, v, _in[0], _out[0]), b = Edge(p, v, _in[0], _out[1]);
            Vector3 c = Edge(p, v, _in[1], _out[1]), d = Edge(p, v, _in[1], _out[0]);
            Emit(a, b, c, outward);
            Emit(a, c, d, outward);
        }
    }

    private static Vector3 Edge(Vector3[] p, float[] v, int i, int j)
    {
        return p[i] + (p[j] - p[i]) * (v[i] / (v[i] - v[j]));
    }

    private static Vector3 Centroid(Vector3[] p, int[] corners, int n)
    {
        Vector3 sum = Vector3.zero;
        for (int k = 0; k < n; k++)
            sum += p[corners[k]];
        return sum / n;
    }

    private void Emit(Vector3 a, Vector3 b, Vector3 c, Vector3 outward)
    {
        if (Vector3.Dot(Vector3.Cross(b - a, c - a), outward) < 0f)
        {
            Vector3 s = b;
            b = c;
            c = s;
        }
        if (_verts == null || _verts.Count + 3 > MaxVerts)
        {
            _verts = new List<Vector3>();
            _index = new List<int>();
            multi_verts.Add(_verts);
            multi_index.Add(_index);
        }
        for (int k = 0; k < 3; k++)
            _index.Add(_verts.Count + k);
        _verts.Add(a);
        _verts.Add(b);
        _verts.Add(c);
    }
}
