// Stand-in for Unity's Rigidbody: kept state; PhysicsWorld moves it by its velocity and gravity each fixed step (the only collision response: a body moving down comes to rest on a collider below it, where friction slows it).
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        Vector3 dv, dw;
        Vector3? tensor;
        float massValue = 1f;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get { return massValue; } set { massValue = Mathf.Max(value, 1e-7f); } }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public float maxDepenetrationVelocity { get; set; } = 1e32f;
        public float maxAngularVelocity { get; set; } = 7f;
        public float sleepThreshold { get; set; } = 0.005f;
        public int solverIterations { get; set; } = 6;
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
        public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;
        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
            set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; }
        }
        // Solid box inertia from the body's colliders, until set.
        public Vector3 inertiaTensor
        {
            get
            {
                if (tensor.HasValue) return tensor.Value;
                var s = Vector3.one;
                var cols = GetComponentsInChildren<Collider>();
                if (cols.Length > 0)
                {
                    var b = cols[0].bounds;
                    foreach (var c in cols) b.Encapsulate(c.bounds);
                    s = b.size;
                }
                return new Vector3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y) * (mass / 12f);
            }
            set { tensor = value; }
        }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode) { dv += Change(force, mode); }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Acceleration || mode == ForceMode.VelocityChange) { dw += Change(torque, mode); return; }
            var local = Quaternion.Inverse(rotation) * (mode == ForceMode.Force ? torque * Time.fixedDeltaTime : torque);
            var i = inertiaTensor;
            dw += rotation * new Vector3(Div(local.x, i.x), Div(local.y, i.y), Div(local.z, i.z));
        }
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), mode); }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(torque), mode); }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }
        public Vector3 GetPointVelocity(Vector3 worldPoint) { return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass); }
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
        public bool IsSleeping() { return false; }
        public void WakeUp() { }
        public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }
        public void ResetCenterOfMass() { centerOfMass = Vector3.zero; }
        public void ResetInertiaTensor() { tensor = null; }

        static float Div(float a, float b) { return b > 1e-9f ? a / b : 0f; }
        Vector3 Change(Vector3 f, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return f / mass * Time.fixedDeltaTime;
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                case ForceMode.Impulse: return f / mass;
                default: return f;
            }
        }

        // Support from below: cast down from the lowest point of the body's own solid colliders (up to a 0.25 step) over this step's fall.
        Vector3 Land(Vector3 v, float dt)
        {
            float bottom = float.MaxValue; var at = Vector3.zero; Collider low = null;
            foreach (var c in GetComponentsInChildren<Collider>())
                if (c.Live && c.Solid && !c.isTrigger && c.attachedRigidbody == this) { var b = c.bounds; if (b.min.y < bottom) { bottom = b.min.y; at = b.center; low = c; } }
            if (bottom == float.MaxValue) return v;
            const float step = 0.25f;
            foreach (var h in PhysicsWorld.Cast(new Ray(new Vector3(at.x, bottom + step, at.z), Vector3.down), step - v.y * dt, Physics.AllLayers, QueryTriggerInteraction.Ignore, 0f))
            {
                var o = h.collider.attachedRigidbody;
                if (o == this || (o && o.transform.IsChildOf(transform))) continue;
                transform.position += Vector3.up * (h.point.y - bottom);
                var under = o ? o.GetPointVelocity(h.point) : Vector3.zero; // friction toward the support's own motion
                float slow = Friction(low.sharedMaterial, h.collider.sharedMaterial) * -Physics.gravity.y * dt;
                var slide = Vector3.MoveTowards(new Vector3(v.x - under.x, 0f, v.z - under.z), Vector3.zero, slow);
                v = new Vector3(under.x + slide.x, 0f, under.z + slide.z);
                angularVelocity = Vector3.MoveTowards(angularVelocity, Vector3.zero, slow);
                break;
            }
            return v;
        }

        // The two materials' dynamic friction (0.6 without one), combined by the mode that ranks higher (Average < Minimum < Multiply < Maximum).
        static float Friction(PhysicMaterial a, PhysicMaterial b)
        {
            float x = a != null ? a.dynamicFriction : 0.6f, y = b != null ? b.dynamicFriction : 0.6f;
            var rank = new[] { 0, 2, 1, 3 };
            PhysicMaterialCombine ca = a != null ? a.frictionCombine : 0, cb = b != null ? b.frictionCombine : 0;
            switch (rank[(int)ca] >= rank[(int)cb] ? ca : cb)
            {
                case PhysicMaterialCombine.Minimum: return Mathf.Min(x, y);
                case PhysicMaterialCombine.Multiply: return x * y;
                case PhysicMaterialCombine.Maximum: return Mathf.Max(x, y);
                default: return (x + y) / 2f;
            }
        }

        internal void Step(float dt)
        {
            if (isKinematic) { dv = dw = Vector3.zero; velocity = angularVelocity = Vector3.zero; return; } // a kinematic body has no velocity (set values have no effect)
            var v = (velocity + dv + (useGravity ? Physics.gravity * dt : Vector3.zero)) * Mathf.Clamp01(1f - drag * dt);
            var w = (angularVelocity + dw) * Mathf.Clamp01(1f - angularDrag * dt);
            dv = dw = Vector3.zero;
            var c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0;
            if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
            angularVelocity = w;
            if (v.y < 0f && detectCollisions) v = Land(v, dt);
            velocity = v;
            w = angularVelocity;
            if (v != Vector3.zero) transform.position += v * dt;
            if (w != Vector3.zero) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * transform.rotation;
        }
    }
}
