/*
 * Handles one plug end of a two-plug rope, where attaching, detaching, picking and dropping a plug
 * drive the parent rope's spawner through starting, ending, continuing and pausing rope making.
 * The two plugs share the RopeParentType2.OneSideConnected flag to know whether the other plug is
 * already plugged in. The first plug attach starts the rope and hands the opposite plug to the
 * gravity gun, and the second attach ends the rope.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
    public class RopeConnectableType2 : RopeConnectable
    {
        public RopeType2 RopeParentType2;
        public GameObject RopeShort;

        #region Methods
        /// <summary>
        /// The early return stops a repeated attach of the same plug from starting or ending the
        /// rope a second time.
        /// </summary>
        public override void Attach(GameObject obj)
        {
            if (IsAttached())
                return;
            base.Attach(obj);
            // When the other plug is already connected, this attach finishes the rope and hides
            // the short stub on both plugs.
            if (RopeParentType2.OneSideConnected)
            {

                RopeParentType2.PlayerRopeSpawner.EndMakeRope();
                RopeShort.SetActive(false);
                RopeParentType2.endRope.GetComponent<RopeConnectableType2>().RopeShort.SetActive(false);
            }
            else
            {
                // On the first plug attached, the flag passed to StartMakeRope tells which end
                // this is, and the gun picks up the opposite plug so the player carries it.
                if (RopeParentType2.PlayerRopeSpawner.StartRope.gameObject == gameObject)
                {
                    RopeParentType2.PlayerRopeSpawner.StartMakeRope(false);
                    Singleton<GravityGun>.Instance.PickObject(RopeParentType2.endRope.gameObject);
                }
                else
                {
                    RopeParentType2.PlayerRopeSpawner.StartMakeRope(true);
                    Singleton<GravityGun>.Instance.PickObject(RopeParentType2.startRope.gameObject);
                }
                    // This is set after both branches, so the next plug attach takes the finishing
                    // branch.
                    RopeParentType2.OneSideConnected = true;
            }
        }

        public override void Detach()
        {
            if (!IsAttached())
                return;
            // Unplugging flips the line toward this plug and resumes rope making, and the plug is
            // picked up only if the gun holds nothing.
            RopeParentType2.PlayerRopeSpawner.FlipLine(gameObject);
            RopeParentType2.PlayerRopeSpawner.ContinueMakeRope();
            if (Singleton<GravityGun>.Instance.PickedObject == null)
            {
                Singleton<GravityGun>.Instance.PickObject(gameObject);
            }
            base.Detach();
        }

        /// <summary>
        /// Detaches without touching the spawner or the gun and clears the shared flag, which lets
        /// RopeTrommel reset both plugs when the rope is reeled in.
        /// </summary>
        public void BaseDetach()
        {
            base.Detach();
            RopeParentType2.OneSideConnected = false;
        }

        public override void Picked()
        {

            if (RopeParentType2.OneSideConnected)
            {
                RopeParentType2.PlayerRopeSpawner.FlipLine(gameObject);
                RopeParentType2.PlayerRopeSpawner.ContinueMakeRope();
            }
        }

        public override void Droped()
        {
            RopeParentType2.PlayerRopeSpawner.PauseMakeRope();
        }
        public override void Deserialize(List<SaveSystem.XmlKey> data)
        {
            base.Deserialize(data);
        }
        #endregion
    }
}
