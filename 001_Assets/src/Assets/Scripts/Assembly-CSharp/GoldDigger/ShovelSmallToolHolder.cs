/*
 * A holder that moves dirt between a shovel and a container instead of holding the shovel. With
 * FillInHolder cleared, it fills the shovel from the parent sluice box's dirt and gold. With
 * FillInHolder set, it empties the shovel into the parent Bucket. Either way, AttachObject snaps
 * the shovel to the holder, transfers as much as fits, and ends with an empty DetachObject.
 * base.AttachObject is never called, so the shovel is never stored as the held object.
 */
using UnityEngine;

namespace GoldDigger
{
    public class ShovelSmallToolHolder : Holder
    {
        /// <summary>
        /// Selects the direction: cleared takes from the sluice box into the shovel, set pours from
        /// the shovel into the parent bucket.
        /// </summary>
        public bool FillInHolder;
        /// <summary>
        /// Found in Awake from the parents; the source-direction code reads it without a null
        /// check.
        /// </summary>
        public WashPlantSluiceBoxDirt boxDirt;

        public override void Awake()
        {
            base.Awake();

            boxDirt = GetComponentInParent<WashPlantSluiceBoxDirt>();
        }

        public override bool IsEmpty()
        {
            if (!FillInHolder && boxDirt)
            {
                // In source mode, the holder reports empty only when the box holds some dirt and
                // the base holder is empty; an empty box makes it report not empty.
                return boxDirt.CurrentFill > 0 && base.IsEmpty();
            }

            return base.IsEmpty();
        }

        public override void AttachObject(GameObject obj)
        {
            obj.transform.position = transform.position;
            obj.transform.rotation = transform.rotation;


            ShovelSmall shovel = obj.GetComponent<ShovelSmall>();
            if (shovel && !FillInHolder)
            {
                float emptyShovel = shovel.MaxVolume - shovel.CurrentVolume;
                float filledBox = boxDirt.CurrentFill;

                // If everything fits, all dirt and gold move. For example, a shovel with max 10
                // and current 4 has room for 6; a box holding 3 is emptied into it.
                if (emptyShovel > filledBox && filledBox > 0)
                {
                    shovel.FillShovel(filledBox, boxDirt.GoldCount);

                    boxDirt.CurrentFill = 0;
                    boxDirt.GoldCount = 0;
                }
                else if(emptyShovel > 0 && filledBox > 0)
                {
                    // Partial move scaled by room over box fill. With room 6 and a box of 12, coef
                    // is 0.5, so 6 dirt and half the gold move and the box keeps 6. With equal
                    // amounts, coef is 1 and the box empties.
                    float coef = emptyShovel / filledBox;
                    shovel.FillShovel(filledBox * coef, boxDirt.GoldCount * coef);

                    boxDirt.CurrentFill -= boxDirt.CurrentFill * coef;
                    boxDirt.GoldCount -= boxDirt.GoldCount * coef;
                }
                else if (filledBox > 0) // shovel is already full
                {
                    Singleton<HUD>.Instance.ShowHint("SHOVEL_IS_FULL", "SHOVEL_IS_FULL_HEADER");
                }

            }
            else if (shovel)
            {
                Bucket bucket = GetComponentInParent<Bucket>();
                // The Bucket is looked up from the parents on every attach, and its free room
                // decides the transfer.
                float emptyBucket = bucket.MaxVolume - bucket.CurrentVolume;
                
                // For example, a bucket with max 20 and current 15 has room for 5; a shovel
                // holding 3 is fully emptied into it.
                if (emptyBucket > shovel.CurrentVolume)
                {
                    bucket.FillBucket(shovel.CurrentVolume, shovel.Gold, Bucket.MaterialInBucketType.Ground);

                    shovel.CurrentVolume = 0;
                    shovel.Gold = 0;
                    shovel.FillShovel(0,0);
                }
                else if(bucket.MaxVolume > shovel.CurrentVolume && emptyBucket > 0)
                {
                    // Partial pour: with room 5 and a shovel holding 8, coef is 0.625, so 5 dirt
                    // and the matching share of gold go in and the shovel keeps 3.
                    float coef = emptyBucket / shovel.CurrentVolume;
                    bucket.FillBucket(shovel.CurrentVolume  * coef, shovel.Gold * coef, Bucket.MaterialInBucketType.Ground);

                    shovel.CurrentVolume -= shovel.CurrentVolume * coef;
                    shovel.Gold -= shovel.Gold * coef;
                    shovel.FillShovel(0, 0);
                }
                else
                {
                    Singleton<HUD>.Instance.ShowHint("BUCKET_IS_FULL", "BUCKET_IS_FULL_HEADER");
                }

            }
            // The empty override below makes this call a no-op; the transfer above is the whole
            // effect.
            DetachObject();
        }

        public override void DetachObject()
        {

        }
    }
}
