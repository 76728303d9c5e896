/*
 * A wrench screw whose unscrewing frees a rope end by destroying its HingeJoint, and whose
 * screwing rebuilds that joint from saved settings. Awake records the joint's anchor, connected
 * body, limits and object, because the joint component itself is destroyed and recreated. When
 * unscrewing finishes, the screw checks whether every screw of its rope parent reports unscrewed
 * and, if so, asks the parent to detach the object; it then shows its rope holder and hides
 * itself. ForceUnscrew removes the joint at once, with no animation and no detach check.
 */
using System.Collections;
using UnityEngine;

namespace GoldDigger
{
    public class RopeWrenchScrewComponent : WrenchScrewComponent
    {
        public HingeJoint Joint;
        public Vector3 JointConnectedAnchor;
        public RopeDestroyableRepairParent DestroyableRope;
        public HydraulicRopeHolder RopeHolder;

        private Rigidbody ConnectedBody;
        private GameObject JointGameobject;
        private bool UseJointLimits;
        private float MaxLim;
        private float MinLim;
        
        public override void Awake()
        {
            base.Awake();
            JointConnectedAnchor = Joint.connectedAnchor;
            ConnectedBody = Joint.connectedBody;
            // With auto-configure off, the stored anchor is kept instead of being recalculated
            // when the joint is rebuilt.
            Joint.autoConfigureConnectedAnchor = false;
            JointGameobject = Joint.gameObject;
            UseJointLimits = Joint.useLimits;
            MaxLim = Joint.limits.max;
            MinLim = Joint.limits.min;
        }

        protected override IEnumerator Unscrewing()
        {
            Vector3 deltarotate = RotateVector * AngularSpeed;
            float deltaangle = AngularSpeed;
            Vector3 deltamove = RotateVector * Speed;

            // Only the angle advances and the tool is snapped, so the screw's own transform stays
            // put, and the loop takes about MaxRotate / AngularSpeed seconds.
            while (currangle < MaxRotate)
            {
                currangle += deltaangle * Time.deltaTime;
                if (_myTool)
                {
                    _myTool.SnapToScrew(RotateVector, transform, deltaangle * Time.deltaTime);
                }

                yield return null;
            }

            OnFinishUnscrew();
        }

        public override void OnFinishUnscrew()
        {
            base.OnFinishUnscrew();
            if (Joint != null)
            {
                Destroy(Joint);
                // The freed end moves to the Pickable layer and gets a small 0.2 trigger box,
                // which is added only if no BoxCollider exists yet.
                JointGameobject.layer = LayerMask.NameToLayer("Pickable");
                if (JointGameobject.GetComponent<BoxCollider>() == null)
                {
                    BoxCollider col = JointGameobject.AddComponent<BoxCollider>();
                    col.size = Vector3.one * 0.2f;
                    col.isTrigger = true;
                }

                // Destroy takes effect at the end of the frame, so the reference is cleared now;
                // IsUnscrew and CheckRope read a null Joint as detached.
                Joint = null;
            }


            bool alldetach = true;
            foreach (var screwend in DestroyableRope.MyScrews)
            {
                // Every screw must report unscrewed; this one already does, because its Joint was
                // just cleared.
                alldetach &= screwend.IsUnscrew();
            }

            if (alldetach)
                DestroyableRope.DetachObject();

            RopeHolder.gameObject.SetActive(true);

            // Hiding the object also stops coroutines running on it, which is why this is the last
            // step.
            gameObject.SetActive(false);
        }

        protected override IEnumerator Screwing()
        {
            // The joint is rebuilt only when it is missing, and the end is turned to match the
            // connected body before it is attached.
            if (Joint == null)
            {
                Joint = JointGameobject.AddComponent<HingeJoint>();
                Joint.autoConfigureConnectedAnchor = false;
                Joint.connectedAnchor = JointConnectedAnchor;
                JointGameobject.transform.rotation = ConnectedBody.transform.rotation;
                Joint.connectedBody = ConnectedBody;
                JointLimits lim = new JointLimits();
                lim.max = MaxLim;
                lim.min = MinLim;
                Joint.useLimits = UseJointLimits;
                Joint.limits = lim;
                // Undoes the Pickable layer and trigger box set when the joint was removed.
                JointGameobject.layer = LayerMask.NameToLayer("Default");
                if (JointGameobject.GetComponent<BoxCollider>() != null)
                {
                    Destroy(JointGameobject.GetComponent<BoxCollider>());
                }
            }

            Vector3 deltarotate = -RotateVector * AngularSpeed;
            float deltaangle = -AngularSpeed;
            Vector3 deltamove = -RotateVector * Speed;

            while (currangle > 0)
            {
                if (_myTool)
                {
                    _myTool.SnapToScrew(RotateVector, transform, deltaangle * Time.deltaTime);
                }

                currangle += deltaangle * Time.deltaTime;

                yield return null;
            }

            OnFinishScrew();
        }

        public override void OnFinishScrew()
        {
            transform.localRotation = _startRot;
            transform.localPosition = _startPos;
            base.OnFinishScrew();
        }

        /// <summary>
        /// Counts as unscrewed only when the base state says so and the joint is gone.
        /// </summary>
        public override bool IsUnscrew()
        {
            if (base.IsUnscrew())
            {
                if (Joint == null)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Sets _IsUnscrew directly and does not call OnFinishUnscrew, so no other screws are
        /// checked and DetachObject is not triggered.
        /// </summary>
        public void ForceUnscrew()
        {
            RopeHolder.gameObject.SetActive(true);
            gameObject.SetActive(false);
            _IsUnscrew = true;
            if (Joint != null)
            {
                Destroy(Joint);
                JointGameobject.layer = LayerMask.NameToLayer("Pickable");
                if (JointGameobject.GetComponent<BoxCollider>() == null)
                {
                    BoxCollider col = JointGameobject.AddComponent<BoxCollider>();
                    col.size = Vector3.one * 0.2f;
                    col.isTrigger = true;
                }
                Joint = null;
            }
        }
    }
}
