/*
 * Implements a holdable rope drum that deploys and retracts a two-plug rope. Attaching the drum to
 * a holder of matching type starts a half-second animation in Update that slides the pick offsets.
 * The drum then drops from the gun, places both plugs at its position, plugs the start plug into
 * the holder and hides itself. Detach reverses this: it hides the rope mesh and both plugs, shows
 * the drum, resets both plugs, moves any filter holder back, and outside pause puts the drum in
 * front of the player and into the gun.
 */
using System.Collections.Generic;
using UnityEngine;
using SaveSystem;

namespace GoldDigger
{
    public class RopeTrommel : Holdable
    {
        public RopeType2 RopeParentType2;

        private bool _runAnimation = false;
        private float _currentTime = 0;

        GameObject _objToAtach;


        #region Methods

        public override void Attach(GameObject obj)
        {
            // The holder passed in must carry a Holder component, and only one whose type matches
            // this drum's starts the animation.
            if (IsAttached() || obj.GetComponent<Holder>().Type != Type)
                return;
            _runAnimation = true;

            _currentTime = 0;
            _objToAtach = obj;
            // A filter holder carried by the drum moves to the end plug's WaterFilterPlace child,
            // set to local origin, unit scale and no rotation.
            if (GetComponentInChildren<RepairHolder>())
            {
                var rep = GetComponentInChildren<RepairHolder>();
                rep.transform.SetParent(RopeParentType2.endRope.transform.Find("WaterFilterPlace").transform);
                rep.transform.localPosition = Vector3.zero;
                rep.transform.localScale = Vector3.one;
                rep.transform.localRotation = Quaternion.identity;
            }

        }

        private void Update()
        {
            if (_runAnimation)
            {
                _currentTime += Time.deltaTime;
                // The factor _currentTime*2 reaches 1 at 0.5 s; for example, at 0.25 s, Z is
                // Lerp(1.07, -1, 0.5) = 0.035 and Y is -0.61.
                gameObject.GetComponent<OutlineData>().PickOffsetZ = Mathf.Lerp(1.07f, -1f, _currentTime * 2);
                gameObject.GetComponent<OutlineData>().PickOffsetY = Mathf.Lerp(-0.22f, -1f, _currentTime * 2);
                if (_currentTime > 0.5f)
                {
                    // The holder's AttachObject runs before the plug's Attach, and that first plug
                    // attach starts rope making and has the gun pick up the end plug, so the drum
                    // is dropped first.
                    Singleton<GravityGun>.Instance.DropObject(false);
                    RopeParentType2.startRope.transform.position = gameObject.transform.position;
                    RopeParentType2.endRope.transform.position = gameObject.transform.position;
                    _objToAtach.GetComponent<Holder>().AttachObject(RopeParentType2.startRope.gameObject);
                    RopeParentType2.startRope.Attach(_objToAtach);
                    RopeParentType2.startRope.gameObject.SetActive(true);
                    RopeParentType2.endRope.gameObject.SetActive(true);
                    _runAnimation = false;
                    gameObject.SetActive(false);
                }
            }
        }


        public override void Detach()
        {
            // The rope's tube mesh is hidden through whichever spawner kind is in use, dynamic or
            // not.
            if (RopeParentType2.PlayerRopeSpawner.IsDynamic)
            {
                if ((RopeParentType2.PlayerRopeSpawner as PlayerRopeSpawnerDynamic).RopeDynamic.tubeRenderer)
                {
                    (RopeParentType2.PlayerRopeSpawner as PlayerRopeSpawnerDynamic).RopeDynamic.tubeRenderer.gameObject.SetActive(false);
                }
            }
            else {
            if (RopeParentType2.PlayerRopeSpawner.Rope.tubeRenderer)
            RopeParentType2.PlayerRopeSpawner.Rope.tubeRenderer.gameObject.SetActive(false);

            }
            RopeParentType2.startRope.gameObject.SetActive(false);
            RopeParentType2.endRope.gameObject.SetActive(false);

            gameObject.SetActive(true);

            // These restore the offsets that the attach animation started from.
            gameObject.GetComponent<OutlineData>().PickOffsetZ = 1.07f;
            gameObject.GetComponent<OutlineData>().PickOffsetY = -0.22f;
            // BaseDetach skips the spawner and gun logic of a normal unplug and clears
            // OneSideConnected on the shared rope.
            RopeParentType2.endRope.GetComponent<RopeConnectableType2>().BaseDetach();



            RopeParentType2.startRope.GetComponent<RopeConnectableType2>().BaseDetach();
            if (RopeParentType2.endRope.GetComponentInChildren<RepairHolder>())
            {
                var rep = RopeParentType2.endRope.GetComponentInChildren<RepairHolder>();
                rep.transform.SetParent(transform.Find("WaterFilterPlace").transform);
                rep.transform.localPosition = Vector3.zero;
                rep.transform.localScale = Vector3.one;
                rep.transform.localRotation = Quaternion.identity;
            }

            // The drum is moved and picked up only when a pause manager exists and the game isn't
            // paused, and it is placed one unit ahead of and one unit above the player.
            if (Singleton<PauseManager>.IsInstanced() && !PauseManager.IsPaused())
            {
                gameObject.transform.position = Singleton<Player>.Instance.transform.position + Singleton<Player>.Instance.transform.forward + Singleton<Player>.Instance.transform.up;
                Singleton<GravityGun>.Instance.DropObject(false);
                Singleton<GravityGun>.Instance.PickObject(gameObject);
            }

        }


        public override List<XmlKey> Serialize()
        {
            List<XmlKey> xmlElement = base.Serialize();


            xmlElement.Add(new XmlKey("Position", transform.position));

            xmlElement.Add(new XmlKey("IsEnabled", gameObject.activeSelf));
            return xmlElement;
        }
        #endregion
    }
}
