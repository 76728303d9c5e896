/*
 * Moves UpPoint between its own starting local position and DownPoint's as a level gauge: perc 1
 * leaves it at the start, 0 puts it at DownPoint, 0.25 three quarters of the way down. Red state
 * empties the gauge; other states change nothing.
 */
using UnityEngine;

namespace GoldDigger
{
    public class JerryIndicator : Indicator
    {
        public Transform UpPoint;
        public Transform DownPoint;
        public Vector3 StartUpLocalPos;
        public Vector3 EndLocalPos;

        public override void Awake()
        {
            StartUpLocalPos = UpPoint.localPosition;
            EndLocalPos = DownPoint.localPosition;
        }

        public override void SetPerc(float perc)
        {
            UpPoint.transform.localPosition = Vector3.Lerp(StartUpLocalPos, EndLocalPos, 1 - perc);
        }

        public override void SetState(State state)
        {
            if (state == State.Red)
            {
                SetPerc(0);
            }
        }
    }
}
