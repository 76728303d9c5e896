/*
 * Extension helpers for Unity UI and math: moving a RectTransform's pivot without shifting it
 * visually, approximating its screen rectangle, clamping a float and building a uniform Vector3.
 */
using UnityEngine;

namespace GoldDigger {
    public static class CustomExtensions {
        public static void SetPivot(this RectTransform rectTransform, Vector2 pivot) {
            if (rectTransform == null) return;

            Vector2 size = rectTransform.rect.size;
            Vector2 deltaPivot = rectTransform.pivot - pivot;
            // The offset is the pivot change times the scaled size. For example, width 200, scale
            // 1 and pivot x going from 0.5 to 0 give deltaPosition.x = 100, and subtracting it
            // keeps the rect where it was.
            Vector3 deltaPosition = new Vector3(deltaPivot.x * size.x * rectTransform.localScale.x, deltaPivot.y * size.y * rectTransform.localScale.y);
            rectTransform.pivot = pivot;
            rectTransform.localPosition -= deltaPosition;
        }

        public static Rect RectTransformToScreenSpace(this RectTransform transform) {
            Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
            // Subtracting half the size from the position matches the true rect only when the
            // pivot is centred, because position is the pivot's world point.
            return new Rect((Vector2)transform.position - (size * 0.5f), size);
        }

        public static float ClampFloat(this float value, float min, float max) {
            return Mathf.Clamp(value, min, max);
        }
        public static Vector3 GetEqualVec3(this float value) {
            return Vector3.one * value;
        }
    }
}
