// Stand-in for Unity's colliders: shapes kept, world bounds and ray/overlap tests computed from the shape and the transform.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PhysicMaterialCombine { Average = 0, Minimum = 2, Multiply = 1, Maximum = 3 }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { name = ""; }
        public PhysicMaterial(string name) { this.name = name; }
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
        public float bounciness { get; set; }
        public PhysicMaterialCombine frictionCombine { get; set; }
        public PhysicMaterialCombine bounceCombine { get; set; }
        internal PhysicMaterial Copy(string newName)
        {
            return new PhysicMaterial(newName) { dynamicFriction = dynamicFriction, staticFriction = staticFriction, bounciness = bounciness, frictionCombine = frictionCombine, bounceCombine = bounceCombine };
        }
    }

    // An oriented box in world space: centre, unit axes, half extents.
    internal struct Obb
    {
        public Vector3 c, h, u0, u1, u2;
        public Obb(Vector3 center, Quaternion rot, Vector3 half)
        {
            c = center; h = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
            u0 = rot * Vector3.right; u1 = rot * Vector3.up; u2 = rot * Vector3.forward;
        }
        public Vector3 Axis(int i) { return i == 0 ? u0 : i == 1 ? u1 : u2; }
        public float Radius(Vector3 l) { return h.x * Mathf.Abs(Vector3.Dot(u0, l)) + h.y * Mathf.Abs(Vector3.Dot(u1, l)) + h.z * Mathf.Abs(Vector3.Dot(u2, l)); }
        public Bounds Aabb { get { return new Bounds(c, 2f * new Vector3(Radius(Vector3.right), Radius(Vector3.up), Radius(Vector3.forward))); } }
        public Vector3 Closest(Vector3 p)
        {
            var d = p - c; var r = c;
            for (int i = 0; i < 3; i++) r += Axis(i) * Mathf.Clamp(Vector3.Dot(d, Axis(i)), -h[i], h[i]);
            return r;
        }
        // Slab test; a ray starting inside does not hit (as in PhysX).
        public bool Ray(Vector3 o, Vector3 dir, float inflate, out float t, out Vector3 n)
        {
            t = 0; n = Vector3.zero;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            var d = o - c;
            for (int i = 0; i < 3; i++)
            {
                var u = Axis(i);
                float e = Vector3.Dot(u, d), f = Vector3.Dot(u, dir), hh = h[i] + inflate;
                if (Mathf.Abs(f) < 1e-9f) { if (Mathf.Abs(e) > hh) return false; continue; }
                float t1 = (-hh - e) / f, t2 = (hh - e) / f;
                var n1 = -u;
                if (t1 > t2) { var x = t1; t1 = t2; t2 = x; n1 = u; }
                if (t1 > tmin) { tmin = t1; n = n1; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmin < 0f) return false;
            t = tmin;
            return true;
        }
        public static bool Overlap(Obb a, Obb b)
        {
            var d = b.c - a.c;
            bool Sep(Vector3 l) { return Mathf.Abs(Vector3.Dot(d, l)) > a.Radius(l) + b.Radius(l) + 1e-6f; }
            for (int i = 0; i < 3; i++) if (Sep(a.Axis(i)) || Sep(b.Axis(i))) return false;
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    var l = Vector3.Cross(a.Axis(i), b.Axis(j));
                    if (l.sqrMagnitude > 1e-8f && Sep(l.normalized)) return false;
                }
            return true;
        }
    }

    public class Collider : Component
    {
        PhysicMaterial shared, instance;
        readonly object self = new object();
        object instanceOwner;
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public float contactOffset { get; set; } = 0.01f;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public PhysicMaterial sharedMaterial { get { return shared; } set { shared = value; } }
        // As in Unity, reading `material` gives this collider its own copy, named "... (Instance)".
        public PhysicMaterial material
        {
            get
            {
                if (instance == null || shared != instance || instanceOwner != self)
                {
                    shared = instance = shared != null ? shared.Copy(shared.name + " (Instance)") : new PhysicMaterial("Default (Instance)");
                    instanceOwner = self;
                }
                return instance;
            }
            set { shared = value; }
        }
        public Bounds bounds { get { return WorldBounds(); } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            return Live && RayTest(new Ray(ray.origin, ray.direction.normalized), maxDistance, 0f, out hitInfo);
        }
        public Vector3 ClosestPoint(Vector3 position) { return Closest(position); }
        internal virtual Vector3 Closest(Vector3 p) { return WorldBox().Closest(p); }
        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

        internal bool Live { get { return this && enabled && gameObject.activeInHierarchy; } }
        internal virtual bool Solid { get { return true; } }
        internal virtual void LocalBox(out Vector3 center, out Vector3 size) { center = size = Vector3.zero; }
        internal virtual Obb WorldBox()
        {
            LocalBox(out var c, out var s);
            var t = transform;
            return new Obb(t.TransformPoint(c), t.rotation, Vector3.Scale(s * 0.5f, t.lossyScale));
        }
        internal virtual Bounds WorldBounds() { return WorldBox().Aabb; }
        internal virtual bool RayTest(Ray ray, float max, float inflate, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            if (!WorldBox().Ray(ray.origin, ray.direction, inflate, out var t, out var n) || t > max) return false;
            hit = new RaycastHit(ray.GetPoint(t) - n * inflate, n, t, this);
            return true;
        }
        internal virtual bool SphereTest(Vector3 c, float r) { return (WorldBox().Closest(c) - c).sqrMagnitude <= r * r; }
        internal virtual bool BoxTest(Obb box) { return Obb.Overlap(WorldBox(), box); }
        internal static bool Touch(Collider a, Collider b)
        {
            if (a is TerrainCollider) { var x = a; a = b; b = x; } // the terrain tests its heights under the other shape
            if (a is SphereCollider s) return b.SphereTest(s.WorldCenter, s.WorldRadius);
            return b.BoxTest(a.WorldBox());
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
        internal float WorldRadius { get { var l = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(l.x), Mathf.Abs(l.y), Mathf.Abs(l.z)); } }
        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = Vector3.one * (2f * radius); }
        internal override Bounds WorldBounds() { return new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius)); }
        internal override bool RayTest(Ray ray, float max, float inflate, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            var c = WorldCenter; float r = WorldRadius + inflate;
            var m = ray.origin - c;
            float b = Vector3.Dot(m, ray.direction), q = m.sqrMagnitude - r * r;
            if (q <= 0f) return false;
            float disc = b * b - q;
            if (b > 0f || disc < 0f) return false;
            float t = -b - Mathf.Sqrt(disc);
            if (t > max) return false;
            var n = (ray.GetPoint(t) - c).normalized;
            hit = new RaycastHit(ray.GetPoint(t) - n * inflate, n, t, this);
            return true;
        }
        internal override bool SphereTest(Vector3 c, float r) { float d = WorldRadius + r; return (WorldCenter - c).sqrMagnitude <= d * d; }
        internal override bool BoxTest(Obb box) { var c = WorldCenter; return (box.Closest(c) - c).sqrMagnitude <= WorldRadius * WorldRadius; }
        internal override Vector3 Closest(Vector3 p) { var c = WorldCenter; var d = p - c; return d.magnitude <= WorldRadius ? p : c + d.normalized * WorldRadius; }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override void LocalBox(out Vector3 c, out Vector3 s)
        {
            c = center; s = Vector3.one * (2f * radius);
            s[direction] = Mathf.Max(height, 2f * radius);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        public bool inflateMesh { get; set; }
        public float skinWidth { get; set; } = 0.01f;
        internal override void LocalBox(out Vector3 c, out Vector3 s)
        {
            if (sharedMesh == null) { c = s = Vector3.zero; return; }
            var b = sharedMesh.bounds; c = b.center; s = b.size;
        }
        // A concave mesh is hit on the front of its triangles; a convex one (or a sphere cast) on its bounding box.
        internal override bool RayTest(Ray ray, float max, float inflate, out RaycastHit hit)
        {
            var tri = sharedMesh != null && !convex && inflate == 0f ? sharedMesh.triangles : null;
            if (tri == null || tri.Length < 3) return base.RayTest(ray, max, inflate, out hit);
            hit = default(RaycastHit);
            var v = sharedMesh.vertices; var t = transform; var d = ray.direction;
            float best = max; var normal = Vector3.zero;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 a = t.TransformPoint(v[tri[i]]), e1 = t.TransformPoint(v[tri[i + 1]]) - a, e2 = t.TransformPoint(v[tri[i + 2]]) - a;
                var n = Vector3.Cross(e1, e2);
                if (Vector3.Dot(d, n) >= 0f && !Physics.queriesHitBackfaces) continue;
                var p = Vector3.Cross(d, e2);
                float det = Vector3.Dot(e1, p);
                if (Mathf.Abs(det) < 1e-12f) continue;
                var o = ray.origin - a;
                float u = Vector3.Dot(o, p) / det;
                if (u < 0f || u > 1f) continue;
                var q = Vector3.Cross(o, e1);
                float w = Vector3.Dot(d, q) / det, dist = Vector3.Dot(e2, q) / det;
                if (w < 0f || u + w > 1f || dist < 0f || dist > best) continue;
                best = dist; normal = n.normalized;
            }
            if (normal == Vector3.zero) return false;
            hit = new RaycastHit(ray.GetPoint(best), normal, best, this);
            return true;
        }
    }

    public struct WheelFrictionCurve
    {
        public float extremumSlip { get; set; }
        public float extremumValue { get; set; }
        public float asymptoteSlip { get; set; }
        public float asymptoteValue { get; set; }
        public float stiffness { get; set; }
    }

    public struct WheelHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Vector3 forwardDir { get; set; }
        public Vector3 sidewaysDir { get; set; }
        public float force { get; set; }
        public float forwardSlip { get; set; }
        public float sidewaysSlip { get; set; }
    }

    // A wheel is a ray down from its centre; it takes no part in overlaps or queries.
    public class WheelCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float suspensionDistance { get; set; } = 0.3f;
        public JointSpring suspensionSpring { get; set; } = new JointSpring { spring = 35000f, damper = 4500f, targetPosition = 0.5f };
        public float forceAppPointDistance { get; set; }
        public float mass { get; set; } = 20f;
        public float wheelDampingRate { get; set; } = 0.25f;
        public WheelFrictionCurve forwardFriction { get; set; } = new WheelFrictionCurve { extremumSlip = 0.4f, extremumValue = 1f, asymptoteSlip = 0.8f, asymptoteValue = 0.5f, stiffness = 1f };
        public WheelFrictionCurve sidewaysFriction { get; set; } = new WheelFrictionCurve { extremumSlip = 0.2f, extremumValue = 1f, asymptoteSlip = 0.5f, asymptoteValue = 0.75f, stiffness = 1f };
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }
        public float sprungMass { get { var rb = attachedRigidbody; return rb ? rb.mass / Mathf.Max(1, rb.GetComponentsInChildren<WheelCollider>().Length) : 0f; } }
        public bool isGrounded { get { return GetGroundHit(out _); } }
        public float rpm
        {
            get
            {
                var rb = attachedRigidbody;
                if (!rb || !isGrounded) return 0f;
                var fwd = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f) * Vector3.forward;
                return Vector3.Dot(rb.GetPointVelocity(WheelCenter), fwd) / (2f * Mathf.PI * radius) * 60f;
            }
        }
        internal override bool Solid { get { return false; } }
        internal Vector3 WheelCenter { get { return transform.TransformPoint(center); } }
        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = Vector3.one * (2f * radius); }

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = default(WheelHit);
            if (!Live) return false;
            var rb = attachedRigidbody;
            var down = -transform.up;
            float len = (suspensionDistance + radius) * Mathf.Abs(transform.lossyScale.y);
            foreach (var h in PhysicsWorld.Cast(new Ray(WheelCenter, down), len, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore, 0f))
            {
                if (rb && h.collider.attachedRigidbody == rb) continue;
                var fwd = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f) * Vector3.forward;
                hit = new WheelHit { collider = h.collider, point = h.point, normal = h.normal, forwardDir = fwd, sidewaysDir = Vector3.Cross(h.normal, fwd) };
                return true;
            }
            return false;
        }
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);
            pos = GetGroundHit(out var h) ? h.point + transform.up * radius * Mathf.Abs(transform.lossyScale.y) : WheelCenter - transform.up * suspensionDistance;
        }
        public void ConfigureVehicleSubsteps(float speedThreshold, int stepsBelowThreshold, int stepsAboveThreshold) { }
    }

    // A height field over the TerrainData: rays march the surface, overlaps test the heights under the shape.
    public class TerrainCollider : Collider
    {
        public TerrainData terrainData { get; set; }
        internal override void LocalBox(out Vector3 c, out Vector3 s)
        {
            s = terrainData != null ? terrainData.size : Vector3.zero;
            c = s * 0.5f;
        }
        internal override Obb WorldBox() { LocalBox(out var c, out var s); return new Obb(transform.position + c, Quaternion.identity, s * 0.5f); }
        float Height(float x, float z)
        {
            var p = transform.position; var s = terrainData.size;
            return p.y + terrainData.GetInterpolatedHeight((x - p.x) / s.x, (z - p.z) / s.z);
        }
        internal override bool RayTest(Ray ray, float max, float inflate, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            if (terrainData == null) return false;
            var b = WorldBox().Aabb;
            b.max += Vector3.up * inflate;
            float t0 = 0f, t1 = max;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Mathf.Abs(d) < 1e-9f) { if (o < b.min[i] || o > b.max[i]) return false; continue; }
                float ta = (b.min[i] - o) / d, tb = (b.max[i] - o) / d;
                if (ta > tb) { var x = ta; ta = tb; tb = x; }
                t0 = Mathf.Max(t0, ta); t1 = Mathf.Min(t1, tb);
                if (t0 > t1) return false;
            }
            System.Func<float, float> above = t => { var q = ray.GetPoint(t); return q.y - Height(q.x, q.z) - inflate; };
            if (above(t0) < 0f) return false;
            var sc = terrainData.heightmapScale;
            float step = Mathf.Max(0.5f * Mathf.Min(sc.x, sc.z), 1e-3f), prev = t0;
            while (prev < t1)
            {
                float t = Mathf.Min(prev + step, t1);
                if (above(t) <= 0f)
                {
                    float lo = prev, hi = t;
                    for (int k = 0; k < 24; k++) { float mid = (lo + hi) * 0.5f; if (above(mid) > 0f) lo = mid; else hi = mid; }
                    var pt = ray.GetPoint(hi);
                    var p = transform.position; var s = terrainData.size;
                    var n = terrainData.GetInterpolatedNormal((pt.x - p.x) / s.x, (pt.z - p.z) / s.z);
                    hit = new RaycastHit(pt - Vector3.up * inflate, n, hi, this);
                    hit.textureCoord = new Vector2((pt.x - p.x) / s.x, (pt.z - p.z) / s.z);
                    return true;
                }
                prev = t;
            }
            return false;
        }
        internal bool HeightTest(Bounds b)
        {
            if (terrainData == null) return false;
            var box = WorldBox().Aabb;
            if (b.max.x < box.min.x || b.min.x > box.max.x || b.max.z < box.min.z || b.min.z > box.max.z) return false;
            float x0 = Mathf.Max(b.min.x, box.min.x), x1 = Mathf.Min(b.max.x, box.max.x);
            float z0 = Mathf.Max(b.min.z, box.min.z), z1 = Mathf.Min(b.max.z, box.max.z);
            var sc = terrainData.heightmapScale;
            int nx = Mathf.Clamp(Mathf.CeilToInt((x1 - x0) / Mathf.Max(sc.x, 1e-3f)) + 1, 2, 17);
            int nz = Mathf.Clamp(Mathf.CeilToInt((z1 - z0) / Mathf.Max(sc.z, 1e-3f)) + 1, 2, 17);
            for (int i = 0; i < nx; i++)
                for (int j = 0; j < nz; j++)
                    if (b.min.y <= Height(Mathf.Lerp(x0, x1, i / (nx - 1f)), Mathf.Lerp(z0, z1, j / (nz - 1f)))) return true;
            return false;
        }
        internal override bool SphereTest(Vector3 c, float r) { return HeightTest(new Bounds(c, Vector3.one * (2f * r))); }
        internal override bool BoxTest(Obb box) { return HeightTest(box.Aabb); }
    }
}
