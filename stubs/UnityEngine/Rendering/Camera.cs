// Stand-in for Unity's Camera: settings kept, real projection math, no rendering.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        [Obsolete] public float near { get => nearClipPlane; set => nearClipPlane = value; }
        [Obsolete] public float far { get => farClipPlane; set => farClipPlane = value; }
        [Obsolete] public float fov { get => fieldOfView; set => fieldOfView = value; }
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public float[] layerCullDistances { get; set; } = new float[32];
        public DepthTextureMode depthTextureMode { get; set; }
        private float m_Aspect = -1f;

        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
                    foreach (var c in go.GetComponents<Camera>())
                        if (c.enabled) return c;
                return null;
            }
        }
        public static Camera current => null;
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray();

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
            set { float w = Screen.width, h = Screen.height; rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h); }
        }
        public int pixelWidth => Mathf.RoundToInt(pixelRect.width);
        public int pixelHeight => Mathf.RoundToInt(pixelRect.height);
        public float aspect { get => m_Aspect > 0f ? m_Aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); set => m_Aspect = value; }

        private float HalfHeightAt(float z) => orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeightAt(local.z);
            if (Mathf.Approximately(h, 0f)) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3((local.x / (h * aspect) + 1f) * 0.5f, (local.y / h + 1f) * 0.5f, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeightAt(position.z);
            Vector3 local = new Vector3((position.x * 2f - 1f) * h * aspect, (position.y * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 ViewportToScreenPoint(Vector3 position) { Rect r = pixelRect; return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z); }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width > 0 ? (position.x - r.x) / r.width : 0f, r.height > 0 ? (position.y - r.y) / r.height : 0f, position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.forward : origin - transform.position;
            return new Ray(origin, dir);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

        internal bool SeesSphere(Vector3 center, float radius)
        {
            Vector3 v = WorldToViewportPoint(center);
            if (v.z + radius < nearClipPlane || v.z - radius > farClipPlane) return false;
            float h = HalfHeightAt(Mathf.Max(v.z, nearClipPlane));
            float mx = h > 0f ? radius / (2f * h * aspect) : 0f, my = h > 0f ? radius / (2f * h) : 0f;
            return v.x >= -mx && v.x <= 1f + mx && v.y >= -my && v.y <= 1f + my;
        }

        public void Render() { }
    }
}
