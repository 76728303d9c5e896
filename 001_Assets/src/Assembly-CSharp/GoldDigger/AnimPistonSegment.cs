/*
 * Spreads the stretch between this object and EndPoint evenly over a list of segments, each frame
 * after animation.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GoldDigger
{
    public class AnimPistonSegment : MonoBehaviour
    {
        public List<Transform> Segments;
        public Transform EndPoint;
        public Vector3 SegmentOffset;
        public float DefaultDistance;

        private void LateUpdate()
        {
            var dist = Vector3.Distance(EndPoint.transform.position, transform.position);
            // For example, a distance of 3, a DefaultDistance of 2 and 4 segments gives 0.25 per
            // segment. With an empty list this divides by zero, but the loop then does nothing.
            var segmentDist = (dist - DefaultDistance) / (Segments.Count*1.0f);
            for (int i = 0; i < Segments.Count; i++)
            {
                // Every segment gets the same local offset. Any cumulative spacing depends on how
                // the segments are parented.
                Segments[i].localPosition = SegmentOffset * segmentDist;
            }
        }
    }
}
