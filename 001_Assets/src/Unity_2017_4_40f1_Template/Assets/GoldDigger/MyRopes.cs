/*
 * Simulates a rope as a chain of rigidbodies pulled toward their neighbours by hand-written
 * springs each physics step, and passes the body positions to an optional tube renderer. Awake
 * sizes the per-point arrays, records rest lengths between neighbours and either locks rotation
 * with ConfigurableJoints or records look-rotation offsets. FixedUpdate then feeds those rest
 * lengths to CalculateForce for every interior point and, optionally, for both end points. The
 * arrays are sized once per point, so RopePoints must keep its length after Awake.
 */
using UnityEngine;


    public class MyRopes : MonoBehaviour {
        public Rigidbody[] RopePoints;
        public GameObject RopeSegmentPrefab;
        public ForceMode MyForceMode;
        public bool AddForceToEnd;
        public float SpringK1 = 100;
        public float SpringK2 = 2;
        public float ConstantDistance = 0;
        bool _useconstantDist = false;
        public float Drag = 10;
        public float SmallDrag = 0.5f;
        public float AngDrag = 10;
        public float Mass = 1;
        public float MaxDepenetrationVelocity = 5;
        public float MinForce = 1;
        public float MaxForce = 1000;
        public GameObject MyTubeRenderer;
        public TubeRendererBase _mytubeRenderer;
        TubeRenderer3 _mytubeRenderer3;
        public bool FixRot = true;
        public bool FixRotWithCJoint = true;
        public float RopeSize = 0.01f;

        /// <summary>
        /// Rest length between point i and i+1, measured in local space in Awake; one entry fewer
        /// than the point count.
        /// </summary>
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
        bool _frameskip; //disable odd frames for better performance

        void Awake() {
            if (MyTubeRenderer) {
                _mytubeRenderer = MyTubeRenderer.GetComponent<TubeRendererBase>();
                _mytubeRenderer3 = MyTubeRenderer.GetComponent<TubeRenderer3>();
            }
            if (RopePoints == null) return;
            // A non-zero ConstantDistance replaces every recorded rest length inside
            // CalculateForce.
            _useconstantDist = (ConstantDistance != 0);
            // Needs at least one point; an empty array would give a negative size here.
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
                RopePoints[i].mass = Mass;
                RopePoints[i].angularDrag = AngDrag;
            }
            for (int i = 0; i < RopePoints.Length; i++) {
                // The last point has no next neighbour, so it gets neither a rest length nor a
                // joint.
                if (i == RopePoints.Length - 1) break;
                StartDist[i] = Vector3.Distance(RopePoints[i].transform.localPosition, RopePoints[i + 1].transform.localPosition);
                if (FixRotWithCJoint) {
                    // The joint anchors on the next body's origin and locks relative rotation,
                    // leaving linear motion at the joint defaults.
                    var cjoint = RopePoints[i].gameObject.AddComponent<ConfigurableJoint>();
                    cjoint.autoConfigureConnectedAnchor = false;
                    cjoint.connectedAnchor = Vector3.zero;
                    cjoint.connectedBody = RopePoints[i + 1];
                    cjoint.angularXMotion = ConfigurableJointMotion.Locked;
                    cjoint.angularYMotion = ConfigurableJointMotion.Locked;
                    cjoint.angularZMotion = ConfigurableJointMotion.Locked;
                } else if (FixRot) {
                    // Aims the point at its next neighbour, then stores the inverse of the
                    // resulting local rotation so FixedUpdate can reapply the same offset after
                    // each new look rotation.
                    _startLookUp[i] = Quaternion.LookRotation(RopePoints[i + 1].transform.position - RopePoints[i].transform.position, Vector3.up);
                    RopePoints[i].transform.rotation = _startLookUp[i];
                    _startLookUp2[i] = Quaternion.Inverse(RopePoints[i].transform.localRotation);
                    RopePoints[i].transform.rotation = RopePoints[i].transform.rotation * _startLookUp2[i];
                }
            }
            if (_useconstantDist) {
                // Interior point i is placed at fraction i/Length between the two ends; with 5
                // points they land at 0.2, 0.4 and 0.6 of the way.
                for (int i = 1; i < RopePoints.Length - 1; i++) {
                    RopePoints[i].transform.position = Vector3.Lerp(RopePoints[0].transform.position, RopePoints[RopePoints.Length - 1].transform.position, (float)i / (float)RopePoints.Length);
                }
            }
        }
        void Start() {
            if (_mytubeRenderer3) {
                _mytubeRenderer3.SetPoints(RopePoints, RopeSize, Color.white);
                _mytubeRenderer3.Refresh();
            }
        }
        void OnEnable() {
            // Reruns Awake only when the arrays were never built, for example because RopePoints
            // was null when Awake ran.
            if (_sleeping == null || _sleeping.Length == 0) Awake();
        }
        private void FixedUpdate() {
            // End points are skipped here; each interior point is pulled toward both its previous
            // and its next neighbour.
            for (int i = 1; i < RopePoints.Length - 1; i++) {
                _sleeping[i] = RopePoints[i].IsSleeping();
                Vector3 fdown = CalculateForce(RopePoints[i - 1], RopePoints[i], StartDist[i - 1], out _distDown[i]);
                Vector3 fup = CalculateForce(RopePoints[i + 1], RopePoints[i], StartDist[i], out _distUp[i]);
                _velsqrmag[i] = RopePoints[i].velocity.sqrMagnitude;
                // When both forces fall in the MinForce dead zone the point gets the light drag
                // and no force, so it can settle; otherwise it is woken and damped with the full
                // Drag.
                if (fdown == Vector3.zero && fup == Vector3.zero) {
                    RopePoints[i].drag = SmallDrag;
                } else {
                    if (_sleeping[i]) RopePoints[i].WakeUp();
                    RopePoints[i].drag = Drag;
                    _forceDown[i] = fdown;
                    _forceUp[i] = fup;
                    // Impulse mode scales by the step time so one impulse matches a continuous
                    // force applied over one step.
                    if (MyForceMode == ForceMode.Impulse) {
                        RopePoints[i].AddForce(fup * Time.deltaTime, MyForceMode);
                        RopePoints[i].AddForce(fdown * Time.deltaTime, MyForceMode);
                    } else {
                        RopePoints[i].AddForce(fup, MyForceMode);
                        RopePoints[i].AddForce(fdown, MyForceMode);
                    }
                }
            }
            // End points are pulled only toward their single neighbour, always as a continuous
            // force whatever MyForceMode is.
            if (AddForceToEnd) {
                RopePoints[0].AddForce(CalculateForce(RopePoints[1], RopePoints[0], StartDist[0], out _distDown[0]), ForceMode.Force);
                int ep = RopePoints.Length - 1;
                RopePoints[ep].AddForce(CalculateForce(RopePoints[ep - 1], RopePoints[ep], StartDist[ep - 1], out _distUp[ep]), ForceMode.Force);
            }
            if (_mytubeRenderer != null) {
                // Positions are copied into a reused buffer each step before being handed to the
                // renderer.
                for (int i = 0; i < RopePoints.Length; i++) _segmentpos[i] = RopePoints[i].position;
                _mytubeRenderer.Refresh();
                _mytubeRenderer.SetPoints(_segmentpos, RopeSize, Color.white);
            }
            // Rotations are re-aimed only on alternate physics steps and only for awake interior
            // points, reusing the offset stored in Awake.
            if (!FixRotWithCJoint && FixRot && _frameskip)
                for (int i = 1; i < RopePoints.Length - 1; i++) {
                    if (_sleeping[i]) continue;
                    RopePoints[i].rotation = Quaternion.LookRotation(RopePoints[i + 1].position - RopePoints[i].position, Vector3.up) * _startLookUp2[i];
                }
            _frameskip = !_frameskip;
        }
        /// <summary>
        /// Returns the spring force on originropepoint toward other_rope_point and outputs the
        /// stretch X. Stretch uses SpringK1, compression SpringK2; the result is clamped to plus or
        /// minus MaxForce and dropped below MinForce. With defaults, rest 1 and distance 1.5 give X
        /// 0.5 and a pull of 50; distance 0.8 gives X -0.2 and -0.4, under MinForce, so zero.
        /// </summary>
        Vector3 CalculateForce(Rigidbody other_rope_point, Rigidbody originropepoint, float dist, out float X) {
            if (_useconstantDist) dist = ConstantDistance;
            Vector3 direction = (other_rope_point.position - originropepoint.position).normalized;
            float distance = Vector3.Distance(other_rope_point.position, originropepoint.position);
            X = distance - dist;
            float kspring = SpringK1;
            if (X < 0) kspring = SpringK2;
            float fmag = kspring * X;
            fmag = Mathf.Clamp(fmag, -MaxForce, MaxForce);
            if (Mathf.Abs(fmag) < MinForce) return Vector3.zero;
            return direction * fmag;
        }
        /// <summary>
        /// Returns the offset from rest length along the neighbour direction, zero when its size is
        /// under MinForce, with no spring constant or clamp.
        /// </summary>
        Vector3 CalculateVelocity(Rigidbody other_rope_point, Rigidbody originropepoint, float dist, out float X) {
            Vector3 direction = (other_rope_point.position - originropepoint.position).normalized;
            float distance = Vector3.Distance(other_rope_point.position, originropepoint.position);
            X = distance - dist;
            if (Mathf.Abs(X) < MinForce) return Vector3.zero;
            return direction * X;
        }
        /// <summary>
        /// Draws blue rays for the stored downward forces and red spheres and rays for the upward
        /// forces on awake interior points.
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
