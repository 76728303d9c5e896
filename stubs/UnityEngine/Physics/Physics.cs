// Stand-in for Unity's physics queries and contacts: queries test the colliders' shapes; PhysicsWorld.Simulate moves bodies and sends trigger/collision messages from overlaps.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        internal RaycastHit(Vector3 p, Vector3 n, float d, Collider c) : this() { point = p; normal = n; distance = d; collider = c; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Vector3 barycentricCoordinate { get; set; }
        public Collider collider { get; private set; }
        public Vector2 textureCoord { get; internal set; }
        public int triangleIndex { get { return -1; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { var rb = rigidbody; return rb != null ? rb.transform : collider != null ? collider.transform : null; } }
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 p, Vector3 n, Collider self, Collider other, float s) : this() { point = p; normal = n; thisCollider = self; otherCollider = other; separation = s; }
        public Vector3 point { get; private set; }
        public Vector3 normal { get; private set; }
        public Collider thisCollider { get; private set; }
        public Collider otherCollider { get; private set; }
        public float separation { get; private set; }
    }

    public class Collision : IEnumerable
    {
        internal Collision(Collider other, ContactPoint[] contacts, Vector3 relativeVelocity)
        {
            collider = other; rigidbody = other.attachedRigidbody; this.contacts = contacts; this.relativeVelocity = relativeVelocity;
        }
        public Collider collider { get; private set; }
        public Rigidbody rigidbody { get; private set; }
        public ContactPoint[] contacts { get; private set; }
        public Vector3 relativeVelocity { get; private set; }
        public Vector3 impulse { get { return Vector3.zero; } }
        public Transform transform { get { return rigidbody ? rigidbody.transform : collider.transform; } }
        public GameObject gameObject { get { return rigidbody ? rigidbody.gameObject : collider.gameObject; } }
        public IEnumerator GetEnumerator() { return contacts.GetEnumerator(); }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = -5, AllLayers = -1;
        const float Inf = float.PositiveInfinity;
        const QueryTriggerInteraction Global = QueryTriggerInteraction.UseGlobal;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesHitBackfaces { get; set; }
        public static bool autoSimulation { get; set; } = true;
        public static float defaultContactOffset { get; set; } = 0.01f;
        public static float bounceThreshold { get; set; } = 2f;
        public static float sleepThreshold { get; set; } = 0.005f;
        public static int defaultSolverIterations { get; set; } = 6;
        public static int defaultSolverVelocityIterations { get; set; } = 1;

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return Raycast(new Ray(origin, direction), out _, maxDistance, layerMask, queryTriggerInteraction); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction); }
        public static bool Raycast(Ray ray, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return Raycast(ray, out _, maxDistance, layerMask, queryTriggerInteraction); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return First(PhysicsWorld.Cast(ray, maxDistance, layerMask, queryTriggerInteraction, 0f), out hitInfo); }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return PhysicsWorld.Cast(ray, maxDistance, layerMask, queryTriggerInteraction, 0f).ToArray(); }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Inf, int layermask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return RaycastAll(new Ray(origin, direction), maxDistance, layermask, queryTriggerInteraction); }
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return Fill(PhysicsWorld.Cast(ray, maxDistance, layerMask, queryTriggerInteraction, 0f), results); }
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return RaycastNonAlloc(new Ray(origin, direction), results, maxDistance, layerMask, queryTriggerInteraction); }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return First(PhysicsWorld.Cast(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction, radius), out hitInfo); }
        public static bool SphereCast(Ray ray, float radius, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return SphereCast(ray.origin, radius, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction); }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction); }
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return PhysicsWorld.Cast(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction, radius).ToArray(); }
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return SphereCastAll(ray.origin, radius, ray.direction, maxDistance, layerMask, queryTriggerInteraction); }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0; }
        public static bool CheckBox(Vector3 center, Vector3 halfExtents) { return CheckBox(center, halfExtents, Quaternion.identity); }
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layermask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return OverlapBox(center, halfExtents, orientation, layermask, queryTriggerInteraction).Length > 0; }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return PhysicsWorld.Overlap(c => c.SphereTest(position, radius), layerMask, queryTriggerInteraction); }
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents) { return OverlapBox(center, halfExtents, Quaternion.identity); }
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        {
            var box = new Obb(center, orientation, halfExtents);
            return PhysicsWorld.Overlap(c => c.BoxTest(box), layerMask, queryTriggerInteraction);
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (!collider1 || !collider2) return;
            if (ignore) PhysicsWorld.ignoredPairs.Add(PhysicsWorld.Key(collider1, collider2));
            else PhysicsWorld.ignoredPairs.Remove(PhysicsWorld.Key(collider1, collider2));
        }
        public static bool GetIgnoreCollision(Collider collider1, Collider collider2) { return PhysicsWorld.ignoredPairs.Contains(PhysicsWorld.Key(collider1, collider2)); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { PhysicsWorld.ignoredLayers[layer1, layer2] = PhysicsWorld.ignoredLayers[layer2, layer1] = ignore; }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return PhysicsWorld.ignoredLayers[layer1, layer2]; }

        static bool First(List<RaycastHit> hits, out RaycastHit hit)
        {
            hit = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }
        static int Fill(List<RaycastHit> hits, RaycastHit[] results)
        {
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }
    }

    // The world step the core calls once per fixed step, after FixedUpdate.
    internal static class PhysicsWorld
    {
        internal static readonly HashSet<long> ignoredPairs = new HashSet<long>();
        internal static readonly bool[,] ignoredLayers = new bool[32, 32];
        struct Contact { public Collider a, b; public bool trigger; }
        static Dictionary<long, Contact> pairs = new Dictionary<long, Contact>();

        internal static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y) { var t = x; x = y; y = t; }
            return ((long)x << 32) | (uint)y;
        }

        static IEnumerable<Collider> Candidates(int mask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && Physics.queriesHitTriggers);
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && c.Solid && ((1 << c.gameObject.layer) & mask) != 0 && (triggers || !c.isTrigger)) yield return c;
        }

        internal static List<RaycastHit> Cast(Ray ray, float max, int mask, QueryTriggerInteraction q, float inflate)
        {
            var list = new List<RaycastHit>();
            var dir = ray.direction;
            if (dir.sqrMagnitude < 1e-12f || max < 0f) return list;
            ray = new Ray(ray.origin, dir.normalized);
            foreach (var c in Candidates(mask, q))
                if (c.RayTest(ray, max, inflate, out var h)) list.Add(h);
            list.Sort((x, y) => x.distance.CompareTo(y.distance));
            return list;
        }

        internal static Collider[] Overlap(Func<Collider, bool> test, int mask, QueryTriggerInteraction q)
        {
            var list = new List<Collider>();
            foreach (var c in Candidates(mask, q)) if (test(c)) list.Add(c);
            return list.ToArray();
        }

        static bool Ignored(Collider a, Collider b)
        {
            return ignoredLayers[a.gameObject.layer, b.gameObject.layer] || ignoredPairs.Contains(Key(a, b));
        }

        internal static void Simulate(float dt)
        {
            if (!Physics.autoSimulation) return;
            foreach (var j in Object.FindObjectsOfType<HingeJoint>()) if (j) j.Drive();
            foreach (var rb in Object.FindObjectsOfType<Rigidbody>()) if (rb) rb.Step(dt);
            foreach (var j in Object.FindObjectsOfType<Joint>()) if (j) j.Hold();

            var all = new List<Collider>();
            var body = new Dictionary<Collider, Rigidbody>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && c.Solid) { all.Add(c); body[c] = c.attachedRigidbody; }

            var now = new Dictionary<long, Contact>();
            for (int i = 0; i < all.Count; i++)
            {
                var a = all[i]; var ra = body[a];
                if (!ra || !ra.detectCollisions) continue;
                for (int j = 0; j < all.Count; j++)
                {
                    var b = all[j]; var rb = body[b];
                    if (i == j || (rb && j < i) || rb == ra || (rb && !rb.detectCollisions)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && ra.isKinematic && (!rb || rb.isKinematic)) continue;
                    if (Ignored(a, b) || !Collider.Touch(a, b)) continue;
                    now[Key(a, b)] = new Contact { a = a, b = b, trigger = trigger };
                }
            }

            var before = pairs;
            pairs = now;
            foreach (var kv in now) Notify(kv.Value, before.ContainsKey(kv.Key) ? "Stay" : "Enter");
            // As in Unity, no Exit when a side was disabled, deactivated or destroyed.
            foreach (var kv in before)
                if (!now.ContainsKey(kv.Key) && kv.Value.a.Live && kv.Value.b.Live) Notify(kv.Value, "Exit");
        }

        static void Notify(Contact c, string phase)
        {
            if (c.trigger)
            {
                Send(c.a, "OnTrigger" + phase, c.b);
                Send(c.b, "OnTrigger" + phase, c.a);
            }
            else
            {
                if (c.a && c.b) Send(c.a, "OnCollision" + phase, MakeCollision(c.a, c.b));
                if (c.a && c.b) Send(c.b, "OnCollision" + phase, MakeCollision(c.b, c.a));
            }
        }

        // To the collider's object, and to its rigidbody's object when that is another one.
        static void Send(Collider self, string message, object arg)
        {
            if (!self) return;
            var go = self.gameObject;
            var rb = self.attachedRigidbody;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (rb && rb.gameObject != go) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        static Collision MakeCollision(Collider self, Collider other)
        {
            Bounds bs = self.bounds, bo = other.bounds;
            var min = Vector3.Max(bs.min, bo.min);
            var max = Vector3.Min(bs.max, bo.max);
            var depth = max - min;
            int axis = 0;
            for (int i = 1; i < 3; i++) if (depth[i] < depth[axis]) axis = i;
            var normal = Vector3.zero;
            normal[axis] = bs.center[axis] >= bo.center[axis] ? 1f : -1f;
            if (other is TerrainCollider) { normal = Vector3.up; axis = 1; }
            var point = (min + max) * 0.5f;
            var contact = new ContactPoint(point, normal, self, other, -Mathf.Max(depth[axis], 0f));
            Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
            var rel = (ro ? ro.velocity : Vector3.zero) - (rs ? rs.velocity : Vector3.zero);
            return new Collision(other, new[] { contact }, rel);
        }
    }
}
