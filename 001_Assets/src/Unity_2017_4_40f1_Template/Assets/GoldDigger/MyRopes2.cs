/*
 * Builds a rope from a chain of rigidbodies linked by SpringJoints, optionally with
 * ConfigurableJoints locking rotation between neighbours, and leaves the motion to the physics
 * engine. Awake applies shared body settings and adds the joints; FixedUpdate only copies
 * positions into the tube renderer. The force helpers and gizmo drawing work on per-point arrays
 * that Awake allocates.
 */
using UnityEngine;


    public class MyRopes2 : MonoBehaviour {
        public Rigidbody[] RopePoints;
        public bool AddCJoint;
        public float SpringK1 = 100;
        public float SpringK2 = 2;
        public float Drag = 10;
        public float SmallDrag = 0.5f;
        public float AngDrag = 10;
        public float Mass = 1;
        public float MaxDepenetrationVelocity = 5;
        public float MinForce = 1;
        public TubeRenderer _mytubeRenderer;
        public bool FixRot = true;
        public float RopeSize = 0.01f;

        float[] StartDist;
        float[] StartDistDown;
        Vector3[] _startLocalPos;
        Quaternion[] _startLookUp;
        Quaternion[] _startLookUp2;
        Vector3[] _segmentpos;
        Vector3[] _forceDown;
        Vector3[] _forceUp;
        float[] _distDown;
        float[] _distUp;
        bool[] _sleeping;
        float[] _velsqrmag;
        bool _frameskip;

        void Awake() {
            // Falls back to a TubeRenderer on the same object, then moves the renderer's object to
            // the world origin before any points are set.
            if (_mytubeRenderer == null) _mytubeRenderer = GetComponent<TubeRenderer>();
            if (_mytubeRenderer) _mytubeRenderer.transform.position = Vector3.zero;
            // Needs at least one rope point; the rest-length arrays hold one entry per neighbour
            // pair.
            StartDist = new float[RopePoints.Length - 1];
            StartDistDown = new float[RopePoints.Length - 1];
            _startLocalPos = new Vector3[RopePoints.Length];
            _forceDown = new Vector3[RopePoints.Length];
            _forceUp = new Vector3[RopePoints.Length];
            _distDown = new float[RopePoints.Length];
            _distUp = new float[RopePoints.Length];
            _startLookUp = new Quaternion[RopePoints.Length];
            _startLookUp2 = new Quaternion[RopePoints.Length];
            _sleeping = new bool[RopePoints.Length];
            _velsqrmag = new float[RopePoints.Length];
            _segmentpos = new Vector3[RopePoints.Length];
            for (int i = 0; i < RopePoints.Length; i++) {
                _startLocalPos[i] = RopePoints[i].transform.localPosition;
                RopePoints[i].maxDepenetrationVelocity = MaxDepenetrationVelocity;
                RopePoints[i].drag = Drag;
                RopePoints[i].mass = Mass;
                RopePoints[i].angularDrag = AngDrag;
            }
            for (int i = 0; i < RopePoints.Length; i++) {
                // The last point has no next neighbour, so joints run only from point i to point
                // i+1.
                if (i == RopePoints.Length - 1) break;
                StartDist[i] = Vector3.Distance(RopePoints[i].transform.localPosition, RopePoints[i + 1].transform.localPosition);
                // The spring keeps each pair between half and all of the rest length measured at
                // start; a start gap of 0.4 allows 0.2 to 0.4 before the SpringK1 spring acts,
                // with damper 10 and tolerance 0.1.
                var springjoint = RopePoints[i].gameObject.AddComponent<SpringJoint>();
                springjoint.autoConfigureConnectedAnchor = false;
                springjoint.connectedAnchor = Vector3.zero;
                springjoint.connectedBody = RopePoints[i + 1];
                springjoint.maxDistance = StartDist[i];
                springjoint.minDistance = StartDist[i] * 0.5f;
                springjoint.tolerance = 0.1f;
                springjoint.spring = SpringK1;
                springjoint.damper = 10;
                // The extra joint locks relative rotation of the pair, anchored on the next body's
                // origin.
                if (AddCJoint) {
                    var cjoint = RopePoints[i].gameObject.AddComponent<ConfigurableJoint>();
                    cjoint.autoConfigureConnectedAnchor = false;
                    cjoint.connectedAnchor = Vector3.zero;
                    cjoint.connectedBody = RopePoints[i + 1];
                    cjoint.angularXMotion = ConfigurableJointMotion.Locked;
                    cjoint.angularYMotion = ConfigurableJointMotion.Locked;
                    cjoint.angularZMotion = ConfigurableJointMotion.Locked;
                }
            }
        }
        private void FixedUpdate() {
            // Each step copies every body's position into a reused buffer and passes it to the
            // renderer with refresh flagged.
            if (_mytubeRenderer) {
                for (int i = 0; i < RopePoints.Length; i++) _segmentpos[i] = RopePoints[i].position;
                _mytubeRenderer.refresh = true;
                _mytubeRenderer.SetPoints(_segmentpos, RopeSize, Color.white);
            }
        }
        /// <summary>
        /// Spring force toward the other point: SpringK1 when stretched, SpringK2 when compressed,
        /// zero under MinForce, with no upper clamp. Rest 1 and distance 1.02 give X 0.02 and 2
        /// with SpringK1 100, which passes MinForce 1.
        /// </summary>
        Vector3 CalculateForce(Rigidbody other_rope_point, Rigidbody originropepoint, float dist, out float X) {
            Vector3 direction = (other_rope_point.position - originropepoint.position).normalized;
            float distance = Vector3.Distance(other_rope_point.position, originropepoint.position);
            X = distance - dist;
            float kspring = SpringK1;
            if (X < 0) kspring = SpringK2;
            float fmag = kspring * X;
            if (Mathf.Abs(fmag) < MinForce) return Vector3.zero;
            return direction * fmag;
        }
        /// <summary>
        /// Returns the stretch along the neighbour direction, zero when under MinForce.
        /// </summary>
        Vector3 CalculateVelocity(Rigidbody other_rope_point, Rigidbody originropepoint, float dist, out float X) {
            Vector3 direction = (other_rope_point.position - originropepoint.position).normalized;
            float distance = Vector3.Distance(other_rope_point.position, originropepoint.position);
            X = distance - dist;
            if (Mathf.Abs(X) < MinForce) return Vector3.zero;
            return direction * X;
        }
        /// <summary>
        /// Draws rays from the stored per-point force arrays for awake interior points only.
        /// </summary>
        void OnDrawGizmosSelected() {
            if (_forceDown == null || _forceDown.Length == 0) return;
            for (int i = 1; i < RopePoints.Length - 1; i++) {
                if (RopePoints[i].IsSleeping()) continue;
                Gizmos.color = Color.blue;
                Gizmos.DrawRay(RopePoints[i].position, _forceDown[i]);
                Gizmos.color = Color.red;
                Gizmos.DrawSphere(RopePoints[i].position, 0.02f);
                Gizmos.DrawRay(RopePoints[i].position, _forceUp[i]);
            }
        }
    }
