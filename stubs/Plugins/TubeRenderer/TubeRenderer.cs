// Stand-in for the Unify-wiki TubeRenderer scripts: a tube Mesh (rings of crossSegments vertices) is built from the points; nothing is drawn.
using System;
using System.Linq;
using UnityEngine;

public class TubeRendererBase : MonoBehaviour
{
    [Serializable]
    public struct TubeVertex
    {
        public Vector3 point;
        public float radius;
        public Color color;
        public TubeVertex(Vector3 pt, float r, Color c) { point = pt; radius = r; color = c; }
    }

    public TubeVertex[] vertices = new TubeVertex[0];
    public Material material;
    public int crossSegments = 3;
    public bool useMeshCollision;
    public bool refresh;
    protected bool invertWinding;

    public virtual void SetPoints(Vector3[] points, float radius, Color col)
    {
        vertices = points.Select(p => new TubeVertex(p, radius, col)).ToArray();
        refresh = true;
    }

    public void SetMaterial(Material mat)
    {
        material = mat;
        var r = GetComponent<MeshRenderer>();
        if (r) r.sharedMaterial = mat;
    }

    public void Refresh() { refresh = false; BuildMesh(); }

    protected virtual void LateUpdate() { if (refresh) Refresh(); }

    private void BuildMesh()
    {
        var filter = GetComponent<MeshFilter>() ?? gameObject.AddComponent<MeshFilter>();
        if (!GetComponent<MeshRenderer>()) gameObject.AddComponent<MeshRenderer>().sharedMaterial = material;
        var mesh = filter.sharedMesh ?? (filter.sharedMesh = new Mesh { name = "Tube" });
        mesh.Clear();
        int n = vertices?.Length ?? 0, cs = Mathf.Max(crossSegments, 3);
        if (n < 2) return;
        var pos = new Vector3[n * cs];
        var colors = new Color[n * cs];
        var tris = new int[(n - 1) * cs * 6];
        for (int i = 0; i < n; i++)
        {
            var v = vertices[i];
            var dir = (vertices[Mathf.Min(i + 1, n - 1)].point - vertices[Mathf.Max(i - 1, 0)].point).normalized;
            var u = Vector3.Cross(dir, Vector3.up);
            if (u.sqrMagnitude < 1e-6f) u = Vector3.Cross(dir, Vector3.right);
            u = u.normalized;
            var w = Vector3.Cross(dir, u);
            for (int j = 0; j < cs; j++)
            {
                float a = j * 2f * Mathf.PI / cs;
                pos[i * cs + j] = transform.InverseTransformPoint(v.point + (u * Mathf.Cos(a) + w * Mathf.Sin(a)) * v.radius);
                colors[i * cs + j] = v.color;
            }
        }
        for (int i = 0, t = 0; i < n - 1; i++)
            for (int j = 0; j < cs; j++)
            {
                int a = i * cs + j, b = i * cs + (j + 1) % cs, c = a + cs, d = b + cs;
                if (invertWinding) { tris[t++] = a; tris[t++] = b; tris[t++] = c; tris[t++] = b; tris[t++] = d; tris[t++] = c; }
                else { tris[t++] = a; tris[t++] = c; tris[t++] = b; tris[t++] = b; tris[t++] = c; tris[t++] = d; }
            }
        mesh.vertices = pos;
        mesh.colors = colors;
        mesh.triangles = tris;
        mesh.RecalculateNormals();
        if (useMeshCollision) (GetComponent<MeshCollider>() ?? gameObject.AddComponent<MeshCollider>()).sharedMesh = mesh;
    }
}

public class TubeRenderer : TubeRendererBase { }

// Points come from rigidbodies; with CalculateMidPoints, MidPoints points are interpolated between each pair.
public class TubeRenderer3 : TubeRendererBase
{
    public int MidPoints = 3;
    public bool CalculateMidPoints = true;
    public bool InvertZ;

    public void SetPoints(Rigidbody[] points, float radius, Color col)
    {
        invertWinding = InvertZ;
        var src = points.Where(p => p).Select(p => p.position).ToArray();
        if (!CalculateMidPoints || src.Length < 2) { SetPoints(src, radius, col); return; }
        int m = Mathf.Max(MidPoints, 0) + 1;
        var all = new Vector3[(src.Length - 1) * m + 1];
        for (int i = 0; i < src.Length - 1; i++)
            for (int k = 0; k < m; k++) all[i * m + k] = Vector3.Lerp(src[i], src[i + 1], (float)k / m);
        all[all.Length - 1] = src[src.Length - 1];
        SetPoints(all, radius, col);
    }
}
