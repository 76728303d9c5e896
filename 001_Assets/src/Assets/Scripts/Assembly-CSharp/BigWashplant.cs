/*
 * Receives a load of dirt and gold and splits it evenly between two buckets as ground material. If
 * a bucket is unassigned, its half is dropped, not given to the other.
 */
using UnityEngine;

namespace GoldDigger
{
    public class BigWashplant : MonoBehaviour
    {
        public Bucket Bucket1;

        public Bucket Bucket2;

        public void FillBox(float volumeDirt, float goldCount)
        {
            if (Bucket1 != null)
            {
                Bucket1.FillBucket(volumeDirt * 0.5f, goldCount * 0.5f, Bucket.MaterialInBucketType.Ground);
            }
            if (Bucket2 != null)
            {
                Bucket2.FillBucket(volumeDirt * 0.5f, goldCount * 0.5f, Bucket.MaterialInBucketType.Ground);
            }
        }
    }
}
