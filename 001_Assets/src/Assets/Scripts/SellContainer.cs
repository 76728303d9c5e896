/*
 * Collects the sellable objects that enter its trigger, each at most once, and can purge entries
 * whose objects were destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace GoldDigger
{
    public class SellContainer : MonoBehaviour
    {
        public List<SellableObject> SellableObjects;
        #region Methods
        void OnTriggerEnter(Collider other) 
        {
            // The lookup climbs the parent chain, so a child collider counts for its
            // SellableObject, and IndexOf keeps duplicates out of the list.
            if (other.GetComponentInParent<SellableObject>() && SellableObjects.IndexOf(other.GetComponentInParent<SellableObject>()) == -1)
            {
                SellableObjects.Add(other.GetComponentInParent<SellableObject>());
            }    
        }

        public void RemoveNulls()
        {
            for (int i = 0; i < SellableObjects.Count; i++)
            {
                if (SellableObjects[i] == null)
                {
                    // Stepping i back after RemoveAt rechecks the item that slid into slot i, so
                    // for [a, null, null, b] both nulls are removed.
                    SellableObjects.RemoveAt(i);
                    i--;
                }
            }
        }

        #endregion
    }
}
