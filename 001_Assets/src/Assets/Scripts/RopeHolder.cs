/*
 * Implements a holder socket that either forwards a rope drum to the drum's own attach, or takes a
 * holdable of matching type from the gravity gun. After a holdable attach it sets the toggle
 * shifter fast and switches it on. Detach slows the shifter and switches it off before the base
 * detach runs.
 */
using UnityEngine;

namespace GoldDigger
{
    public class RopeHolder : BlockHolder
    {
        #region VariablesAndProperties
        public GameObject RopeObjectConnectedLogic;
        public bool In;
        public ToggleShifter Shifter;
        #endregion

        #region Methods
        public override void AttachObject(GameObject obj)
        {
            if (ObjectInHolder != null)
                return;
            // An occupied holder silently refuses the attach, while one that can't operate refuses
            // with a five-second hint.
            if (!CanOperate)
            {
                Singleton<HUD>.Instance.ShowHint("CANT_CONNECT_MUST_FLAT", 5f, string.Empty);
                return;
            }
            var RopeTrommel = obj.GetComponent<RopeTrommel>();
            if (RopeTrommel)
            {
                // The drum runs its own animation and later attaches the rope's start plug to this
                // holder, so this branch returns before the shifter code.
                RopeTrommel.Attach(gameObject);
                return;
            }
            else
            {

                Holdable holdable = obj.GetComponent<Holdable>();
                if (holdable != null && ObjectInHolder == null && Type == obj.GetComponent<Holdable>().Type)
                {
                    // The gun drops the object first, and then both the holdable and the base
                    // holder record the attachment.
                    Singleton<GravityGun>.Instance.DropObject(false);
                    holdable.Attach(gameObject);
                    base.AttachObject(obj);
                }
                else
                {
                    return;
                }
            }
            // Attach sets speed 200 and detach sets speed 5, so the two moves run at different
            // rates, and Set is skipped when no shifter transform is assigned.
            Shifter.Speed = 200f;
            if (Shifter.ShifterTransform != null)
            {
                Shifter.Set(true, this);
            }


        }

        public override void DetachObject()
        {
            Shifter.Speed = 5f;
            if (Shifter.ShifterTransform != null)
            {
                Shifter.Set(false, this);
            }
            base.DetachObject();
        }
        #endregion

    }
}
