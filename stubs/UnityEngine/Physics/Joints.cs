// Stand-in for Unity's joints: they hold their settings; a hinge's angle and velocity are read off the two bodies; a hinge's spring turns its body toward the target;
// each fixed step a joint keeps its body's anchor on the connected body's (or the world's) point, its locked rotation, and a configurable joint's driven target rotation.
namespace UnityEngine
{
    public enum ConfigurableJointMotion { Locked = 0, Limited = 1, Free = 2 }
    public enum RotationDriveMode { XYAndZ = 0, Slerp = 1 }
    public enum JointProjectionMode { None = 0, PositionAndRotation = 1, PositionOnly = 2 }

    public struct JointSpring { public float spring, damper, targetPosition; }
    public struct JointMotor { public float targetVelocity, force; public bool freeSpin; }
    public struct JointLimits { public float min, max, bounciness, bounceMinVelocity, contactDistance; }
    public struct SoftJointLimit { public float limit, bounciness, contactDistance; }
    public struct SoftJointLimitSpring { public float spring, damper; }
    public struct JointDrive { public float positionSpring, positionDamper, maximumForce; }

    public class Joint : Component
    {
        Rigidbody connected;
        Vector3 connectedAnchorValue;
        internal Quaternion? rest;

        Vector3? held;
        public Rigidbody connectedBody { get { return connected; } set { connected = value; rest = null; held = null; } }
        public Vector3 anchor { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;
        public bool autoConfigureConnectedAnchor { get; set; } = true;
        // Auto-configured: the anchor's world point, in the connected body's space (or world space).
        public Vector3 connectedAnchor
        {
            get
            {
                if (!autoConfigureConnectedAnchor) return connectedAnchorValue;
                var w = transform.TransformPoint(anchor);
                return connected ? connected.transform.InverseTransformPoint(w) : w;
            }
            set { connectedAnchorValue = value; }
        }
        public float breakForce { get; set; } = float.PositiveInfinity;
        public float breakTorque { get; set; } = float.PositiveInfinity;
        public bool enableCollision { get; set; }
        public bool enablePreprocessing { get; set; } = true;
        public float massScale { get; set; } = 1f;
        public float connectedMassScale { get; set; } = 1f;
        public Vector3 currentForce { get { return Vector3.zero; } }
        public Vector3 currentTorque { get { return Vector3.zero; } }

        internal virtual bool LocksPosition { get { return !(this is SpringJoint); } }
        internal virtual bool LocksRotation { get { return this is FixedJoint; } }
        internal virtual Quaternion? Target() { return null; }

        // After the bodies moved: the rotation the joint locks or drives, then the anchor back on its connected point (a towed body swings behind it).
        internal void Hold()
        {
            var own = GetComponent<Rigidbody>();
            if (!own || own.isKinematic || (!ReferenceEquals(connected, null) && !connected)) return;
            var other = connected ? connected.transform.rotation : Quaternion.identity;
            if (rest == null) rest = Relative();
            var target = Target();
            if (LocksRotation) transform.rotation = other * rest.Value;
            else if (target.HasValue) transform.rotation = other * target.Value;
            if (!LocksPosition) return;
            if (held == null) held = connectedAnchor;
            var at = connected ? connected.transform.TransformPoint(autoConfigureConnectedAnchor ? held.Value : connectedAnchorValue) : (autoConfigureConnectedAnchor ? held.Value : connectedAnchorValue);
            if (this is ConfigurableJoint cj && connected && !target.HasValue && cj.angularYMotion == ConfigurableJointMotion.Free)
            {
                var from = transform.position - own.velocity * Time.fixedDeltaTime; // where the body was before this step
                Vector3 a = transform.TransformPoint(anchor) - transform.position, d = at - from;
                a.y = d.y = 0f;
                if (Vector3.Dot(a, d) > 1e-6f) transform.rotation = Quaternion.FromToRotation(a, d) * transform.rotation; // a pull ahead of it, not a jerk through it
            }
            transform.position += at - transform.TransformPoint(anchor);
            own.velocity = connected ? connected.GetPointVelocity(at) : Vector3.zero;
        }

        internal Quaternion Relative()
        {
            var other = connected ? connected.transform.rotation : Quaternion.identity;
            return Quaternion.Inverse(other) * transform.rotation;
        }
    }

