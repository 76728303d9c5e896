/*
 * A rope holder mounted on a washplant's ShovelHoldable. AttachObject refuses while any water or
 * electric hose holder on the parent ShovelHoldable is still occupied. After a hook attaches, it
 * waits one second, then makes the washplant body non-kinematic and hides its hose holders.
 * DetachObject re-seats the washplant in its own holder once no rope is left on it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SaveSystem;

namespace GoldDigger
{
    public class ShovelRopeHolderWashplant : ShovelRopeHolder
    {
        /// <summary>
        /// Cached in Start only when a parent Rigidbody exists; otherwise it stays null and
        /// DisableKinematic does nothing.
        /// </summary>
        public ShovelHoldable ObjectHoldable;

        protected override void Start()
        {
            base.Start();
            if (GetComponentInParent<Rigidbody>())
            {
                ObjectHoldable = GetComponentInParent<ShovelHoldable>();
            }
        }

        public override void AttachObject(GameObject obj)
        {
            if (GetComponentInParent<ShovelHoldable>() 
                && GetComponentInParent<ShovelHoldable>().MyWaterElectricHolders.Count > 0)
            {
                // Any hose holder that is not empty blocks the attach, and a hint tells the player
                // to remove the hose first.
                foreach (var hose in GetComponentInParent<ShovelHoldable>().MyWaterElectricHolders)
                {
                    if (!hose.IsEmpty())
                    {
                        Singleton<HUD>.Instance.ShowHint("HINT_REMOVE_HOSE_BEFORE_DETACH", 5f, string.Empty);
                        return;
                    }
                }
            }
            base.AttachObject(obj);
            // Started after every base attach that got this far, even one the base refused; the
            // HaveRopeAtached check inside the coroutine decides whether anything happens.
            StartCoroutine(DisableKinematic());
        }
        IEnumerator DisableKinematic()
        {
            // The one-second wait comes before the check, so the rope state is read after the
            // attach has settled.
            yield return new WaitForSeconds(1f);
            if (ObjectHoldable && ObjectHoldable.HaveRopeAtached())
            {
                // Once a rope holds the washplant, its body is handed to physics and its hose
                // holders are deactivated, so nothing can be plugged in.
                ObjectHoldable.MyRigidbody.isKinematic = false;
                foreach (var holder in ObjectHoldable.MyWaterElectricHolders)
                {
                    holder.gameObject.SetActive(false);
                }
            }
        }
        public override void DetachObject()
        {
            base.DetachObject();
            // Requires the washplant to have a holder with an object in it and no rope still
            // attached before re-seating it.
            if (GetComponentInParent<ShovelHoldable>() && GetComponentInParent<ShovelHoldable>().MyHolder
                && GetComponentInParent<ShovelHoldable>().MyHolder.ObjectInHolder
                && !GetComponentInParent<ShovelHoldable>().HaveRopeAtached())
            {
                // Re-attaches on both sides: the holder takes the washplant, and then the
                // washplant attaches to that holder's object.
                GetComponentInParent<ShovelHoldable>().MyHolder.AtachObject(GetComponentInParent<ShovelHoldable>().gameObject);
                GetComponentInParent<ShovelHoldable>().Attach(GetComponentInParent<ShovelHoldable>().MyHolder.gameObject);
            }
        }
    }
}
