/*
 * A repair holder for trommel parts, which switches the holder's interactivity by whether the
 * attached part is destroyed. An intact part makes the holder non-usable, turns its trigger off
 * and screws it in with the crowbar. A destroyed part keeps the holder usable. On detach, a fresh
 * copy of HoldablePrefab is spawned at the held part's pose, given the part's lifetime, handed to
 * the gravity gun, and the part in the holder is deactivated.
 */
using BezierSplines;

namespace GoldDigger
{
    public class TrommelRepairHolder : RepairHolder
    {
        public CrowbarComponent CrowbarComponent;
        public CheckAndRepair CheckAndRepair;
        public override void Awake()
        {
            base.Awake();
        }

        public override void AttachObject(UnityEngine.GameObject obj)
        {
            // Hides the holder's own renderer and forwards the attach to ObjectInHolder before the
            // damage check.
            _myRenderer.enabled = false;
            ObjectInHolder.Attach(obj);
            if (obj.GetComponent<CheckAndRepair>()
                && !obj.GetComponent<CheckAndRepair>().IsDestroyed)
            {
                // An intact part moves the holder to the Default layer and turns off its trigger,
                // so it can no longer be used, and the crowbar then screws the part in.
                gameObject.layer = UnityEngine.LayerMask.NameToLayer("Default");
                MyTrigger.enabled = false;
                this.CrowbarComponent.Screw();
            }
            else
            {
                // A destroyed part puts back the Usable layer and the trigger, so the player can
                // take it out again; a part without CheckAndRepair falls through both branches and
                // changes neither.
                if (obj.GetComponent<CheckAndRepair>()
                && obj.GetComponent<CheckAndRepair>().IsDestroyed)
                {
                    gameObject.layer = UnityEngine.LayerMask.NameToLayer("Usable");
                    MyTrigger.enabled = true;
                }
                
            }
        }

        public override void DetachObject()
        {
            MyTrigger.enabled = true;
            gameObject.layer = UnityEngine.LayerMask.NameToLayer("Usable");
            // The player gets a new instance of HoldablePrefab, spawned at the held part's
            // position and rotation, rather than the part itself.
            var obj = UnityEngine.Object.Instantiate(HoldablePrefab, this.ObjectInHolder.transform.position, ObjectInHolder.transform.rotation) as UnityEngine.GameObject;
            var Collider = obj.GetComponent<UnityEngine.Collider>();
            // The copy's collider starts disabled.
            Collider.enabled = false;
            var check = obj.GetComponent<CheckAndRepair>();
            var objCheck = ObjectInHolder.GetComponent<CheckAndRepair>();
            // Carries the wear state over: the copy's lifetime is set from the held part's
            // CurrLifetime when both have CheckAndRepair.
            if (objCheck != null && check != null)
            {
                check.SetCurrLifetime(objCheck.CurrLifetime);
            }
            Singleton<GravityGun>.Instance.PickObject(obj);
            // Hides the part that stays in the holder, so only the copy handed to the gravity gun
            // is visible.
            this.GetComponentInChildren<CheckAndRepair>().gameObject.SetActive(false);
        }

    }
}
