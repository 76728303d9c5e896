/*
 * Tracks a dropped rope cube through its landing, a frame timer, player overlap and its save data.
 * A hit against anything other than the player or another cube marks the cube grounded.
 * Non-dynamic cubes freeze on every such hit: they become kinematic, their collider turns off and
 * the counter resets, while dynamic cubes become kinematic only once. While grounded, the counter
 * adds frame time, trigger events keep CollideWithPlayer matched to the player's overlap, and
 * Serialize stores the grounded state and timer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
    public partial class RopeDropCube : MonoBehaviour, SaveSystem.ISerializableComponent
    {
        public Vector3 OnDropDirection = Vector3.zero;
        public Rigidbody MyRigidbody;
        public Collider MyCollider;
        public bool isOnGround;

        public float afterDropTimeCounter;
        public bool CollideWithPlayer;

        public bool IsDynamic;

        private Vector3 _lastPlayerTriggerPosition = Vector3.zero;
        private bool OnlyOnceKinematic = true;

        #region Methods

        /// <summary>
        /// Hits with the player or with another rope cube are ignored, so they neither freeze the
        /// cube nor start its timer.
        /// </summary>
        private void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.GetComponent<Player>() == null && collision.gameObject.GetComponent<RopeDropCube>() == null)
            {
                if (!IsDynamic)
                {
                    MyRigidbody.isKinematic = true;
                    MyCollider.enabled = false;
                    // The counter resets on every qualifying hit of a non-dynamic cube, so it
                    // measures the time since the latest landing.
                    afterDropTimeCounter = 0.0f;
                }
                else if (OnlyOnceKinematic)
                {
                    OnlyOnceKinematic = false;
                    MyRigidbody.isKinematic = true;
                }
                isOnGround = true;
            }
        }

        private void Update()
        {
            if (isOnGround)
            {
                // The counter grows only while isOnGround is set, and nothing in this class clears
                // that flag.
                afterDropTimeCounter += Time.deltaTime;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (Singleton<Player>.Instance.gameObject == other.gameObject)
            {
                CollideWithPlayer = true;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (Singleton<Player>.Instance.gameObject == other.gameObject)
            {
                CollideWithPlayer = false;
            }
        }
        #endregion

        #region ISerializableComponent

        public List<SaveSystem.XmlKey> Serialize()
        {
            List<SaveSystem.XmlKey> xmlElement = new List<SaveSystem.XmlKey>();

            xmlElement.Add(new SaveSystem.XmlKey("isOnGround", isOnGround));
            xmlElement.Add(new SaveSystem.XmlKey("afterDropTimeCounter", afterDropTimeCounter));

            // The kinematic and collider flags are saved only for non-dynamic cubes, and a dynamic
            // cube's kinematic state is not written.
            if (!IsDynamic)
            {
                xmlElement.Add(new SaveSystem.XmlKey("IsKinematic", MyRigidbody.isKinematic));
                xmlElement.Add(new SaveSystem.XmlKey("ColliderEnabled", MyCollider.enabled));
            }
            return xmlElement;


        }

        public void AfterDeserialize()
        {

        }
        #endregion
    }
}
