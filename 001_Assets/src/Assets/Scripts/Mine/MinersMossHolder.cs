/*
 * Keeps a moss's gold, ground and capacity values when it moves between hand and sluice slot.
 * Attaching copies them from the incoming object onto the moss in the holder. Detaching copies
 * them onto a new instance given to the gravity gun.
 */
using GoldDigger;
using UnityEngine;

namespace GoldDigger
{

    public class MinersMossHolder : RepairHolder
    {

        public override void AttachObject(GameObject obj)
        {
            if (DeactivateTrigger)
            {
                MyTrigger.enabled = false;
            }
            gameObject.layer = LayerMask.NameToLayer("Default");
            ExecuteOnAttach();
            ObjectInHolder.GetComponent<MinersMoss>().AttachInSluice(obj);
            PlayAttachSound();
            // Copied after AttachInSluice, and skipped if either side lacks a MinersMoss.
            var mossOr = obj.GetComponent<MinersMoss>();
            var mossDest = ObjectInHolder.GetComponent<MinersMoss>();
            if (mossDest != null && mossOr != null)
            {
                mossDest.GoldVolume = mossOr.GoldVolume;
                mossDest.GroundVolume = mossOr.GroundVolume;
                mossDest.MaxGroundVolume = mossOr.MaxGroundVolume;
            }
        }

        public override void DetachObject()
        {
            if (DeactivateTrigger)
            {
                MyTrigger.enabled = false;
            }
            gameObject.layer = LayerMask.NameToLayer("Usable");
            // The new object starts with its collider off and goes straight to GravityGun.
            var obj = Instantiate(HoldablePrefab, ObjectInHolder.transform.position, ObjectInHolder.transform.rotation);
            var collider = obj.GetComponent<Collider>();
            collider.enabled = false;
            var mossDest = obj.GetComponent<MinersMoss>();
            var mossOr = ObjectInHolder.GetComponent<MinersMoss>();
            if (mossDest != null && mossOr != null)
            {
                mossDest.GoldVolume = mossOr.GoldVolume;
                mossDest.GroundVolume = mossOr.GroundVolume;
                mossDest.MaxGroundVolume = mossOr.MaxGroundVolume;
            }
            GravityGun.Instance.PickObject(obj);
            PlayDetachSound();
        }
    }
}
