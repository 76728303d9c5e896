/*
 * Base behaviour for a duplex jig that has two buckets. It gets its PowerConsumer in Start and
 * switches the engine and jig sounds once per power change. It can also drive two indicators from
 * the buckets' fill levels. Subclasses override FillBucket to take in material.
 */
using UnityEngine;

namespace GoldDigger
{
    public class WashplantDuplexJigBase : MonoBehaviour
    {
        public Bucket Bucket1;
        public Bucket Bucket2;
        public PowerConsumer Power;

        public Indicator Bucket1Indicator;
        public Indicator Bucket2Indicator;
        public bool SoundPlaying = false;

        public FMODUnity.StudioEventEmitter EngineSound;
        public FMODUnity.StudioEventEmitter DuplexJigSound;

        protected virtual void Start()
        {
            // Any Power set in the inspector is replaced by the component on this object. Update
            // needs it to exist.
            Power = GetComponent<PowerConsumer>();
        }

        protected virtual void Update()
        {
            // Nothing plays unless EngineSound is assigned. SoundPlaying makes Play and Stop fire
            // only when power changes, and DuplexJigSound is optional.
            if (EngineSound && Power.HavePower && !SoundPlaying)
            {
                EngineSound.SetParameter("Release", 0);
                EngineSound.Play();
                if (DuplexJigSound)
                {
                    DuplexJigSound.Play();
                }
                SoundPlaying = true;
            }
            else if (EngineSound && !Power.HavePower && SoundPlaying)
            {
                EngineSound.SetParameter("Release", 1);
                if (DuplexJigSound)
                {
                    DuplexJigSound.Stop();
                }
                SoundPlaying = false;
            }
        }

        /// <summary>
        /// Does nothing here, so incoming dirt, gold and magnetite are ignored unless a subclass
        /// overrides this.
        /// </summary>
        public virtual void FillBucket(float volumeDirt, float goldCount, float magnetiteCount)
        {
            
        }



        public virtual void IndicatorControl()
        {
            BucketIndicatorControl(Bucket1, Bucket1Indicator);
            BucketIndicatorControl(Bucket2, Bucket2Indicator);
        }

        protected virtual void BucketIndicatorControl(Bucket bucket, Indicator ind)
        {
            // An empty bucket slot shows gray. Otherwise the indicator shows green with the fill
            // fraction, for example 30 of 60 gives 0.5.
            if(bucket == null)
                ind.SetState(Indicator.State.Gray);
            else
            {
                ind.SetState(Indicator.State.Green);
                ind.SetPerc(bucket.CurrentVolume/bucket.MaxVolume);
            }
        }
    }
}
