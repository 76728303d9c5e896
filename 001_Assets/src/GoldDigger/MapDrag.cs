/*
 * Lets a UI element be dragged by the pointer while keeping the grab offset, and records in
 * mouseOver whether the pointer is over it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GoldDigger {
    public class MapDrag : MonoBehaviour, IDragHandler, IBeginDragHandler, IPointerEnterHandler, IPointerExitHandler {
        private Vector2 _pressPos;
        private Vector2 _diff;
        private RectTransform _rect;
        public bool mouseOver = false;

        public Vector2 mousePos;

        private void Awake() {
            _rect = GetComponent<RectTransform>();
        }

        public void OnDrag(PointerEventData eventData) {
            _rect.position = eventData.position + _diff;
        }

        public void OnBeginDrag(PointerEventData eventData) {
            Vector2 cur = _rect.position;
            _pressPos = eventData.pressPosition;
            // _diff is the element position minus the press point. An element at (100,100) pressed
            // at (110,90) gives (-10,10), so OnDrag keeps that offset and the element doesn't jump
            // to the pointer.
            _diff = cur - _pressPos;
        }

        public void OnPointerEnter(PointerEventData eventData) {
            mouseOver = true;
        }

        public void OnPointerExit(PointerEventData eventData) {
            mouseOver = false;
        }
    }
}
