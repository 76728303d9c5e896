/*
 * A jig that splits incoming material between two buckets while powered and refreshes its
 * indicators every frame. Without power, incoming material is discarded.
 */
using System;
using UnityEngine;

namespace GoldDigger
{
    public class Planter : WashplantDuplexJigBase
    {
        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();
            IndicatorControl();
        }

        public override void FillBucket(float volumeDirt, float goldCount, float magnetiteCount)
        {
            bool havePower = Power.HavePower;
            if (havePower)
            {
                float num = goldCount * 0.5f;
                // Gold is split about evenly, with up to 5% jitter on Bucket1's share, and Bucket2
                // gets the rest, so the two shares sum to goldCount. For example, 10 gold gives
                // Bucket1 between 4.75 and 5.25, and Bucket2 gets 10 minus that.
                float num2 = UnityEngine.Random.Range(num - num * 0.05f, num + num * 0.05f);
                float num3 = num2;
                float num4 = goldCount - num2;
                // An unassigned bucket loses its share. The other bucket does not take it.
                if (Bucket1 != null)
                {
                    Bucket1.FillBucket(volumeDirt * 0.5f, num3, Bucket.MaterialInBucketType.Ground);
                    Bucket1.FillBucket(magnetiteCount * 0.5f, 0f, Bucket.MaterialInBucketType.GroundWithMagnetite);
                }
                if (Bucket2 != null)
                {
                    Bucket2.FillBucket(volumeDirt * 0.5f, num4, Bucket.MaterialInBucketType.Ground);
                    Bucket2.FillBucket(magnetiteCount * 0.5f, 0f, Bucket.MaterialInBucketType.GroundWithMagnetite);
                }
            }
        }

        public override void IndicatorControl()
        {
            base.IndicatorControl();
            // Refreshes the power indicator after the base indicators.
            Power.UpdateIndicator();
        }
    }
}
