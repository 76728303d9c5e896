// Stand-in for Unity's Graphics, CullingGroup, Gizmos and the legacy immediate-mode GUI: nothing is drawn; culling state is computed.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex = 0, MaterialPropertyBlock properties = null, bool castShadows = true, bool receiveShadows = true) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count = 1023, MaterialPropertyBlock properties = null,
            ShadowCastingMode castShadows = ShadowCastingMode.On, bool receiveShadows = true, int layer = 0, Camera camera = null) { }
        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, List<Matrix4x4> matrices, MaterialPropertyBlock properties = null,
            ShadowCastingMode castShadows = ShadowCastingMode.On, bool receiveShadows = true, int layer = 0, Camera camera = null) { }
        public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) { }
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat = null) { }
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
        public static void Blit(Texture source, Material mat, int pass = -1) { }
        public static void CopyTexture(Texture src, Texture dst) { }
        public static void CopyTexture(Texture src, int srcElement, int srcMip, Texture dst, int dstElement, int dstMip) { }
        public static void SetRenderTarget(RenderTexture rt) => RenderTexture.active = rt;
        public static void SetRenderTarget(RenderTexture rt, int mipLevel, CubemapFace face = CubemapFace.Unknown, int depthSlice = 0) => RenderTexture.active = rt;
    }

    public struct BoundingSphere
    {
        public Vector3 position;
        public float radius;
        public BoundingSphere(Vector3 pos, float rad) { position = pos; radius = rad; }
        public BoundingSphere(Vector4 packedSphere) { position = new Vector3(packedSphere.x, packedSphere.y, packedSphere.z); radius = packedSphere.w; }
    }

    public struct CullingGroupEvent
    {
        private readonly int m_Index;
        private readonly byte m_PrevState, m_ThisState;
        private const byte kIsVisibleMask = 128, kDistanceMask = 127;
        internal CullingGroupEvent(int index, bool wasVisible, int prevDistance, bool isVisible, int distance)
        {
            m_Index = index;
            m_PrevState = (byte)((wasVisible ? kIsVisibleMask : 0) | (prevDistance & kDistanceMask));
            m_ThisState = (byte)((isVisible ? kIsVisibleMask : 0) | (distance & kDistanceMask));
        }
        public int index => m_Index;
        public bool isVisible => (m_ThisState & kIsVisibleMask) != 0;
        public bool wasVisible => (m_PrevState & kIsVisibleMask) != 0;
        public bool hasBecomeVisible => isVisible && !wasVisible;
        public bool hasBecomeInvisible => !isVisible && wasVisible;
        public int currentDistance => m_ThisState & kDistanceMask;
        public int previousDistance => m_PrevState & kDistanceMask;
    }

    public class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        private BoundingSphere[] m_Spheres = new BoundingSphere[0];
        private int m_Count;
        private float[] m_Distances = new float[0];
        private bool[] m_Visible = new bool[0];
        private int[] m_Band = new int[0];
        private Vector3? m_RefPoint;
        private Transform m_RefTransform;
        private Camera m_Camera;
        private bool m_Enabled = true, m_Disposed;

        public StateChanged onStateChanged { get; set; }
        public bool enabled { get => m_Enabled; set { m_Enabled = value; Refresh(); } }
        public Camera targetCamera { get => m_Camera; set { m_Camera = value; Refresh(); } }

        public void Dispose() { m_Disposed = true; onStateChanged = null; m_Camera = null; }

        public void SetBoundingSpheres(BoundingSphere[] array)
        {
            m_Spheres = array ?? new BoundingSphere[0];
            m_Count = m_Spheres.Length;
            m_Visible = new bool[m_Count];
            m_Band = new int[m_Count];
            Refresh();
        }
        public void SetBoundingSphereCount(int count) { m_Count = Mathf.Clamp(count, 0, m_Spheres.Length); Refresh(); }
        public void SetBoundingDistances(float[] distances) { m_Distances = distances != null ? (float[])distances.Clone() : new float[0]; Refresh(); }
        public void SetDistanceReferencePoint(Vector3 point) { m_RefPoint = point; m_RefTransform = null; Refresh(); }
        public void SetDistanceReferencePoint(Transform transform) { m_RefTransform = transform; m_RefPoint = null; Refresh(); }

        public bool IsVisible(int index) => index >= 0 && index < m_Count && m_Visible[index];
        public int GetDistance(int index) => index >= 0 && index < m_Count ? m_Band[index] : 0;

        private void Refresh()
        {
            if (m_Disposed || !m_Enabled) return;
            Vector3? refPoint = m_RefTransform != null ? m_RefTransform.position : m_RefPoint;
            for (int i = 0; i < m_Count; i++)
            {
                BoundingSphere s = m_Spheres[i];
                bool visible = m_Camera != null && m_Camera.isActiveAndEnabled && m_Camera.SeesSphere(s.position, s.radius);
                int band = 0;
                if (refPoint.HasValue)
                {
                    float d = Vector3.Distance(refPoint.Value, s.position) - s.radius;
                    while (band < m_Distances.Length && d >= m_Distances[band]) band++;
                }
                if (visible == m_Visible[i] && band == m_Band[i]) continue;
                var e = new CullingGroupEvent(i, m_Visible[i], m_Band[i], visible, band);
                m_Visible[i] = visible; m_Band[i] = band;
                onStateChanged?.Invoke(e);
            }
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawRay(Ray r) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Ignore = 11, Used = 12 }

    public sealed class Event
    {
        private static readonly Event s_Current = new Event { type = EventType.Layout };
        public static Event current { get => s_Current; set { } }
        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public Vector2 mousePosition { get; set; }
        public int button { get; set; }
        public char character { get; set; }
        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
        public bool isMouse => type >= EventType.MouseDown && type <= EventType.MouseDrag;
        public void Use() => type = EventType.Used;
    }

    public class GUIStyle
    {
        public string name { get; set; } = "";
        public int fontSize { get; set; }
    }

    public sealed class GUISkin : ScriptableObject
    {
        private readonly Dictionary<string, GUIStyle> m_Styles = new Dictionary<string, GUIStyle>();
        public GUIStyle GetStyle(string styleName)
        {
            if (!m_Styles.TryGetValue(styleName, out var s)) m_Styles[styleName] = s = new GUIStyle { name = styleName };
            return s;
        }
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
        private static GUISkin s_Skin;
        public static GUISkin skin { get => s_Skin != null ? s_Skin : (s_Skin = ScriptableObject.CreateInstance<GUISkin>()); set => s_Skin = value; }
        public static Color color { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static int depth { get; set; }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend = true, float imageAspect = 0f) { }
        internal static string clicked; internal static bool taken;
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { func(id); return clientRect; }
        internal static bool Pressed(string text) => text != null && text.Trim() == clicked && (taken = true);
        public static void DragWindow() { }
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Pressed(text);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Pressed(text);
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => GUI.Pressed(text) ? !value : value;
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => value;
        public static void Space(float pixels) { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(string style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(string style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
    }
}
