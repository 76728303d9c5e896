/*
 * Destroys every object on the Pickable or PickedObject layer that enters this trigger, except the
 * player. When the object is the one the gravity gun holds, the gun drops it first.
 */
using UnityEngine;
using GoldDigger;

public class RecycleBin : MonoBehaviour
{
    int picklayer;
    int picked;
    void Awake ()
    {
        picklayer = LayerMask.NameToLayer("Pickable");
        picked = LayerMask.NameToLayer("PickedObject");
    }
    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == picklayer || col.gameObject.layer == picked)
        {
            if (col.gameObject == Singleton<Player>.Instance.gameObject)
            {
                return;
            }
            if (Singleton<GravityGun>.Instance.PickedObject == col.gameObject)
            {
                // Dropping first clears the gun's picked object before it is destroyed.
                Singleton<GravityGun>.Instance.DropObject(false);
                Destroy(col.gameObject);
            }
            else
            {
                Destroy(col.gameObject);
            }

        }
    }
}
