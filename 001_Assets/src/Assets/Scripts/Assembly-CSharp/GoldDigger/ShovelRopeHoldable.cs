/*
 * Hooks a rope end onto a ShovelRopeHolder, either by adding a ConfigurableJoint or, for an end
 * under an UltimateRope, only by registering with the holder. Awake caches the body's starting
 * mass, Attach raises it to AtachedMass, and Detach restores it. When the holder asks to track its
 * anchor, FixedUpdate moves the joint's connected point to follow that anchor.
 */
using UnityEngine;
using Enviro;
using EnviroVoxels;
using WPM;

namespace GoldDigger
{
	public class ShovelRopeHoldable : Holdable
	{
        public float AtachedMass = 40;

        public ConfigurableJoint myJoint;
		private ShovelRopeHolder other;

		public Vector3 JointAnchor;

		/// <summary>
		/// Recomputed on every Attach; when true, no joint is created.
		/// </summary>
		private bool IsUltimateRope;

        private Rigidbody _myBody;
        /// <summary>
        /// Mass from Awake, restored by Detach after AtachedMass replaced it.
        /// </summary>
        private float _defMass;
        private bool isTrackAnchor;

        private void Awake()
        {
            _myBody = GetComponent<Rigidbody>();

            if (_myBody)
            {
                _defMass = _myBody.mass;
            }
        }

        public override void Attach(GameObject obj)
        {
            if (_myBody)
            {
                _myBody.mass = AtachedMass;
            }

            IsUltimateRope = GetComponentInParent<UltimateRope>() != null;

            if (IsAttached())
                return;

            other = obj.GetComponent<ShovelRopeHolder>();
            
            if(other == null)
                return;

            if (!IsUltimateRope)
            {
                myJoint = gameObject.AddComponent<ConfigurableJoint>();

                this.myJoint.autoConfigureConnectedAnchor = false;
                this.myJoint.anchor = this.JointAnchor;

                // The holder may not have run Awake yet, so it is forced here to fill MyRigidbody
                // before the anchor is read.
                if (other.MyRigidbody == null)
                {
                    other.Awake();
                }

                // connectedAnchor is in the connected body's local space, so the anchor's world
                // position is converted into it.
                this.myJoint.connectedAnchor = other.MyRigidbody.transform.InverseTransformPoint(other.MyAnchor.position);
                this.myJoint.connectedBody = other.MyRigidbody;
            
                // Locked position and free rotation make a ball joint: the end stays pinned at the
                // anchor but can swing.
                this.myJoint.xMotion = ConfigurableJointMotion.Locked;
                this.myJoint.yMotion = ConfigurableJointMotion.Locked;
                this.myJoint.zMotion = ConfigurableJointMotion.Locked;

                this.myJoint.angularXMotion = ConfigurableJointMotion.Free;
                this.myJoint.angularYMotion = ConfigurableJointMotion.Free;
                this.myJoint.angularZMotion = ConfigurableJointMotion.Free;
            }

            MyHolder = other;
            MyHolder.AttachObject(gameObject);
            // The holder did not take this object, so the joint is removed and nothing is kept
            // attached.
            if (MyHolder.ObjectInHolder != this)
            {
                if (myJoint != null)
                    Destroy(myJoint);
                MyHolder = null;
                return;
            }

            if (other.TrackAnchor)
                isTrackAnchor = other.TrackAnchor;

            if (OnAttach != null)
                OnAttach();

            if (OnSoundEmiter)
                OnSoundEmiter.Play();
		}

        private void FixedUpdate()
        {
            // Re-reading the anchor each physics step keeps the pin on a moving anchor.
            if (myJoint != null && isTrackAnchor)
            {
                this.myJoint.connectedAnchor = other.MyRigidbody.transform.InverseTransformPoint(other.MyAnchor.position);
            }
        }

        public override void Detach()
        {
            if (_myBody)
            {
                _myBody.mass = _defMass;
            }
            isTrackAnchor = false;

            if (myJoint != null)
            {
                Destroy(myJoint);
            }

            // MyHolder must be set by a successful Attach before Detach is called.
            MyHolder.DetachObject();
            MyHolder = null;

            if (OnDetach != null)
                OnDetach();

            if (OffSoundEmiter)
                OffSoundEmiter.Play();
		}
	}
}
