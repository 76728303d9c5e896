/*
 * Implements a rope holder that, on a fresh attach, makes the RopeObjectConnectedLogic rigidbody
 * kinematic and moves that object to the Default layer. Detach undoes this before the base detach
 * runs.
 */
using UnityEngine;

namespace GoldDigger
{
    public class RopeHolderToFillPan : RopeHolder
    {

        bool _WasKinematic;
        int prevLayer = -1;
        #region Methods

        public override void AttachObject(GameObject obj)
        {
            // Emptiness is captured before the base call, so the freeze runs only when this call
            // filled an empty holder, and refused or repeated attaches leave the saved kinematic
            // flag alone.
            bool wasEmpty = ObjectInHolder == null;
            base.AttachObject(obj);
            if (!wasEmpty || ObjectInHolder == null)
                return;

            _WasKinematic = RopeObjectConnectedLogic.GetComponent<Rigidbody>().isKinematic;
            RopeObjectConnectedLogic.GetComponent<Rigidbody>().isKinematic = true;
            prevLayer = RopeObjectConnectedLogic.layer;
            RopeObjectConnectedLogic.layer = LayerMask.NameToLayer("Default");

        }

        public override void DetachObject()
        {

            // On detach the layer goes to Pickable and the kinematic flag returns to its saved
            // value, both before the base detach.
            RopeObjectConnectedLogic.layer = LayerMask.NameToLayer("Pickable");
            RopeObjectConnectedLogic.GetComponent<Rigidbody>().isKinematic = _WasKinematic;
            base.DetachObject();

        }
        #endregion
    }

}
