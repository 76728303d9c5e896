/*
 * A holder that accepts rope hooks, with a distance rule for attaching. On a ShovelRopeHoldable,
 * AttachObject first runs CanAttach. It then requires an empty holder and a matching holder type,
 * drops the object from the gravity gun, and passes it to the base Holder. For a ShovelRope type,
 * it also raises a mission event. MyAnchor and TrackAnchor are read by ShovelRopeHoldable to place
 * its joint, and it may call Awake on this holder directly to fill MyRigidbody.
 */
using GoldDigger.Eventing;
using SaveSystem;
using UnityEngine;
using WPM;

namespace GoldDigger
{
	public class ShovelRopeHolder : Holder
	{
		/// <summary>
		/// World point that an attached hook's joint pins to.
		/// </summary>
		public Transform MyAnchor;
        /// <summary>
        /// When set, an attached ShovelRopeHoldable keeps moving its joint target to follow
        /// MyAnchor.
        /// </summary>
        public bool TrackAnchor;

        public Transform FixedPosition;

		public override void Awake()
		{
			// Keeps a rigidbody assigned in the inspector; otherwise it takes the nearest one on
			// this object or its parents.
			if (MyRigidbody == null)
			{
				MyRigidbody = this.gameObject.GetComponentInParent<Rigidbody>();
			}

			base.Awake();

			// Set after base.Awake, so these event paths replace anything base.Awake assigns.
			this.AttachSoundEvent = "event:/LineAttach";
			this.DetachSoundEvent = "event:/LineDetach";
		}

		public override void AttachObject(GameObject obj)
		{
			Holdable holdable = obj.GetComponent<Holdable>();
            ShovelRopeHoldable shovelRopeHoldable = holdable as ShovelRopeHoldable;
            // Only ShovelRopeHoldable hooks go through the distance check; other holdables skip
            // straight to the type check below.
            if (shovelRopeHoldable && !CanAttach(shovelRopeHoldable))
            {
                Singleton<HUD>.Instance.ShowHint("HINT_CANT_ATTACH_ROPE", 5f, string.Empty);
                return;
            }
            // Attaches only when the holder is empty and the holdable's Type equals this holder's
            // Type; a failed check leaves everything unchanged and shows no hint.
            if ((holdable != null) && (this.ObjectInHolder == null) && (this.Type == (obj.GetComponent<Holdable>().Type)))
            {
				Singleton<GravityGun>.Instance.DropObject(false);
				base.AttachObject(obj);

				if(this.Type == Holder.HolderType.ShovelRope)
				{
					Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.ShovelRopeAttached, null, null, new object[] { });
				}

            }
		}

	    private bool CanAttach(ShovelRopeHoldable hook)
	    {
	        // Before a checkpoint has loaded, every hook is allowed.
	        if (!(SaveSystem.Singleton<CheckPointManagerBase>.Instance as CheckpointManager).IsLoaded())
	        {
	            return true;
	        }

            // Finds the opposite end of the same rope: Hook_Down, unless that is this hook, in
            // which case Hook_Up.
            Hook_Rope hookRope = hook.GetComponentInParent<Hook_Rope>();
	        ShovelRopeHoldable otherHook = hookRope.Hook_Down;
	        if (otherHook == hook)
	        {
	            otherHook = hookRope.Hook_Up;
	        }
	            
            ConfigurableJoint hookJoint = hook.GetComponent<ConfigurableJoint>();
	        float hookDistance = 0;
	        float otherHookDistance = 0;
	        // A hook without a joint contributes a limit of 0.
	        if (hookJoint)
	        {
	            hookDistance = hookJoint.linearLimit.limit;
	        }

            ConfigurableJoint otherJoint = otherHook.GetComponent<ConfigurableJoint>();
	        if (otherJoint)
	        {
	            otherHookDistance = otherJoint.linearLimit.limit;
	        }

	        // The larger joint limit of the two hooks sets the reach. For example, limits of 5 and
	        // 8 with the other hook 6 away gives 6 < 8, so the attach is allowed; at 9 away it is
	        // refused. If neither hook has a joint, the reach is 0 and the attach is always
	        // refused.
	        float maxDistance = Mathf.Max(hookDistance, otherHookDistance);
	        float currentDistance = (transform.position - otherHook.transform.position).magnitude;
	        return currentDistance < maxDistance;
	    }

	    public override void DetachObject()
		{
			base.DetachObject();
		}



    }
}
