/*
 * Base for machine dashboards. Init and UpdateOrbit are empty virtual hooks that the orbit types
 * for each machine override to bind to and draw a MachineController.
 */
namespace GoldDigger
{
    using UnityEngine;
    public class MachineOrbit : MonoBehaviour
    {
        public MachineOrbit()
        {
        }
        public virtual void UpdateOrbit(MachineController myController)
        {
        }
        public virtual void Init(MachineController myController)
        {
        }
    }
}
