/*
 * Switches a fuel pistol between a static fixed model and a physical rope with a loose pistol, and
 * keeps the rope mesh outline in step with what the player does to the pistol. Awake hooks the
 * pistol's callbacks: detaching or picking it outlines the rope, and dropping it clears the
 * outline. Attaching it back to its own holder returns to the fixed model. TakeFuelPistol does the
 * reverse: it activates the physical parts, empties the holder, hands the pistol to the gravity
 * gun and reports a mission event.
 */
namespace GoldDigger
{
    using System;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class Fuel_Rope : MonoBehaviour
    {
        public Holdable Pistol;
        public Holder PistolHolder;
        public OutlineData RopeMesh;
        public GameObject FixedObject;
        public GameObject PhysicObject;

        private void Awake()
        {
            if (this.Pistol)
            {
                // Each assignment replaces any delegate already stored on the pistol rather than
                // adding to it.
                this.Pistol.OnAttach = new Action(this.PistolAttach);
                this.Pistol.OnDetach = new Action(this.SetOutline);
                this.Pistol.OnPickedEv = new Action(this.SetOutline);
                this.Pistol.OnDropped = new Action(this.ClearOutline);
            }
        }

        private void ClearOutline()
        {
            if (this.RopeMesh)
            {
                this.RopeMesh.ClearOutline();
            }
        }

        public void EnableFuelPistol()
        {
            this.FixedObject.SetActive(false);
            this.PistolHolder.gameObject.SetActive(true);
            this.PhysicObject.SetActive(true);
            // Frees whatever the holder still holds, so the pistol can move once the physical rope
            // is shown.
            if (!this.PistolHolder.IsEmpty())
            {
                this.PistolHolder.DetachObject();
            }
        }

        public void PistolAttach()
        {
            // Only an attach to this rope's own holder restores the fixed model; an attach to any
            // other holder still clears the outline and raises the event.
            if (this.Pistol.MyHolder == this.PistolHolder)
            {
                this.FixedObject.SetActive(true);
                this.PistolHolder.gameObject.SetActive(false);
                this.PhysicObject.SetActive(false);
            }
            this.ClearOutline();
            Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.FuelPistolAttachedToFuelTank, null, null, new object[0]);
        }

        /// <summary>
        /// Same swap as PistolAttach but with no holder check; it also needs an OutlineData
        /// component on FixedObject.
        /// </summary>
        public void PistolAttachForce()
        {
            this.FixedObject.SetActive(true);
            this.PistolHolder.gameObject.SetActive(false);
            this.PhysicObject.SetActive(false);
            this.ClearOutline();
            Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.FuelPistolAttachedToFuelTank, null, null, new object[0]);
            this.FixedObject.GetComponent<OutlineData>().ClearOutline();
        }

        private void SetOutline()
        {
            if (this.RopeMesh)
            {
                this.RopeMesh.Outline();
            }
        }

        private void TakeFuelPistol()
        {
            this.FixedObject.SetActive(false);
            this.PistolHolder.gameObject.SetActive(true);
            this.PhysicObject.SetActive(true);
            if (!this.PistolHolder.IsEmpty())
            {
                this.PistolHolder.DetachObject();
            }
            // The pistol is handed to the gravity gun only after the holder has been emptied.
            Singleton<GravityGun>.Instance.PickObject(this.Pistol.gameObject);
            Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.FuelPistolPicked, null, null, new object[0]);
        }

        private enum ERopeState
        {
            ATTACHED,
            ONE_ATTACHED,
            FIXED
        }
    }
}
