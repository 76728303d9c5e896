/*
 * Base behaviour for a shaker. Start gets the power and water consumers from the same object, and
 * every Update refreshes their indicators. Subclasses must call base.Start before they use Power
 * or Water.
 */
using UnityEngine;

namespace GoldDigger
{
    public class WashplantShakerBase : MonoBehaviour
    {
        public PowerConsumer Power;
        public WaterConsumer Water;

        public virtual void Start()
        {
            Power = GetComponent<PowerConsumer>();
            Water = GetComponent<WaterConsumer>();
        }

        protected virtual void Update()
        {
            // If either component is missing on the object, this throws every frame.
            Water.UpdateIndicator();
            Power.UpdateIndicator();
        }
    }
}
