/*
 * Measures a water source's own movement. FixedUpdate stores the world-space displacement since
 * the last step in Velocity, which panning volumes read as flow. IsInWater and IsInPanningSystem
 * decide whether the source counts.
 */
using UnityEngine;

namespace GoldDigger
{
    public class PanningWater : MonoBehaviour
    {
        public Vector3 Velocity;
        private Vector3 _LastPosition;
        public Transform MyWater;
        public SkinnedMeshRenderer WaterMesh;

        public bool PreciseCheck = false;

        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        internal bool waterenabled = false;

        internal WaterInPan _MyWaterInPan;
        public GoldPan MyGoldPan;

        private void Start()
        {
            MyGoldPan = GetComponentInParent<GoldPan>();
        }

        public virtual void FixedUpdate()
        {
            // Velocity is the displacement per fixed step. The first step measures from the world
            // origin unless Reset has run.
            Velocity = transform.position - _LastPosition;
            _LastPosition = transform.position;
        }

        public bool IsInPanningSystem()
        {
            // A source with no WaterInPan counts as being in the pan.
            if (_MyWaterInPan)
                return _MyWaterInPan.IsInPan;

            return true;
        }

        public bool IsInWater()
        {
            // Without PreciseCheck the source is always in water. With PreciseCheck it follows
            // waterenabled.
            if (PreciseCheck && !waterenabled)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Call this after teleporting the source so that the next Velocity has no spike.
        /// </summary>
        public void Reset()
        {
            _LastPosition = transform.position;
            Velocity = Vector3.zero;
        }


    }

}
