/*
 * Holdable variant that records its holder and raises events and sounds, without moving the
 * object, adding a joint or checking holder type. Detach assumes a holder is set and tells it to
 * release.
 */
using UnityEngine;

namespace GoldDigger
{
    public class CleanHoldable : Holdable
    {
        
        public override void Attach(GameObject obj)
        {
            // No type or already-attached check is made, so any holder is accepted.
            MyHolder = obj.GetComponent<Holder>();

            if (OnAttach != null)
                OnAttach();

            if (OnSoundEmiter)
                OnSoundEmiter.Play();

        }

        public override void Detach()
        {
            // MyHolder must be non-null here, since it is dereferenced without a check.
            MyHolder.DetachObject();
            MyHolder = null;

            if (OnDetach != null)
                OnDetach();

            if (OffSoundEmiter)
                OffSoundEmiter.Play();
        }

        public override void Picked()
        {
            IsPicked = true;
            if (OnPickedEv != null)
                OnPickedEv();
        }

        public override void Droped()
        {
            IsPicked = false;
            if (OnDropped != null)
                OnDropped();
        }

    }
}