    public class HingeJoint : Joint
    {
        public JointSpring spring { get; set; }
        public JointMotor motor { get; set; }
        public JointLimits limits { get; set; }
        public bool useSpring { get; set; }
        public bool useMotor { get; set; }
        public bool useLimits { get; set; }

        // Degrees turned about `axis` since the joint first measured its bodies (Unity measures from the joint's creation).
        public float angle
        {
            get
            {
                if (rest == null) rest = Relative();
                var d = Quaternion.Inverse(rest.Value) * Relative();
                var ax = axis.normalized;
                float along = Vector3.Dot(new Vector3(d.x, d.y, d.z), ax);
                float a = 2f * Mathf.Atan2(along, d.w) * Mathf.Rad2Deg;
                return Mathf.DeltaAngle(0f, a);
            }
        }
        public float velocity
        {
            get
            {
                var own = GetComponent<Rigidbody>();
                var w = (own ? own.angularVelocity : Vector3.zero) - (connectedBody ? connectedBody.angularVelocity : Vector3.zero);
                return Vector3.Dot(w, transform.TransformDirection(axis).normalized) * Mathf.Rad2Deg;
            }
        }
        // A spring in use: the body turns about the axis toward the target angle (no torque model).
        internal void Drive()
        {
            var own = GetComponent<Rigidbody>();
            if (useSpring && own && !own.isKinematic)
                own.angularVelocity = transform.TransformDirection(axis).normalized * (Mathf.DeltaAngle(angle, spring.targetPosition) * Mathf.Deg2Rad * 5f);
        }
    }

    public class FixedJoint : Joint { }

    public class SpringJoint : Joint
    {
        public float spring { get; set; } = 2f;
        public float damper { get; set; } = 0.2f;
        public float minDistance { get; set; }
        public float maxDistance { get; set; }
        public float tolerance { get; set; } = 0.025f;
    }

    public class ConfigurableJoint : Joint
    {
        public Vector3 secondaryAxis { get; set; } = Vector3.up;
        public ConfigurableJointMotion xMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion yMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion zMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularXMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularYMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularZMotion { get; set; } = ConfigurableJointMotion.Free;
        public SoftJointLimit linearLimit { get; set; }
        public SoftJointLimitSpring linearLimitSpring { get; set; }
        public SoftJointLimit lowAngularXLimit { get; set; }
        public SoftJointLimit highAngularXLimit { get; set; }
        public SoftJointLimit angularYLimit { get; set; }
        public SoftJointLimit angularZLimit { get; set; }
        public SoftJointLimitSpring angularXLimitSpring { get; set; }
        public SoftJointLimitSpring angularYZLimitSpring { get; set; }
        public Vector3 targetPosition { get; set; }
        public Vector3 targetVelocity { get; set; }
        public Quaternion targetRotation { get; set; } = Quaternion.identity;
        public Vector3 targetAngularVelocity { get; set; }
        public JointDrive xDrive { get; set; }
        public JointDrive yDrive { get; set; }
        public JointDrive zDrive { get; set; }
        public JointDrive angularXDrive { get; set; }
        public JointDrive angularYZDrive { get; set; }
        public JointDrive slerpDrive { get; set; }
        public RotationDriveMode rotationDriveMode { get; set; }
        public JointProjectionMode projectionMode { get; set; }
        public float projectionDistance { get; set; } = 0.1f;
        public float projectionAngle { get; set; } = 180f;
        public bool configuredInWorldSpace { get; set; }
        public bool swapBodies { get; set; }

        internal override bool LocksPosition { get { return xMotion != ConfigurableJointMotion.Free && yMotion != ConfigurableJointMotion.Free && zMotion != ConfigurableJointMotion.Free; } }
        internal override bool LocksRotation
        {
            get { return angularXMotion == ConfigurableJointMotion.Locked && angularYMotion == ConfigurableJointMotion.Locked && angularZMotion == ConfigurableJointMotion.Locked; }
        }
        // A drive with a spring turns the body to targetRotation, given in the joint's space (x = axis, y = secondaryAxis) from the rest pose, inverted as Unity applies it.
        internal override Quaternion? Target()
        {
            if ((rotationDriveMode == RotationDriveMode.Slerp ? slerpDrive : angularXDrive).positionSpring <= 0f) return null;
            var space = Quaternion.LookRotation(Vector3.Cross(axis, secondaryAxis), secondaryAxis);
            return rest.Value * (space * Quaternion.Inverse(targetRotation) * Quaternion.Inverse(space));
        }
    }
}
