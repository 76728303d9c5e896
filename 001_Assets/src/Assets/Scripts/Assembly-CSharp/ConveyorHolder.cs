/*
 * Once a second, re-links whatever sits in the elevator holder to whatever sits in the belt
 * holder. The elevator's ConveyorElevator gets the belt's ConveyorGround. If the belt holder is
 * empty, the link is cleared, so removing the belt unlinks the elevator within about a second.
 * Enabling starts the loop and disabling stops it.
 */
using System.Collections;
using UnityEngine;

namespace GoldDigger
{
    public class ConveyorHolder : MonoBehaviour
    {
        public ShovelObjectsHolder ConveyorBelt;

        public ShovelObjectsHolder ConveyorElevator;

        public void OnEnable()
        {
            base.StartCoroutine(UpdateHolders());
        }

        public void OnDisable()
        {
            base.StopAllCoroutines();
        }

        public IEnumerator UpdateHolders()
        {
            for (; ; )
            {
                yield return new WaitForSeconds(1f);
                // Both holders must be occupied to link. With only the elevator present the link
                // is cleared. With no elevator nothing is touched.
                if (ConveyorBelt.ObjectInHolder != null && ConveyorElevator.ObjectInHolder != null)
                {
                    ConveyorElevator.ObjectInHolder.GetComponent<ConveyorElevator>().MyConveyorGround =
                        ConveyorBelt.ObjectInHolder.GetComponent<ConveyorGround>();
                }
                else if (ConveyorElevator.ObjectInHolder != null)
                {
                    ConveyorElevator.ObjectInHolder.GetComponent<ConveyorElevator>().MyConveyorGround = null;
                }
            }
        }
    }
}
