/*
 * Ties an UltimateRope child to two RopeConnectable ends and freezes it five seconds after Awake
 * or any DisableRope call; EnableRope cancels that and thaws it. Each frame, while either end is
 * held by GravityGun, the held object is dropped when any pair of neighbouring links is stretched
 * too far. When both ends carry WaterOut particles, the end on a Building emits water if the other
 * end sits on a working water station output.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GoldDigger {
    public class Rope : MonoBehaviour {
        public RopeConnectable startRope;
        public RopeConnectable endRope;
        public Holder.HolderType ropeType;
        public UltimateRope ultimateRope;
        /// <summary>
        /// Set in Awake only when both ends have WaterOut; it gates the particle logic in Update.
        /// </summary>
        protected bool _HaveParticle;

		public virtual void Awake() {
			ultimateRope = GetComponentInChildren<UltimateRope>(true);
			ultimateRope.Regenerate(true);
			if (startRope != null) startRope.RopeParent = this;
			if (endRope != null) endRope.RopeParent = this;
			ultimateRope.Regenerate(false);
			// Only schedules the freeze; the rope stays simulated for five more seconds.
			DisableRope();

			if (startRope.WaterOut != null && endRope.WaterOut != null) _HaveParticle = true;
        }

        public virtual void Update() {
            if (ultimateRope != null) {
                if ((startRope != null && GravityGun.Instance.IsObjectPicked(startRope.gameObject)) ||
                    (endRope != null && GravityGun.Instance.IsObjectPicked(endRope.gameObject))) {
                    // go carries over between nodes, so for each node after the first, its link 1
                    // is measured against the previous node's last link.
                    GameObject go = ultimateRope.RopeNodes[0].segmentLinks[0];
                    for (int j = 0; j < ultimateRope.RopeNodes.Count; j++) {
                        for (int i = 1; i < ultimateRope.RopeNodes[j].segmentLinks.Length; i++) {
                            GameObject current = ultimateRope.RopeNodes[j].segmentLinks[i];

                            // Limit is ten times the average link length. For example, fLength 2
                            // over 20 links gives 0.1 per link, so a gap over 1.0 drops the
                            // object.
                            if (Vector3.Distance(current.transform.position, go.transform.position) > ultimateRope.RopeNodes[j].fLength / (ultimateRope.RopeNodes[j].nNumLinks) * 10)
                                Singleton<GravityGun>.Instance.DropObject(false);

                            go = current;
                        }
                    }
                }
            }
			if (_HaveParticle) {
				RopeConnectable startRope = this.startRope.GetComponent<RopeConnectable>();
				RopeConnectable endRope = this.endRope.GetComponent<RopeConnectable>();

				// Start end on a working station output and end end on a Building: the end end
				// emits, cyan when a filter is in, brown otherwise.
				if (startRope.ropeConnectedTo == RopeConnectable.RopeConnectedTo.WaterStationOut && startRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<WaterStationController>().IsWorking && endRope.ropeConnectedTo == RopeConnectable.RopeConnectedTo.Building) {
					endRope.WaterOut.enableEmission = true;
					startRope.WaterOut.enableEmission = false;

					if (startRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<WaterStationController>().HaveFilterIn) {
						endRope.WaterOut.startColor = Color.cyan;
					} else {
						endRope.WaterOut.startColor = new Color(139 / 255f, 69 / 255f, 19 / 255f);
					}
				} else if (this.endRope.ropeConnectedTo == RopeConnectable.RopeConnectedTo.WaterStationOut && endRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<WaterStationController>().IsWorking && startRope.ropeConnectedTo == RopeConnectable.RopeConnectedTo.Building) {
					endRope.WaterOut.enableEmission = false;
					startRope.WaterOut.enableEmission = true;

					if (endRope.MyHolder.GetComponent<RopeHolder>().RopeObjectConnectedLogic.GetComponent<WaterStationController>().HaveFilterIn) {
						startRope.WaterOut.startColor = Color.cyan;
					} else {
						startRope.WaterOut.startColor = new Color(139 / 255f, 69 / 255f, 19 / 255f);
					}
				} else {
					startRope.WaterOut.enableEmission = false;
					endRope.WaterOut.enableEmission = false;
				}
			}
        }

		public void DisableRope() {
			StartCoroutine(_DisableRopeDelayed());
		}
        //change the rope's joints angular limits
        public void ChangeRopeJointAngularLimit(float angle)
        {
			ultimateRope.LinkJointAngularXLimit = angle;
            ultimateRope.LinkJointAngularYLimit = angle;
            ultimateRope.LinkJointAngularZLimit = angle;
        }


        public void EnableRope() {
			// Cancels a pending delayed disable so it cannot refreeze the rope later; this also
			// stops any other coroutine on this component.
			StopAllCoroutines();
			List<Rigidbody> nodesList = new List<Rigidbody>(ultimateRope.GetComponentsInChildren<Rigidbody>());
			foreach (Rigidbody rb in nodesList) {
				// The rope root's own rigidbody is left as it is here, unlike in _DisableRopeNow.
				if (rb.gameObject != ultimateRope.gameObject)
					rb.isKinematic = false;
			}
			List<Collider> collidersList = new List<Collider>(ultimateRope.GetComponentsInChildren<Collider>());
			foreach (Collider c in collidersList) {
				// Colliders on the Pickable layer are left untouched both here and in
				// _DisableRopeNow.
				if (c.gameObject.layer != LayerMask.NameToLayer("Pickable"))
					c.enabled = true;
			}
		}

		IEnumerator _DisableRopeDelayed() {
			yield return new WaitForSeconds(5);
			_DisableRopeNow();
        }

		void _DisableRopeNow() {
			List<Rigidbody> nodesList = new List<Rigidbody>(ultimateRope.GetComponentsInChildren<Rigidbody>());
			foreach (Rigidbody rb in nodesList) {
					rb.isKinematic = true;
			}
			List<Collider> collidersList = new List<Collider>(ultimateRope.GetComponentsInChildren<Collider>());
			foreach (Collider c in collidersList) {
				if (c.gameObject.layer != LayerMask.NameToLayer("Pickable"))
					c.enabled = false;
			}
		}
    }
}
//colliders in ultimateRope object can be disabled after x time
