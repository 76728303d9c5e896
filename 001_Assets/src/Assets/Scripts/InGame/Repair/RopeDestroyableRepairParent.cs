/*
 * Ties a breakable rope to its screw ends. DetachObject hides the rope, spawns a holdable copy at
 * SpawnPosition that carries over the old item's lifetime, unscrews every end and hands the new
 * item to the gravity gun. CheckRope reports whether every end has its joint again and, if so,
 * shows the rope and clears its break flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
    public class RopeDestroyableRepairParent : MonoBehaviour
    {
        public RopeDestroyable Rope;
        public GameObject ObjectInHolder;
        public GameObject HoldablePrefab;
        public List<RopeWrenchScrewComponent> MyScrews;
        public Transform SpawnPosition;
	    public bool SleepRopeAfterDetach = true;

        public void DetachObject()
	    {
		    Rope.gameObject.SetActive(false);
		    GameObject newholdable = Instantiate(HoldablePrefab, SpawnPosition.transform.position,
			    SpawnPosition.transform.rotation);
		    var newcheck = newholdable.GetComponentInChildren<CheckAndRepair>();
		    var oldcheck = ObjectInHolder.GetComponent<CheckAndRepair>();
		    if (oldcheck != null && (newcheck != null))
		    {
			    // Copying CurrLifetime means the spawned item keeps the wear of the one in the
			    // holder.
			    newcheck.SetCurrLifetime(oldcheck.CurrLifetime);
		    }

		    foreach (var screwend in MyScrews)
		    {
			    screwend.ForceUnscrew();
			    screwend.RopeHolder.DetachObject();
		    }

		    // HoldablePrefab must contain a CheckAndRepair, since newcheck is used here without a
		    // null check.
		    Singleton<GravityGun>.Instance.PickObject(newcheck.gameObject);
	    }

	    public bool CheckRope()
	    {
		    // The rope comes back only when every screw end has a joint again; an empty MyScrews
		    // list passes at once.
		    foreach (var screwend in MyScrews)
		    {
			    if (screwend.Joint == null)
				    return false;
		    }

		    Rope.gameObject.SetActive(true);
		    Rope.isBreak = false;

		    return true;
	    }
    }
}
