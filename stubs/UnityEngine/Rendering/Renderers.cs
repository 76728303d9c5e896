// Stand-in for Unity's renderers and Mesh: materials, bounds and mesh data kept; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];
        private readonly HashSet<Material> m_Instanced = new HashSet<Material>();
        private MaterialPropertyBlock m_Block;
        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { var a = m_Materials.Length == 0 ? new Material[1] : (Material[])m_Materials.Clone(); a[0] = value; m_Materials = a; }
        }
        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
        }
        private Material Instance(int i)
        {
            Material m = m_Materials[i];
            if (m == null || m_Instanced.Contains(m)) return m;
            Material copy = new Material(m) { name = m.name + " (Instance)" };
            m_Instanced.Add(copy);
            m_Materials = (Material[])m_Materials.Clone();
            m_Materials[i] = copy;
            return copy;
        }
        public Material material
        {
            get => m_Materials.Length > 0 ? Instance(0) : null;
            set => sharedMaterial = value;
        }
        public Material[] materials
        {
            get { for (int i = 0; i < m_Materials.Length; i++) Instance(i); return (Material[])m_Materials.Clone(); }
            set => sharedMaterials = value;
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.one);
        protected static Bounds ToWorld(Transform t, Bounds local)
        {
            Vector3 c = local.center, e = local.extents;
            Bounds b = new Bounds(t.TransformPoint(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }

        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                Bounds b = bounds;
                foreach (var cam in Camera.allCameras)
                    if ((cam.cullingMask & (1 << gameObject.layer)) != 0 && cam.SeesSphere(b.center, b.extents.magnitude)) return true;
                return false;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_Block = properties == null ? null : new MaterialPropertyBlock(); m_Block?.CopyFrom(properties); }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.Clear(); if (m_Block != null) dest.CopyFrom(m_Block); }
    }

    public class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                var f = GetComponent<MeshFilter>();
                return f != null && f.sharedMesh != null ? ToWorld(transform, f.sharedMesh.bounds) : base.bounds;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        private Bounds? m_LocalBounds;
        public Mesh sharedMesh { get; set; }
        public Bounds localBounds
        {
            get => m_LocalBounds ?? (sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one));
            set => m_LocalBounds = value;
        }
        public override Bounds bounds => ToWorld(transform, localBounds);
        public void BakeMesh(Mesh mesh)
        {
            mesh.Clear();
            if (sharedMesh != null) mesh.CopyFrom(sharedMesh);
        }
    }

    public class BillboardRenderer : Renderer
    {
        public BillboardAsset billboard { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_Mesh;
        private readonly Mesh[] m_Owned = new Mesh[1];
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        public Mesh mesh
        {
            get
            {
                if (m_Mesh != null && m_Owned[0] != m_Mesh) { Mesh copy = new Mesh(); copy.CopyFrom(m_Mesh); copy.name = m_Mesh.name + " Instance"; m_Mesh = copy; }
                else if (m_Mesh == null) m_Mesh = new Mesh();
                return m_Owned[0] = m_Mesh;
            }
            set => m_Owned[0] = m_Mesh = value;
        }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        private Color[] m_Colors = new Color[0];
        private readonly List<Vector4>[] m_UVs = new List<Vector4>[8];
        private readonly List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
        private readonly List<MeshTopology> m_Topology = new List<MeshTopology> { MeshTopology.Triangles };
        private Bounds m_Bounds;

        public Mesh() { name = ""; }

        internal void CopyFrom(Mesh m)
        {
            m_Vertices = (Vector3[])m.m_Vertices.Clone(); m_Normals = (Vector3[])m.m_Normals.Clone();
            m_Colors = (Color[])m.m_Colors.Clone();
            for (int i = 0; i < 8; i++) m_UVs[i] = m.m_UVs[i] == null ? null : new List<Vector4>(m.m_UVs[i]);
            m_SubMeshes.Clear(); m_SubMeshes.AddRange(m.m_SubMeshes.Select(s => (int[])s.Clone()));
            m_Topology.Clear(); m_Topology.AddRange(m.m_Topology);
            m_Bounds = m.m_Bounds;
        }

        public int vertexCount => m_Vertices.Length;
        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; RecalculateBounds(); } }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        public Color[] colors { get => (Color[])m_Colors.Clone(); set => m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; }
        public Vector2[] uv { get => GetUV2(0); set => SetUV2(0, value); }
        private Vector2[] GetUV2(int ch) => m_UVs[ch] == null ? new Vector2[0] : m_UVs[ch].Select(v => new Vector2(v.x, v.y)).ToArray();
        private void SetUV2(int ch, Vector2[] v) => m_UVs[ch] = v?.Select(x => new Vector4(x.x, x.y, 0f, 0f)).ToList();

        public int subMeshCount
        {
            get => m_SubMeshes.Count;
            set
            {
                while (m_SubMeshes.Count < value) { m_SubMeshes.Add(new int[0]); m_Topology.Add(MeshTopology.Triangles); }
                if (value >= 0 && m_SubMeshes.Count > value) { m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value); m_Topology.RemoveRange(value, m_Topology.Count - value); }
            }
        }
        public int[] triangles
        {
            get => m_SubMeshes.Where((s, i) => m_Topology[i] == MeshTopology.Triangles).SelectMany(s => s).ToArray();
            set { subMeshCount = 1; SetTriangles(value, 0); }
        }

        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Colors = new Color[0];
            for (int i = 0; i < 8; i++) m_UVs[i] = null;
            for (int i = 0; i < m_SubMeshes.Count; i++) m_SubMeshes[i] = new int[0];
            m_Bounds = default;
        }
        public void MarkDynamic() { }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        public void GetVertices(List<Vector3> vertices) { vertices.Clear(); vertices.AddRange(m_Vertices); }
        public void SetNormals(List<Vector3> inNormals) => normals = inNormals.ToArray();
        public void SetColors(List<Color> inColors) => colors = inColors.ToArray();
        public void SetUVs(int channel, List<Vector2> uvs) => m_UVs[channel] = uvs.Select(v => new Vector4(v.x, v.y, 0f, 0f)).ToList();
        public void SetUVs(int channel, List<Vector3> uvs) => m_UVs[channel] = uvs.Select(v => new Vector4(v.x, v.y, v.z, 0f)).ToList();
        public void SetUVs(int channel, List<Vector4> uvs) => m_UVs[channel] = new List<Vector4>(uvs);

        private void CheckSubMesh(int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Count) throw new IndexOutOfRangeException("Failed setting triangles. Submesh index is out of bounds.");
        }
        public void SetTriangles(int[] triangles, int submesh) => SetTriangles(triangles, submesh, true);
        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds) => SetIndices(triangles, MeshTopology.Triangles, submesh, calculateBounds);
        public void SetTriangles(List<int> triangles, int submesh) => SetTriangles(triangles.ToArray(), submesh, true);
        public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds) => SetTriangles(triangles.ToArray(), submesh, calculateBounds);
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) => SetIndices(indices, topology, submesh, true);
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds)
        {
            CheckSubMesh(submesh);
            if (indices.Any(i => i < 0 || i >= m_Vertices.Length)) throw new ArgumentException("Mesh.SetIndices: some indices are referencing out of bounds vertices.");
            m_SubMeshes[submesh] = (int[])indices.Clone();
            m_Topology[submesh] = topology;
            if (calculateBounds) RecalculateBounds();
        }
        public int[] GetTriangles(int submesh) { CheckSubMesh(submesh); return m_Topology[submesh] == MeshTopology.Triangles ? (int[])m_SubMeshes[submesh].Clone() : new int[0]; }
        public int[] GetIndices(int submesh) { CheckSubMesh(submesh); return (int[])m_SubMeshes[submesh].Clone(); }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = default; return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (var v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            m_Bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int s = 0; s < m_SubMeshes.Count; s++)
            {
                if (m_Topology[s] != MeshTopology.Triangles) continue;
                int[] t = m_SubMeshes[s];
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    Vector3 f = Vector3.Cross(m_Vertices[t[i + 1]] - m_Vertices[t[i]], m_Vertices[t[i + 2]] - m_Vertices[t[i]]);
                    n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class BillboardAsset : Object
    {
        private Vector2[] m_Vertices = new Vector2[0];
        private ushort[] m_Indices = new ushort[0];
        public float width { get; set; }
        public float height { get; set; }
        public float bottom { get; set; }
        public int vertexCount => m_Vertices.Length;
        public int indexCount => m_Indices.Length;
        public Vector2[] GetVertices() => (Vector2[])m_Vertices.Clone();
        public void SetVertices(Vector2[] vertices) => m_Vertices = (Vector2[])vertices.Clone();
        public ushort[] GetIndices() => (ushort[])m_Indices.Clone();
        public void SetIndices(ushort[] indices) => m_Indices = (ushort[])indices.Clone();

        private void MakeMaterialProperties(MaterialPropertyBlock properties, Camera camera)
        {
            properties.SetVector("_BillboardSize", new Vector4(width, height, bottom, 0f));
            if (camera != null) properties.SetVector("_CameraXZAngle", new Vector4(camera.transform.eulerAngles.y * Mathf.Deg2Rad, 0f, 0f, 0f));
        }
    }

    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public float fadeTransitionWidth;
        public Renderer[] renderers;
        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
            fadeTransitionWidth = 0f;
        }
    }

    public class LODGroup : Component
    {
        private LOD[] m_LODs = new LOD[0];
        public bool enabled { get; set; } = true;
        public int lodCount => m_LODs.Length;
        public LOD[] GetLODs() => (LOD[])m_LODs.Clone();
        public void SetLODs(LOD[] lods) => m_LODs = (LOD[])lods.Clone();
    }
}
