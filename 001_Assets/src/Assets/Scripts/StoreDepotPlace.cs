/*
 * Implements a depot place that reports itself empty and holding no objects, except when checked
 * for activation, where a collision check decides. Transported objects are positioned by the base,
 * then set active or inactive by the flag.
 */
using System.Collections.Generic;
using UnityEngine;
using SaveSystem;

namespace GoldDigger
{
    public class StoreDepotPlace : DepotPlace
    {
        #region Methods
        /// <summary>
        /// With setActive, the place counts as empty when CheckCollision returns null; without it,
        /// IsEmpty always answers true.
        /// </summary>
        public override bool GetIsEmpty(bool setActive)
        {
            if (setActive)
                return CheckCollision() == null;
            else
                return IsEmpty;
        }

        public bool IsEmpty
        {
            get
            {
                return true;
            }
        }

        public override List<SellableObject> GetObjectsInDepotPlace()
        {
            List<SellableObject> myList = new List<SellableObject>();

            return myList;
        }
        public override SellableObject GetObjectInDepotPlace()
        {
            return null;
        }

        /// <summary>
        /// The base call receives no setActive flag, so activation is applied here afterwards.
        /// </summary>
        public override void TransportGameObject(GameObject objectToTransport, Quaternion rotation, Vector3 posOffset, bool setActive = false)
        {
            base.TransportGameObject(objectToTransport, rotation, posOffset);
            objectToTransport.gameObject.SetActive(setActive);
        }
        #endregion
    }

}
