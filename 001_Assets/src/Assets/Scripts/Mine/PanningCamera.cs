/*
 * Moves the main camera into a fixed viewing spot and back to the player. SetCameraScripts runs an
 * eased 0.5 s move. The move disables mouse look, hides the player, parents the camera to the
 * destination and fires OnEndTransitionCamera. OnExit undoes this, so it belongs after a move.
 */
using System;
using System.Collections;
using UnityEngine;

namespace GoldDigger
{
    public class PanningCamera : MonoBehaviour
    {
        GameObject MainCamera;
        MouseLook MainMouseLook;
        int _Mask;
        public Action OnEndTransitionCamera;
        private void Start()
        {
            MainCamera = Camera.main.gameObject;
            MainMouseLook = MainCamera.GetComponent<MouseLook>();
        }

        public void SetCameraScripts(Transform CameraDestinationTransform)
        {
            StartCoroutine(MoveCamera(CameraDestinationTransform, 0.5f));
        }

        IEnumerator MoveCamera(Transform destination, float duration) //Panning
        {
            // OnExit restores this layer, so calling OnExit before any move sets layer 0.
            _Mask = gameObject.layer;
            gameObject.layer = LayerMask.NameToLayer("Default");
            MainMouseLook.enabled = false;
            var from = new FastTransform(Camera.main.transform, Space.World);
            SetPlayerObjectVisibility(false);
            MainCamera.transform.parent = destination;
            var to = new FastTransform(destination, Space.World);
            // Closer than 0.1 units, the duration drops to 0 and the snap after the loop places
            // the camera.
            if (Vector3.Distance(from.Position, to.Position) < 0.1f)
            {
                duration = 0f;
            }
            var timer = 0.0f;
            // The timer advances before easing, so the last pass can overrun the duration. The
            // assignments after the loop set the exact end pose.
            while (timer <= duration)
            {
                timer += Time.deltaTime;

                var pct = EaseInOutQuad(timer, 0, 1, duration);
                Camera.main.transform.position = Vector3.Lerp(from.Position, to.Position, pct);
                Camera.main.transform.rotation = Quaternion.Slerp(from.Rotation, to.Rotation, pct);
                yield return null;
            }
            Camera.main.transform.position = to.Position;
            Camera.main.transform.rotation = to.Rotation;
            Cursor.visible = true;
            MainCamera.transform.position = destination.position;
            MainCamera.transform.rotation = destination.rotation;
            OnEndTransitionCamera?.Invoke();
        }

        public void SetPlayerObjectVisibility(bool visible)
        {

            if (Player.Instance.gameObject.activeSelf == visible)
            {
                return;
            }
            if (!visible)
            {
                Player.Instance.gameObject.SetActive(false);
            }
            else
            {
                Player.Instance.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// With duration 0.5, time 0.125 maps to 0.5 and gives 0.125. Time 0.375 maps to 1.5, is
        /// shifted to 0.5, and gives 0.875.
        /// </summary>
        private float EaseInOutQuad(float time, float from, float delta, float duration)
        {
            time /= duration * 0.5f;
            if (time < 1f)
                return delta * 0.5f * time * time + from;

            time--;
            return -delta * 0.5f * (time * (time - 2f) - 1f) + from;
        }

        /// <summary>
        /// Puts the camera back under the player, 1.4 units up with no local rotation, and
        /// re-enables mouse look. Nothing happens without a player instance.
        /// </summary>
        public void OnExit()
        {
            if (Player.IsInstanced())
            {
                Player.Instance.gameObject.SetActive(true);
                MainCamera.transform.parent = Player.Instance.transform;
                MainCamera.transform.localPosition = new Vector3(0, 1.4f, 0);
                MainCamera.transform.localRotation = Quaternion.identity;
                MainMouseLook.enabled = true;
                MainMouseLook.Clear(); 
                gameObject.layer = _Mask;
            }
        }
    }
}
