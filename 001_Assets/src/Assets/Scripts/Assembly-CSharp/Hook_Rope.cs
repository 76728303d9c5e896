/*
 * Turns a two-hook rope between one fixed holdable object and a physical rope whose hooks move on
 * their own. Attaching the fixed holdable expands it: both hooks jump to its position, the upper
 * hook takes over its holder, and the lower hook goes to the gravity gun. Picking a hook while
 * neither hook is attached collapses the rope back into the fixed object, which the gravity gun
 * then holds. If a hook is still attached, the rope stays physical and is outlined. Serialize
 * stores which form is active and, for the physical form, the transforms of its first two
 * children.
 */
namespace GoldDigger
{
    using SaveSystem;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class Hook_Rope : MonoBehaviour, ISerializableComponent
    {
        public ShovelRopeHoldable Hook_Up;
        public ShovelRopeHoldable Hook_Down;
        public OutlineData RopeMesh;
        public CleanHoldable FixedHoldable;
        public GameObject FixedObject;
        public GameObject PhysicObject;

        private void Awake()
        {
            if (this.Hook_Up)
            {
                // Attach and drop both clear the outline, while detach and pick both go through
                // OnHookPicked for the hook concerned.
                this.Hook_Up.OnAttach = new Action(this.HookDroped);
                this.Hook_Up.OnDetach = new Action(this.OnHookUpPicked);
                this.Hook_Up.OnPickedEv = new Action(this.OnHookUpPicked);
                this.Hook_Up.OnDropped = new Action(this.HookDroped);
            }
            if (this.Hook_Down)
            {
                this.Hook_Down.OnAttach = new Action(this.HookDroped);
                this.Hook_Down.OnDetach = new Action(this.OnHookDownPicked);
                this.Hook_Down.OnPickedEv = new Action(this.OnHookDownPicked);
                this.Hook_Down.OnDropped = new Action(this.HookDroped);
            }
            if (this.FixedHoldable)
            {
                this.FixedHoldable.OnAttach = new Action(this.OnAttachFixed);
            }
        }

        private void HookDroped()
        {
            if (this.RopeMesh)
            {
                this.RopeMesh.ClearOutline();
            }
        }

        private void OnAttachFixed()
        {
            this.Hook_Up.transform.position = this.FixedObject.transform.position;
            this.Hook_Down.transform.position = this.FixedObject.transform.position;
            this.FixedObject.SetActive(false);
            this.PhysicObject.SetActive(true);
            // The holder is read before Detach so that the upper hook can be attached to the same
            // object the fixed holdable was on.
            GameObject obj2 = this.FixedHoldable.MyHolder.gameObject;
            this.FixedHoldable.Detach();
            this.Hook_Up.Attach(obj2);
            // The lower hook is handed to the player, so the rope stretches from the holder to the
            // gravity gun.
            Singleton<GravityGun>.Instance.PickObject(this.Hook_Down.gameObject);
        }

        private void OnHookDownPicked()
        {
            this.OnHookPicked(this.Hook_Down);
        }

        private void OnHookPicked(ShovelRopeHoldable hook)
        {
            // Neither hook is attached, so the rope collapses. The fixed object is placed where
            // the picked hook is, the held hook is dropped before the physical rope is hidden, and
            // the gravity gun then takes the fixed holdable.
            if (!this.Hook_Up.IsAttached() && !this.Hook_Down.IsAttached())
            {
                this.FixedObject.transform.position = hook.transform.position;
                Singleton<GravityGun>.Instance.DropObject(false);
                this.PhysicObject.SetActive(false);
                this.FixedObject.SetActive(true);
                Singleton<GravityGun>.Instance.PickObject(this.FixedHoldable.gameObject);
            }
            else if (this.Hook_Up.IsAttached() || this.Hook_Down.IsAttached())
            {
                // At least one hook is still attached, so the rope stays physical and is outlined.
                this.SetOutlined();
            }
        }

        private void OnHookUpPicked()
        {
            this.OnHookPicked(this.Hook_Up);
        }

        private void RopeChangeState()
        {
            if (!this.Hook_Up.IsAttached() && !this.Hook_Down.IsAttached())
            {
            }
        }

        public List<XmlKey> Serialize()
        {
            List<XmlKey> list = new List<XmlKey>();
            list.Add(new XmlKey("FixedObjectActive", this.FixedObject.activeSelf));
            list.Add(new XmlKey("PhysicObjectActive", this.PhysicObject.activeSelf));
            // Hook transforms are written only for the physical form. Child 0 is saved as "down"
            // and child 1 as "up", so PhysicObject needs at least two children when it is active.
            if (this.PhysicObject.activeSelf)
            {
                Transform child = this.PhysicObject.transform.GetChild(0);
                Transform t = this.PhysicObject.transform.GetChild(1);
                list.Add(new XmlKey("down", new XmlTransform(child)));
                list.Add(new XmlKey("up", new XmlTransform(t)));
            }
            return list;
        }

        public void AfterDeserialize()
        {
        }

        private void SetOutlined()
        {
            if (this.RopeMesh)
            {
                this.RopeMesh.Outline();
            }
        }

        /// <summary>
        /// Places the fixed object where the lower hook is, then shows it in place of the physical
        /// rope.
        /// </summary>
        private void ShowFixed()
        {
            this.FixedObject.transform.position = this.Hook_Down.transform.position;
            this.FixedObject.SetActive(true);
            this.PhysicObject.SetActive(false);
        }

        private enum ERopeState
        {
            ATTACHED,
            ONE_ATTACHED,
            FIXED
        }
    }
}
