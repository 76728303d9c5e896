/*
 * Implements a holdable water filter that snaps into a holder of matching type, parented at its
 * origin and made kinematic. On detach, the filter returns to its previous parent and regains
 * physics.
 */
using UnityEngine;
using SaveSystem;

namespace GoldDigger
{
    public class WaterFilter : Holdable
    {
        #region Methods
        private Transform _SavedParentTransform;

        public override void Attach(GameObject obj)
        {
            // The object passed in must carry a Holder, and a mismatched type or an existing
            // attachment makes the call do nothing.
            if (IsAttached() || obj.GetComponent<Holder>().Type != Type)
                return;

            Singleton<GravityGun>.Instance.DropObject(false);

            MyHolder = obj.GetComponent<Holder>();
            _SavedParentTransform = transform.parent;
            transform.SetParent(obj.transform);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;

            GetComponent<Rigidbody>().isKinematic = true;

            MyHolder.ObjectInHolder = this;
        }

        public override void Detach()
        {
            // Detach relies on the MyHolder and parent saved by Attach, and the holder's
            // DetachObject runs before its slot is cleared.
            transform.SetParent(_SavedParentTransform);

            MyHolder.DetachObject();
            MyHolder.ObjectInHolder = null;
            MyHolder = null;
            GetComponent<Rigidbody>().isKinematic = false;
        }


        #endregion
    }
}
