// Stand-in for Unity's Material, Shader, MaterialPropertyBlock and the removed ProceduralMaterial: named property stores, no GPU.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, EmissiveIsBlack = 4, AnyEmissive = 3 }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        internal static readonly List<string> s_IdNames = new List<string>();
        internal readonly HashSet<string> properties = new HashSet<string>();
        public int maximumLOD { get; set; } = -1;
        public static int globalMaximumLOD { get; set; } = int.MaxValue;
        public int renderQueue { get; set; } = 2000;

        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!s_Shaders.TryGetValue(name, out var s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id)) { id = s_IdNames.Count; s_IdNames.Add(name); s_Ids[name] = id; }
            return id;
        }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public bool isEmpty => values.Count == 0;
        public void Clear() => values.Clear();
        internal void CopyFrom(MaterialPropertyBlock o) { foreach (var kv in o.values) values[kv.Key] = kv.Value; }
        private T Get<T>(string name) => values.TryGetValue(name, out var v) && v is T t ? t : default;
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetFloat(int nameID, float value) => SetFloat(Shader.s_IdNames[nameID], value);
        public void SetInt(string name, int value) => values[name] = (float)value;
        public void SetColor(string name, Color value) => values[name] = value;
        public void SetColor(int nameID, Color value) => SetColor(Shader.s_IdNames[nameID], value);
        public void SetVector(string name, Vector4 value) => values[name] = value;
        public void SetVector(int nameID, Vector4 value) => SetVector(Shader.s_IdNames[nameID], value);
        public void SetTexture(string name, Texture value) => values[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public int GetInt(string name) => (int)Get<float>(name);
        public Color GetColor(string name) => Get<Color>(name);
        public Vector4 GetVector(string name) => Get<Vector4>(name);
        public Texture GetTexture(string name) => Get<Texture>(name);
    }

    public class Material : Object
    {
        private Shader m_Shader;
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector4> m_TexST = new Dictionary<string, Vector4>();
        private readonly HashSet<string> m_Keywords = new HashSet<string>();
        private int m_RenderQueue = -1;

        public Material(Shader shader) { m_Shader = shader; name = ""; m_Colors["_Color"] = Color.white; Touch("_Color"); }
        public Material(Material source) { name = source.name; CopyAll(source, true); }

        private void Touch(string name) { if (m_Shader != null) m_Shader.properties.Add(name); }
        private void CopyAll(Material s, bool withShader)
        {
            if (withShader) { m_Shader = s.m_Shader; m_RenderQueue = s.m_RenderQueue; globalIlluminationFlags = s.globalIlluminationFlags; }
            foreach (var kv in s.m_Floats) m_Floats[kv.Key] = kv.Value;
            foreach (var kv in s.m_Colors) m_Colors[kv.Key] = kv.Value;
            foreach (var kv in s.m_Vectors) m_Vectors[kv.Key] = kv.Value;
            foreach (var kv in s.m_Textures) m_Textures[kv.Key] = kv.Value;
            foreach (var kv in s.m_TexST) m_TexST[kv.Key] = kv.Value;
            m_Keywords.Clear(); m_Keywords.UnionWith(s.m_Keywords);
        }

        public Shader shader { get => m_Shader; set => m_Shader = value; }
        public int renderQueue { get => m_RenderQueue >= 0 ? m_RenderQueue : (m_Shader != null ? m_Shader.renderQueue : 2000); set => m_RenderQueue = value; }
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; } = MaterialGlobalIlluminationFlags.EmissiveIsBlack;

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        public bool HasProperty(string name) => m_Floats.ContainsKey(name) || m_Colors.ContainsKey(name) || m_Vectors.ContainsKey(name)
            || m_Textures.ContainsKey(name) || m_TexST.ContainsKey(name) || (m_Shader != null && m_Shader.properties.Contains(name));
        public bool HasProperty(int nameID) => HasProperty(Shader.s_IdNames[nameID]);

        public void SetFloat(string name, float value) { m_Floats[name] = value; Touch(name); }
        public void SetFloat(int nameID, float value) => SetFloat(Shader.s_IdNames[nameID], value);
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out float v) ? v : 0f;
        public float GetFloat(int nameID) => GetFloat(Shader.s_IdNames[nameID]);
        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int nameID, int value) => SetFloat(nameID, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int nameID) => (int)GetFloat(nameID);
        public void SetColor(string name, Color value) { m_Colors[name] = value; Touch(name); }
        public void SetColor(int nameID, Color value) => SetColor(Shader.s_IdNames[nameID], value);
        public Color GetColor(string name) => m_Colors.TryGetValue(name, out Color c) ? c : (m_Vectors.TryGetValue(name, out Vector4 v) ? new Color(v.x, v.y, v.z, v.w) : default);
        public Color GetColor(int nameID) => GetColor(Shader.s_IdNames[nameID]);
        public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; m_Colors.Remove(name); Touch(name); }
        public void SetVector(int nameID, Vector4 value) => SetVector(Shader.s_IdNames[nameID], value);
        public Vector4 GetVector(string name) => m_Vectors.TryGetValue(name, out Vector4 v) ? v : (m_Colors.TryGetValue(name, out Color c) ? new Vector4(c.r, c.g, c.b, c.a) : default);
        public Vector4 GetVector(int nameID) => GetVector(Shader.s_IdNames[nameID]);
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; Touch(name); }
        public void SetTexture(int nameID, Texture value) => SetTexture(Shader.s_IdNames[nameID], value);
        public Texture GetTexture(string name) => m_Textures.TryGetValue(name, out Texture t) ? t : null;
        public Texture GetTexture(int nameID) => GetTexture(Shader.s_IdNames[nameID]);
        internal IEnumerable<Texture> Textures => m_Textures.Values;

        private Vector4 ST(string name) => m_TexST.TryGetValue(name, out Vector4 v) ? v : new Vector4(1f, 1f, 0f, 0f);
        public void SetTextureOffset(string name, Vector2 value) { Vector4 v = ST(name); m_TexST[name] = new Vector4(v.x, v.y, value.x, value.y); Touch(name); }
        public void SetTextureScale(string name, Vector2 value) { Vector4 v = ST(name); m_TexST[name] = new Vector4(value.x, value.y, v.z, v.w); Touch(name); }
        public Vector2 GetTextureOffset(string name) { Vector4 v = ST(name); return new Vector2(v.z, v.w); }
        public Vector2 GetTextureScale(string name) { Vector4 v = ST(name); return new Vector2(v.x, v.y); }

        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);
        public bool SetPass(int pass) => pass == 0;

        public void CopyPropertiesFromMaterial(Material mat) => CopyAll(mat, false);

        public void Lerp(Material start, Material end, float t)
        {
            foreach (var k in start.m_Floats.Keys.Intersect(end.m_Floats.Keys).ToList()) SetFloat(k, Mathf.Lerp(start.m_Floats[k], end.m_Floats[k], t));
            foreach (var k in start.m_Colors.Keys.Intersect(end.m_Colors.Keys).ToList()) SetColor(k, Color.Lerp(start.m_Colors[k], end.m_Colors[k], t));
            foreach (var k in start.m_Vectors.Keys.Intersect(end.m_Vectors.Keys).ToList()) SetVector(k, Vector4.Lerp(start.m_Vectors[k], end.m_Vectors[k], t));
            foreach (var k in start.m_TexST.Keys.Intersect(end.m_TexST.Keys).ToList()) m_TexST[k] = Vector4.Lerp(start.m_TexST[k], end.m_TexST[k], t);
        }
    }

    public enum ProceduralProcessorUsage { Unsupported = 0, One = 1, Half = 2, All = 3 }

    public sealed class ProceduralMaterial : Material
    {
        public ProceduralMaterial(Shader shader) : base(shader) { }
        public static ProceduralProcessorUsage substanceProcessorUsage { get; set; } = ProceduralProcessorUsage.One;
        public bool isProcessing => false;
        public Texture[] GetGeneratedTextures() => Textures.Where(t => t != null).ToArray();
        public void RebuildTextures() { }
    }
}
