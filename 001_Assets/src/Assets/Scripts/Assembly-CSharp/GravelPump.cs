/*
 * A powered jig that animates an engine-and-swing linkage and feeds material into a single bucket.
 * Update refreshes the bucket indicator each frame and moves the linkage only while there is
 * power. Start records the rest positions of the linkage ends, and MoveMachineEngine uses them to
 * aim the connecting rods as the swing rocks.
 */
using UnityEngine;

namespace GoldDigger
{
    public class GravelPump : WashplantDuplexJigBase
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

        public float CurrentAngle;

        public float MaxRotation = 30f;

        public float RotationEngineSpeed = 1f;

        private Vector3 EnginePart2EndStart;

        private Vector3 EnginePart1EndStart;

        private Vector3 SwingRightSideStart;

        protected override void Start()
        {
            base.Start();
            // These rest positions must be captured before the first MoveMachineEngine call. The
            // rod aiming measures how far the swing has moved from them.
            EnginePart2EndStart = EnginePart2End.position;
            EnginePart1EndStart = EnginePart1End.position;
            SwingRightSideStart = SwingRightSide.position;
        }

        protected override void Update()
        {
            base.Update();
            IndicatorControl();
            if (Power.HavePower)
            {
                MoveMachineEngine();
            }
        }

        public override void FillBucket(float volumeDirt, float goldCount, float magnetiteCount)
        {
            // Material is only accepted with power and an assigned Bucket1. Dirt is halved but
            // gold passes in full, and half of the magnetite amount goes in as magnetite ground.
            if (Power.HavePower && Bucket1 != null)
            {
                Bucket1.FillBucket(volumeDirt * 0.5f, goldCount, Bucket.MaterialInBucketType.Ground);
                Bucket1.FillBucket(magnetiteCount * 0.5f, 0f, Bucket.MaterialInBucketType.GroundWithMagnetite);
            }
        }

        public void MoveMachineEngine()
        {

            EngineWheel.Rotate(Time.deltaTime * RotationEngineSpeed, 0f, 0f);

            CurrentAngle += Time.deltaTime * RotationEngineSpeed % 360f;

            // PingPong maps the growing angle to a triangle wave from 0 to 180. Dividing, shifting
            // and scaling turns it into a range from -MaxRotation to +MaxRotation. With
            // MaxRotation 30, an angle of 45 gives 0.25, then -0.25 after the shift, then -15
            // degrees. An angle of 270 ping-pongs to 90 and gives 0 degrees.
            var right180Rot = (Mathf.PingPong(CurrentAngle, 180f) / 180f - 0.5f) * 2f * MaxRotation;

            Swing.localRotation = Quaternion.Euler(right180Rot, 0f, 0f);
            EnginePart1.position = WheelEngineJoint.position;
            // Rod 1 aims at its end's rest point, moved by the swing's displacement since Start.
            // The extra 90 degree turn about x lines the rod's length up with the look direction.
            EnginePart1.LookAt(EnginePart1EndStart + (SwingRightSide.position - SwingRightSideStart));
            EnginePart1.Rotate(Vector3.right * 90f);
            EnginePart2.position = EnginePart1End.position;
            EnginePart2.LookAt(SwingRightSide);
            // Keeps only the x component of the rod's local rotation, so it pivots in one plane.
            EnginePart2.localRotation = Quaternion.Euler(EnginePart2.localRotation.eulerAngles.x, 0f, 0f);

            // The pumps tilt opposite to the swing by the same angle.
            Pump1.localRotation = Quaternion.Euler(-right180Rot, 0f, 0f);
            Pump2.localRotation = Quaternion.Euler(-right180Rot, 0f, 0f);
        }

        public override void IndicatorControl()
        {
            BucketIndicatorControl(Bucket1, Bucket1Indicator);
        }
    }
}
