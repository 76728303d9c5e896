/*
 * Lets a UI panel be dragged with the mouse and put back where it started. Start caches the
 * transform and its starting position. Each drag event moves the panel's pivot onto
 * Input.mousePosition in screen space, and ResetPosition restores the cached position. OnEnable
 * looks for an EGGui in the scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace DalvoDor.EGSystem
{
    public class EGGuiCameraPanel : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private Transform myTransform;
        private Vector3 startPosition;

        private EGGui m_owner;

        // Debugging
        private bool debug;

        private void OnEnable()
        {
            m_owner = FindObjectOfType<EGGui>();

            if (m_owner != null)
            {
                InitGUI();
            }
        }

        private void Start()
        {
            myTransform = transform;
            startPosition = myTransform.position;
            debug = false;
        }

        private void InitGUI()
        {
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public void OnDrag(PointerEventData eventData)
        {
            // No grab offset is kept, so the panel's pivot jumps to the cursor on the first drag
            // event.
            myTransform.position = UnityEngine.Input.mousePosition;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Restores the position captured in Start; calling it before Start has run fails because
        /// the transform is not yet cached.
        /// </summary>
        public void ResetPosition()
        {
            myTransform.position = startPosition;
        }
    }
}
