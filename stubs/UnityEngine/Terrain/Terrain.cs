// Stand-in for Unity's Terrain and TerrainData: real height, alpha and tree arrays; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class SplatPrototype
    {
        public Texture2D texture { get; set; }
        public Texture2D normalMap { get; set; }
        public Vector2 tileSize { get; set; } = new Vector2(15f, 15f);
        public Vector2 tileOffset { get; set; }
        public float metallic { get; set; }
        public float smoothness { get; set; }
        public Color specular { get; set; }
    }

    public sealed class TreePrototype
    {
        public GameObject prefab { get; set; }
        public float bendFactor { get; set; }
    }

    public struct TreeInstance
    {
        public Vector3 position;
        public float widthScale, heightScale, rotation;
        public Color32 color, lightmapColor;
        public int prototypeIndex;
    }

    public sealed class TerrainData : Object
    {
        int hres = 33, ares = 16;
        float[,] heights = new float[33, 33];
        float[,,] alphas = new float[16, 16, 0];
        Vector3 sizeValue = new Vector3(32f, 600f, 32f);
        SplatPrototype[] splats = new SplatPrototype[0];
        readonly Dictionary<int, Texture2D> alphaTextures = new Dictionary<int, Texture2D>();
        List<TreeInstance> trees = new List<TreeInstance>();

        public TerrainData() { name = ""; }

        static int Pow2Plus1(int v, int min, int max) { return Mathf.Clamp(Mathf.ClosestPowerOfTwo(Math.Max(v - 1, 1)) + 1, min, max); }

        public int heightmapResolution
        {
            get { return hres; }
            set { hres = Pow2Plus1(value, 33, 4097); heights = new float[hres, hres]; }
        }
        public int heightmapWidth { get { return hres; } }
        public int heightmapHeight { get { return hres; } }
        public Vector3 size { get { return sizeValue; } set { sizeValue = value; } }
        public Vector3 heightmapScale { get { return new Vector3(sizeValue.x / (hres - 1), sizeValue.y, sizeValue.z / (hres - 1)); } }
        public Bounds bounds
        {
            get
            {
                float lo = 1f, hi = 0f;
                foreach (var h in heights) { lo = Mathf.Min(lo, h); hi = Mathf.Max(hi, h); }
                var b = new Bounds();
                b.SetMinMax(new Vector3(0f, lo * sizeValue.y, 0f), new Vector3(sizeValue.x, hi * sizeValue.y, sizeValue.z));
                return b;
            }
        }
        public int baseMapResolution { get; set; } = 1024;
        public float thickness { get; set; } = 1f;
        public float wavingGrassStrength { get; set; } = 0.5f;
        public float wavingGrassAmount { get; set; } = 0.5f;
        public float wavingGrassSpeed { get; set; } = 0.5f;
        public Color wavingGrassTint { get; set; } = new Color(0.7f, 0.6f, 0.5f);

        void CheckRegion(int x, int y, int w, int h, int resX, int resY)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > resX || y + h > resY)
                throw new ArgumentException("Trying to access out-of-bounds terrain data.");
        }

        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            CheckRegion(xBase, yBase, width, height, hres, hres);
            var r = new float[height, width];
            for (int y = 0; y < height; y++) for (int x = 0; x < width; x++) r[y, x] = heights[yBase + y, xBase + x];
            return r;
        }
        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            int h = heights.GetLength(0), w = heights.GetLength(1);
            CheckRegion(xBase, yBase, w, h, hres, hres);
            for (int y = 0; y < h; y++) for (int x = 0; x < w; x++) this.heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
        }
        public void SetHeightsDelayLOD(int xBase, int yBase, float[,] heights) { SetHeights(xBase, yBase, heights); }
        public float GetHeight(int x, int y)
        {
            return heights[Mathf.Clamp(y, 0, hres - 1), Mathf.Clamp(x, 0, hres - 1)] * sizeValue.y;
        }
        // x, y normalised over the terrain; bilinear between the heightmap samples.
        public float GetInterpolatedHeight(float x, float y)
        {
            float fx = Mathf.Clamp01(x) * (hres - 1), fy = Mathf.Clamp01(y) * (hres - 1);
            int x0 = Math.Min((int)fx, hres - 2), y0 = Math.Min((int)fy, hres - 2);
            float tx = fx - x0, ty = fy - y0;
            float a = Mathf.Lerp(heights[y0, x0], heights[y0, x0 + 1], tx);
            float b = Mathf.Lerp(heights[y0 + 1, x0], heights[y0 + 1, x0 + 1], tx);
            return Mathf.Lerp(a, b, ty) * sizeValue.y;
        }
        public Vector3 GetInterpolatedNormal(float x, float y)
        {
            float dx = 1f / (hres - 1), dy = dx;
            float hl = GetInterpolatedHeight(x - dx, y), hr = GetInterpolatedHeight(x + dx, y);
            float hd = GetInterpolatedHeight(x, y - dy), hu = GetInterpolatedHeight(x, y + dy);
            var s = heightmapScale;
            return new Vector3((hl - hr) / (2f * s.x), 1f, (hd - hu) / (2f * s.z)).normalized;
        }
        public float GetSteepness(float x, float y) { return Vector3.Angle(GetInterpolatedNormal(x, y), Vector3.up); }

        public int alphamapResolution
        {
            get { return ares; }
            set { ares = Mathf.Clamp(Mathf.ClosestPowerOfTwo(value), 16, 2048); ResizeAlphas(alphamapLayers, true); }
        }
        public int alphamapWidth { get { return ares; } }
        public int alphamapHeight { get { return ares; } }
        public int alphamapLayers { get { return alphas.GetLength(2); } }
        public int alphamapTextureCount { get { return (alphamapLayers + 3) / 4; } }
        public Texture2D[] alphamapTextures
        {
            get { var r = new Texture2D[alphamapTextureCount]; for (int i = 0; i < r.Length; i++) r[i] = GetAlphamapTexture(i); return r; }
        }

        // A new first layer starts fully painted, as in Unity.
        void ResizeAlphas(int layers, bool reset)
        {
            var old = alphas;
            alphas = new float[ares, ares, layers];
            int keep = reset ? 0 : Math.Min(old.GetLength(2), layers);
            for (int y = 0; y < ares; y++)
                for (int x = 0; x < ares; x++)
                {
                    for (int l = 0; l < keep; l++) alphas[y, x, l] = old[y, x, l];
                    if (keep == 0 && layers > 0) alphas[y, x, 0] = 1f;
                }
        }

        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            CheckRegion(x, y, width, height, ares, ares);
            int n = alphamapLayers;
            var r = new float[height, width, n];
            for (int j = 0; j < height; j++) for (int i = 0; i < width; i++) for (int l = 0; l < n; l++) r[j, i, l] = alphas[y + j, x + i, l];
            return r;
        }
        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            int h = map.GetLength(0), w = map.GetLength(1), n = map.GetLength(2);
            if (n != alphamapLayers) throw new ArgumentException("X or Y base out of bounds. Setting up to " + n + " layers but terrain has " + alphamapLayers);
            CheckRegion(x, y, w, h, ares, ares);
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) for (int l = 0; l < n; l++) alphas[y + j, x + i, l] = map[j, i, l];
        }

        // The control texture `index`: layers 4*index..4*index+3 in its RGBA channels (the game reaches it through reflection).
        internal Texture2D GetAlphamapTexture(int index)
        {
            if (index < 0 || index >= alphamapTextureCount) return null;
            if (!alphaTextures.TryGetValue(index, out var tex) || tex == null || tex.width != ares)
                alphaTextures[index] = tex = new Texture2D(ares, ares, TextureFormat.RGBA32, false) { name = "SplatAlpha " + index };
            var px = new Color[ares * ares];
            int n = alphamapLayers;
            for (int y = 0; y < ares; y++)
                for (int x = 0; x < ares; x++)
                {
                    var c = new Color(0f, 0f, 0f, 0f);
                    for (int k = 0; k < 4; k++) { int l = index * 4 + k; if (l < n) c[k] = alphas[y, x, l]; }
                    px[y * ares + x] = c;
                }
            tex.SetPixels(px);
            tex.Apply();
            return tex;
        }

        public SplatPrototype[] splatPrototypes
        {
            get { return (SplatPrototype[])splats.Clone(); }
            set { splats = value == null ? new SplatPrototype[0] : (SplatPrototype[])value.Clone(); ResizeAlphas(splats.Length, false); }
        }

        public TreePrototype[] treePrototypes { get; set; } = new TreePrototype[0];
        public TreeInstance[] treeInstances { get { return trees.ToArray(); } set { trees = new List<TreeInstance>(value ?? new TreeInstance[0]); } }
        public int treeInstanceCount { get { return trees.Count; } }
        public TreeInstance GetTreeInstance(int index) { return trees[index]; }
        public void SetTreeInstance(int index, TreeInstance instance) { trees[index] = instance; }
        internal void AddTree(TreeInstance t) { trees.Add(t); }
        public void RefreshPrototypes() { }
    }

    public sealed class Terrain : Behaviour
    {
        public enum MaterialType { BuiltInStandard = 0, BuiltInLegacyDiffuse, BuiltInLegacySpecular, Custom }

        public TerrainData terrainData { get; set; }
        public MaterialType materialType { get; set; }
        public Material materialTemplate { get; set; }
        public bool drawHeightmap { get; set; } = true;
        public bool drawTreesAndFoliage { get; set; } = true;
        public float heightmapPixelError { get; set; } = 5f;
        public int heightmapMaximumLOD { get; set; }
        public float basemapDistance { get; set; } = 1000f;
        public float treeDistance { get; set; } = 5000f;
        public float treeBillboardDistance { get; set; } = 50f;
        public float treeCrossFadeLength { get; set; } = 5f;
        public int treeMaximumFullLODCount { get; set; } = 50;
        public float detailObjectDistance { get; set; } = 80f;
        public float detailObjectDensity { get; set; } = 1f;
        public bool castShadows { get; set; } = true;
        public bool collectDetailPatches { get; set; } = true;
        public Terrain leftNeighbor { get; private set; }
        public Terrain topNeighbor { get; private set; }
        public Terrain rightNeighbor { get; private set; }
        public Terrain bottomNeighbor { get; private set; }

        public static Terrain activeTerrain { get { return FindObjectOfType<Terrain>(); } }
        public static Terrain[] activeTerrains { get { return FindObjectsOfType<Terrain>(); } }

        public void SetNeighbors(Terrain left, Terrain top, Terrain right, Terrain bottom)
        {
            leftNeighbor = left; topNeighbor = top; rightNeighbor = right; bottomNeighbor = bottom;
        }
        public void ApplyDelayedHeightmapModification() { }
        public void Flush() { }
        public void AddTreeInstance(TreeInstance instance) { terrainData.AddTree(instance); }
        public Vector3 GetPosition() { return transform.position; }
        // As in Unity: the surface height under worldPosition, relative to the terrain's position.
        public float SampleHeight(Vector3 worldPosition)
        {
            var p = transform.position; var s = terrainData.size;
            return terrainData.GetInterpolatedHeight((worldPosition.x - p.x) / s.x, (worldPosition.z - p.z) / s.z);
        }
    }
}
