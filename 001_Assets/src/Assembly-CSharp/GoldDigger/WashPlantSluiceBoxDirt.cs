/*
 * Tracks how full a sluice box is with dirt, and how much gold it has collected, and raises a dirt
 * plane to match.
 */
using UnityEngine;

namespace GoldDigger
{
   public class WashPlantSluiceBoxDirt : MonoBehaviour
    {
        public Transform DirtPlane;
        public float CurrentFill;
        public float MaxFill=15;
        public float GoldCount;

	    void Update () {
	    
	    }


        public void FillBox(float dirtCount, float goldCount)
        {
            // When a load would overflow, only the part that fits is added. For example, with a
            // fill of 12, a maximum of 15 and 5 dirt, 0.6 of it fits, so 10 gold adds 6. A box
            // that is already full accepts nothing.
            if (CurrentFill + dirtCount > MaxFill && CurrentFill < MaxFill)
            {
                var reverse = (MaxFill - CurrentFill) / dirtCount;
                CurrentFill = MaxFill;
                GoldCount += goldCount * reverse;
                
            }
            else if (CurrentFill < MaxFill)
            {
                CurrentFill += dirtCount;
                GoldCount += goldCount;
            }
            
            SetDirtLevel();
        }

        private void SetDirtLevel()
        {
            var perc = CurrentFill / MaxFill;
            // The plane moves from -0.1 when empty to 0 when full. Lerp clamps the fraction, so
            // for example a fill of 7.5 out of 15 gives -0.05.
            var pos = Mathf.Lerp(-0.1f, 0, perc);
            DirtPlane.localPosition = new Vector3(DirtPlane.localPosition.x, pos, DirtPlane.localPosition.z);
        }
    }
}
