/*
 * Pushes dirt bodies along a shaker track while the machine has both power and water. A
 * ContactForwarder trigger adds and removes dirt rigidbodies in DirtList. FixedUpdate applies the
 * push to each listed body. Update mirrors the power state into the track animator, the rock sound
 * and the particles, and shows the VFX objects only while water flows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
    public class DeRocker : WashplantShakerBase
    {
        public Animator TrackAnimator;

        public ContactForwarder DirtTrigger;

        public List<Rigidbody> DirtList = new List<Rigidbody>();

        public Vector3 Force;

        public List<GameObject> VFX = new List<GameObject>();

        public FMODUnity.StudioEventEmitter RockSound;

        public ParticleSystem ParticlesRubby;

        public override void Start()
        {
            base.Start();
            // Subscribes here in Start, after base.Start, so the lists only begin filling once the
            // base machine is set up.
            DirtTrigger.TriggerEnterEvent += new ContactForwarder.OnTrigger(DirtTriggerTriggerEnter);
            DirtTrigger.TriggerExitEvent += new ContactForwarder.OnTrigger(DirtTriggerTriggerExit);
        }

        private void DirtTriggerTriggerEnter(Collider collider)
        {
            VirtualVolumeDirt component = collider.GetComponent<VirtualVolumeDirt>();
            if (component != null)
            {
                Rigidbody item = collider.GetComponent<Rigidbody>();
                // The Contains check keeps a body listed once, even if several of its colliders
                // enter.
                if (!DirtList.Contains(item))
                {
                    DirtList.Add(item);
                }
            }
        }

        private void DirtTriggerTriggerExit(Collider collider)
        {
            VirtualVolumeDirt component = collider.GetComponent<VirtualVolumeDirt>();
            if (component != null)
            {
                Rigidbody item = collider.GetComponent<Rigidbody>();
                if (DirtList.Contains(item))
                {
                    DirtList.Remove(item);
                }
            }
        }

        protected override void Update()
        {
            base.Update();
            TrackAnimator.SetBool("Power", Power.HavePower);
            // The rock sound and particles run only while the animator is in the action state and
            // at least one dirt body is on the track.
            if (TrackAnimator.GetCurrentAnimatorStateInfo(0).IsName("D-RockerAction") && this.DirtList.Count > 0)
            {
                // Speed is 1 only in the last 30% of each animation loop. For example, a
                // normalizedTime of 2.8 gives a fraction of 0.8, so Speed is 1. At 2.5 it is 0.
                RockSound.SetParameter("Speed", TrackAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1f > 0.7f ? 1f : 0f);
                ParticlesRubby.enableEmission = true;
                // One particle per second per tracked dirt body, so three bodies give a rate of 3.
                ParticlesRubby.emissionRate = DirtList.Count;
            }
            else
            {
                RockSound.SetParameter("Speed", 0f);
                ParticlesRubby.enableEmission = false;
            }
            if (!Power.HavePower && RockSound.IsPlaying())
            {
                RockSound.Stop();
            }
            else if (Power.HavePower && !RockSound.IsPlaying())
            {
                RockSound.Play();
            }
            foreach (GameObject gameObject in VFX)
            {
                gameObject.SetActive(Water.HaveWater);
            }
        }

        public void FixedUpdate()
        {
            // Drops bodies that were destroyed while still on the track, because exit events never
            // fire for them.
            DirtList.RemoveAll((Rigidbody p) => p == null);
            if (Power.HavePower && Water.HaveWater)
            {
                foreach (Rigidbody rigidbody in DirtList)
                {
                    if (rigidbody)
                    {
                        // Force is given in the machine's local space and turned into a world
                        // direction each step. Acceleration mode ignores mass, so every dirt body
                        // is pushed equally.
                        rigidbody.AddForce(base.transform.TransformDirection(Force), ForceMode.Acceleration);
                    }
                }
            }
        }
    }
}
