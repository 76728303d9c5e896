/*
 * Drives a powered duplex jig. Start caches the world start positions of the linkage end points,
 * and Update, while power is on, swings a rocker through MoveMachineEngine and poses the rods and
 * pumps to follow it. Sound and particles switch only when power changes, tracked by SoundPlaying.
 * FillBucket splits incoming dirt, magnetite and gold between the two buckets.
 */
using System;
using UnityEngine;

namespace GoldDigger
{

    public class WashPlantDuplex : WashplantDuplexJigBase
    {
        [Header("ENGINE MOVE")]
        public Transform Swing;

        public Transform EngineWheel;
        public Transform EnginePart1;
        public Transform EnginePart2;
        public Transform Pump1;
        public Transform Pump2;
        public Transform WheelEngineJoint;

        public Transform EnginePart2End;
        public Transform EnginePart1End;
        public Transform SwingRightSide;

        public float CurrwentAngle;

        public float MaxRotation = 30f;

        public float RotationEngineSpeed = 1f;

        public GameObject Particles;
        private Vector3 EnginePart2EndStart;
        private Vector3 EnginePart1EndStart;
        private Vector3 SwingRightSideStart;

        protected override void Start()
        {
            // The cached world positions are the reference that MoveMachineEngine measures the
            // swing's displacement from.
            base.Start();
            EnginePart2EndStart = EnginePart2End.position;
            EnginePart1EndStart = EnginePart1End.position;
            SwingRightSideStart = SwingRightSide.position;
        }

        protected override void Update()
        {
            if (Power.HavePower)
            {
                MoveMachineEngine();
            }
            IndicatorControl();
            // SoundPlaying makes each branch fire once per change of power, not every frame.
            if (Power.HavePower && !SoundPlaying)
            {
                this.EngineSound.SetParameter("Release", 0f);
                this.EngineSound.Play();
                this.DuplexJigSound.Play();
                this.SoundPlaying = true;
                this.Particles.SetActive(true);
            }
            else if (!Power.HavePower && SoundPlaying)
            {
                this.EngineSound.SetParameter("Release", 1f);
                this.DuplexJigSound.Stop();
                this.SoundPlaying = false;
                this.Particles.SetActive(false);
            }
        }

        public void MoveMachineEngine() 
        {
            EngineWheel.Rotate(Time.deltaTime * RotationEngineSpeed, 0f, 0f);
            // Only the increment is wrapped, so CurrwentAngle keeps growing; PingPong still folds
            // any value into 0..180.
            CurrwentAngle += (Time.deltaTime * RotationEngineSpeed) % 360f;
            // Maps the phase to -MaxRotation..MaxRotation. CurrwentAngle 45 gives (45/180 - 0.5) *
            // 2 * 30 = -15, and 180 gives 30. 270 folds to 90, giving 0.
            var angle = (Mathf.PingPong(CurrwentAngle, 180f) / 180f - 0.5f) * 2f * MaxRotation;

            Swing.localRotation = Quaternion.Euler(angle, 0, 0);
            EnginePart1.position = WheelEngineJoint.position;
            // The rod is aimed at its start end point shifted by how far SwingRightSide has moved
            // since Start, then turned a further 90 degrees about its x axis.
            EnginePart1.LookAt(EnginePart1EndStart + (SwingRightSide.position - SwingRightSideStart));
            EnginePart1.Rotate(Vector3.right * 90);

            // EnginePart2 is chained on only after EnginePart1 has been updated this frame.
            EnginePart2.position = EnginePart1End.position;
            EnginePart2.LookAt(SwingRightSide);

            // Keeps only the local x component of the LookAt result, so the rod pivots in one
            // plane while the pumps counter-rotate by the swing angle.
            EnginePart2.localRotation = Quaternion.Euler(EnginePart2.localRotation.eulerAngles.x, 0, 0);

            Pump1.localRotation = Quaternion.Euler(-angle, 0, 0);
            Pump2.localRotation = Quaternion.Euler(-angle, 0, 0);
        }

        public override void FillBucket(float volumeDirt, float goldCount, float magnetiteCount)
        {
            // Nothing is delivered while unpowered. Gold goes roughly half to each bucket: for
            // goldCount 10, bucket 1 draws from 4.75..5.25, say 5.1, and bucket 2 gets the
            // remaining 4.9, so the total is kept.
            if (Power.HavePower)
            {
                float bucket_1_goldCount = goldCount * 0.5f;

                float averageGoldCount = UnityEngine.Random.Range(bucket_1_goldCount - bucket_1_goldCount * 0.05f, bucket_1_goldCount + bucket_1_goldCount * 0.05f);
                float bucket_1_goldCountFinal = averageGoldCount;

                float bucket_2_goldCountFinal = goldCount - averageGoldCount;

                // Dirt and magnetite are halved per bucket; a missing bucket's share is not passed
                // to the other.
                if (Bucket1 != null)
                {
                    Bucket1.FillBucket(volumeDirt * 0.5f, bucket_1_goldCountFinal, Bucket.MaterialInBucketType.Ground);
                    Bucket1.FillBucket(magnetiteCount * 0.5f, 0, Bucket.MaterialInBucketType.GroundWithMagnetite);
                }
                if (Bucket2 != null)
                {
                    Bucket2.FillBucket(volumeDirt * 0.5f, bucket_2_goldCountFinal, Bucket.MaterialInBucketType.Ground);
                    Bucket2.FillBucket(magnetiteCount * 0.5f, 0, Bucket.MaterialInBucketType.GroundWithMagnetite);
                }
            }
        }
    }
}
