/*
 * A tool-use point that takes the shovel through an unscrew-and-return sequence. Unscrewing
 * parents the shovel to this holder, triggers its right-click action silently, and plays the hog
 * pan or bucket throw sound instead. It then drops the tool and blocks all input for one second
 * before snapping the tool back to the player. isUnscrewing is true for the whole sequence.
 */
using System.Collections;
using UnityEngine;

namespace GoldDigger
{
    public class ShovelToolHolder : ToolUseComponent
    {
        public bool isUnscrewing;
        public bool IsHogPan;

        public override void Awake()
        {
            base.Awake();
            // The collider is enabled after base.Awake, so the holder can be targeted whatever
            // base set.
            this._myCollider.enabled = true;
        }

        protected override IEnumerator Unscrewing()
        {
            this.isUnscrewing = true;
            Shovel shovel = this._myTool.GetComponent<Shovel>();
            // Puts the shovel exactly on the holder's pivot before its action runs.
            shovel.transform.SetParent(this.transform);
            shovel.transform.localPosition = Vector3.zero;
            shovel.transform.localRotation = Quaternion.identity;
            // NoSound is set only around MouseRight, so the action's own sound is muted and the
            // throw sound chosen below plays instead.
            shovel.NoSound = true;
            shovel.MouseRight();
            shovel.NoSound = false;
            if (IsHogPan)
            {
                shovel.PlayThrowHogPanSound();
            }
            else
            {
                shovel.PlayThrowBucketSound();
            }
            Singleton<ToolGun>.Instance.DropObject(true);
            // Blocks all input for the one-second wait; it is unblocked before the tool returns to
            // the player.
            Singleton<InputManager>.Instance.AllInputBlocked = true;
            yield return new WaitForSeconds(1f);
            Singleton<InputManager>.Instance.AllInputBlocked = false;
            this._myTool.SnapToPlayer();
            Singleton<GravityGun>.Instance.StopUsingObject(0);
            this.isUnscrewing = false;
        }

        /// <summary>
        /// Empty overrides replace the base tool-down and tool-up handlers with no-ops for this
        /// holder.
        /// </summary>
        protected override void OnToolDown(PlayerTool.EPlayerToolType toolType)
        {

        }

        protected override void OnToolUp(PlayerTool.EPlayerToolType toolType)
        {
            
        }
    }
}
