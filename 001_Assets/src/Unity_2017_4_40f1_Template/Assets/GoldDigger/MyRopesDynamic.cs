/*
 * Drives a rope whose points are gathered at runtime from a PlayerRopeSpawnerDynamic, applying
 * hand-written spring forces each physics step and streaming positions to a tube renderer.
 * BuildRope must run after the spawner has made its segments, since it rebuilds RopePoints as
 * start, segments, end. FixedUpdate pulls interior points toward both neighbours and gives the
 * segments beside each end a softer, split attachment. It can also pull the ends themselves and
 * send Detach and Droped messages when the end force overshoots.
 */
using System.Collections.Generic;
using UnityEngine;
using GoldDigger;


    public class MyRopesDynamic : MonoBehaviour {
        public PlayerRopeSpawnerDynamic MyPlayerRopeSpawner;
        public Rigidbody Start;
        public Rigidbody End;
        public List<Rigidbody> RopePoints;
        public GameObject RopeSegmentPrefab;
        public ForceMode MyForceMode;
        public bool AddForceToEnd;
        public bool SendDetachToEnd;
        internal bool InvertZ;
        public float Distance = 2;
        public float SpringK1 = 100;
        public float SpringK2 = 2;
        public float Drag = 10;
        public float SmallDrag = 0.5f;
        public float AngDrag = 10;
        public float Mass = 1;
        public float MaxDepenetrationVelocity = 5;
        public float MinForce = 1;
        public float MaxForce = 10000;
        public TubeRenderer _mytubeRenderer;
        public float RopeSize = 0.01f;

        Vector3[] _segmentpos;
        /// <summary>
        /// Unclamped force magnitude from the latest CalculateForce call; the detach checks read it
        /// straight after the end-force calls.
        /// </summary>
        float _orgFmag;

        void Awake() {
            if (_mytubeRenderer == null) _mytubeRenderer = GetComponent<TubeRenderer>();
            if (_mytubeRenderer) _mytubeRenderer.transform.position = Vector3.zero;
            if (RopePoints == null) return;
            for (int i = 0; i < RopePoints.Count; i++) {
                RopePoints[i].maxDepenetrationVelocity = MaxDepenetrationVelocity;
                RopePoints[i].mass = Mass;
                RopePoints[i].angularDrag = AngDrag;
            }
        }
        public void BuildRope() {
            // Clearing replaces any inspector-set points with the spawner's start object, spawned
            // segments and end object, each added only if present.
            RopePoints.Clear();
            if (MyPlayerRopeSpawner._StartRope) RopePoints.Add(MyPlayerRopeSpawner._StartRope.GetComponent<Rigidbody>());
            for (int i = 0; i < MyPlayerRopeSpawner.RopeGameobjectsRigid.Count; i++) {
                var rp = MyPlayerRopeSpawner.RopeGameobjectsRigid[i].GetComponent<Rigidbody>();
                rp.maxDepenetrationVelocity = MaxDepenetrationVelocity;
                rp.mass = Mass;
                rp.angularDrag = AngDrag;
                RopePoints.Add(rp);
            }
            if (MyPlayerRopeSpawner._EndRope) RopePoints.Add(MyPlayerRopeSpawner._EndRope.GetComponent<Rigidbody>());
        }
        void FixedUpdate() {
            // Needs a start and an end point; with fewer than two there is nothing to connect.
            if (RopePoints == null || RopePoints.Count < 2) return;
            for (int i = 1; i < RopePoints.Count - 1; i++) {
                Vector3 fdown;
                Vector3 fup;
                bool sleeping = RopePoints[i].IsSleeping();
                // The first interior point splits its pull: a spring to the start point at 0.4 of
                // the rest length, plus a spring at 0.4 strength toward a spot 0.3 units along the
                // start point's forward axis (backward when InvertZ) at 0.3 of the rest length.
                // With Distance 2 those rest lengths are 0.8 and 0.6.
                if (i == 1) {
                    fdown = CalculateForce(RopePoints[i - 1].position, RopePoints[i].position, Distance * 0.4f);
                    fdown += CalculateForce(RopePoints[i - 1].position + RopePoints[i - 1].transform.forward * 0.3f * (InvertZ ? -1 : 1), RopePoints[i].position, Distance * 0.3f, 0.4f);
                } else fdown = CalculateForce(RopePoints[i - 1].position, RopePoints[i].position, Distance);
                // The last interior point mirrors this against the end point; with three points
                // the single interior point takes both branches.
                if (i == RopePoints.Count - 2) {
                    fup = CalculateForce(RopePoints[i + 1].position, RopePoints[i].position, Distance * 0.4f);
                    fup += CalculateForce(RopePoints[i + 1].position + RopePoints[i + 1].transform.forward * 0.3f * (InvertZ ? -1 : 1), RopePoints[i].position, Distance * 0.3f, 0.4f);
                } else fup = CalculateForce(RopePoints[i + 1].position, RopePoints[i].position, Distance);
                // In the MinForce dead zone the point gets light drag and no force; otherwise it
                // is woken and damped with full Drag.
                if (fdown == Vector3.zero && fup == Vector3.zero) {
                    RopePoints[i].drag = SmallDrag;
                } else {
                    if (sleeping) RopePoints[i].WakeUp();
                    RopePoints[i].drag = Drag;
                    // Impulse mode scales by the step time so one impulse matches a continuous
                    // force over one step.
                    if (MyForceMode == ForceMode.Impulse) {
                        RopePoints[i].AddForce(fup * Time.deltaTime, MyForceMode);
                        RopePoints[i].AddForce(fdown * Time.deltaTime, MyForceMode);
                    } else {
                        RopePoints[i].AddForce(fup, MyForceMode);
                        RopePoints[i].AddForce(fdown, MyForceMode);
                    }
                }
            }
            // End points are pulled toward their neighbours with a rest length of 0.6 of Distance,
            // always as a continuous force.
            if (AddForceToEnd) {
                Vector3 f = CalculateForce(RopePoints[1].position, RopePoints[0].position, Distance * 0.6f);
                RopePoints[0].AddForce(f, ForceMode.Force);
                // _orgFmag now holds the unclamped force just computed; beyond twice MaxForce
                // (20000 by default, a stretch over 200 with SpringK1 100) the messages go out and
                // are ignored if nothing handles them.
                if (SendDetachToEnd && Mathf.Abs(_orgFmag) > MaxForce * 2) {
                    RopePoints[1].gameObject.SendMessage("Detach", SendMessageOptions.DontRequireReceiver);
                    RopePoints[1].gameObject.SendMessage("Droped", SendMessageOptions.DontRequireReceiver);
                }
                int ep = RopePoints.Count - 1;
                f = CalculateForce(RopePoints[ep - 1].position, RopePoints[ep].position, Distance * 0.6f);
                RopePoints[ep].AddForce(f, ForceMode.Force);
                // The same check for the far end, this time messaging the end point itself.
                if (SendDetachToEnd && Mathf.Abs(_orgFmag) > MaxForce * 2) {
                    RopePoints[ep].gameObject.SendMessage("Detach", SendMessageOptions.DontRequireReceiver);
                    RopePoints[ep].gameObject.SendMessage("Droped", SendMessageOptions.DontRequireReceiver);
                }
            }
            if (_mytubeRenderer) {
                // The buffer is reallocated whenever the point count changes, such as after
                // BuildRope.
                if (_segmentpos == null || _segmentpos.Length != RopePoints.Count) _segmentpos = new Vector3[RopePoints.Count];
                for (int i = 0; i < RopePoints.Count; i++) _segmentpos[i] = RopePoints[i].position;
                _mytubeRenderer.refresh = true;
                _mytubeRenderer.SetPoints(_segmentpos, RopeSize, Color.white);
            }
        }
        /// <summary>
        /// Spring force on originropepoint toward other_rope_point with Kattr scaling both
        /// constants; the raw magnitude is saved before the clamp to plus or minus MaxForce, and
        /// results under MinForce become zero.
        /// </summary>
        Vector3 CalculateForce(Vector3 other_rope_point, Vector3 originropepoint, float dist, float Kattr = 1) {
            Vector3 direction = (other_rope_point - originropepoint).normalized;
            float distance = Vector3.Distance(other_rope_point, originropepoint);
            float X = distance - dist;
            float kspring = SpringK1 * Kattr;
            if (X < 0) kspring = SpringK2 * Kattr;
            float fmag = kspring * X;
            _orgFmag = fmag;
            fmag = Mathf.Clamp(fmag, -MaxForce, MaxForce);
            if (Mathf.Abs(fmag) < MinForce) return Vector3.zero;
            return direction * fmag;
        }
    }
