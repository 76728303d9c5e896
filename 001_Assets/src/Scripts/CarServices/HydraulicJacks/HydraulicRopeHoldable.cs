/*
 * Holdable subclass whose constructor and four overrides only forward to the base Holdable, so
 * picking, dropping, attaching and detaching behave exactly as they do in Holdable.
 */
using UnityEngine;
namespace GoldDigger
{
    public class HydraulicRopeHoldable : Holdable
    {
        public HydraulicRopeHoldable()
        {
        }

        public override void Picked()
        {
            base.Picked();
        }

        public override void Droped()
        {
            base.Droped();
        }

        public override void Attach(GameObject obj)
        {
            base.Attach(obj);
        }

        public override void Detach()
        {
            base.Detach();
        }
    }
}
