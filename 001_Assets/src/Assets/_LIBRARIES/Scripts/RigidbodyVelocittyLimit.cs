/*
 * On each physics step, if this body rises faster than Pickup by more than LimitMultiply, its
 * vertical velocity is set to Pickup's. The component removes itself once its object is on the
 * PickedObject layer.
 */
using UnityEngine;
namespace GoldDigger
{
    public class RigidbodyVelocittyLimit : MonoBehaviour
    {
        public float LimitMultiply;
        public Rigidbody MyRigidbody;
        public Rigidbody Pickup;
        void Awake()
        {
            if (MyRigidbody == null)
            {
                MyRigidbody = GetComponent<Rigidbody>();
            }
        }

        void FixedUpdate()
        {
            if (MyRigidbody.velocity.y - this.Pickup.velocity.y > LimitMultiply)
            {
                MyRigidbody.velocity = new Vector3(MyRigidbody.velocity.x, this.Pickup.velocity.y, MyRigidbody.velocity.z);
            }
            if (gameObject.layer == LayerMask.NameToLayer("PickedObject"))
            {
                Destroy(this);
            }
        }
    }
}
