/*
 * Runs the same toggle animation as its base class, but scales each frame's step by SpeedCurve
 * evaluated at the current progress, which gives an eased motion. Where the curve is zero,
 * progress stops advancing. The position target is Offset turned by the current local rotation. It
 * relies on Toggle having looked up the collider first.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class NotLinearToggleShifter : ToggleShifter {
    public AnimationCurve SpeedCurve;

    public override IEnumerator Interpolate() {
        var pct = On ? 0f : 1f;

        if (HasCollider) {
            MyCollider.enabled = false;
        }

        while (true) {
            // Example: a curve value of 0.5 at pct 0.2, with Speed 2 and a frame of 0.016, moves
            // pct by 0.016.
            pct += SpeedCurve.Evaluate(pct) * Speed * Time.deltaTime * (On ? 1 : -1);
            pct = Mathf.Clamp01(pct);
            if (MyTransformType == TransformType.Position) {
                if (!VectorCached) {
                    MinTransform = ShifterTransform.localPosition;
                    MaxTransform = MinTransform + ShifterTransform.localRotation * Offset;
                    VectorCached = true;
                }

                ShifterTransform.localPosition = Vector3.Lerp(MinTransform, MaxTransform, pct);
            } else if (MyTransformType == TransformType.Rotation) {
                if (!QuaterionCached) {
                    MinTransformQuat = ShifterTransform.localRotation;
                    MaxTransformQuat = MinTransformQuat * Quaternion.Euler(Offset);
                    QuaterionCached = true;
                }

                ShifterTransform.localRotation = Quaternion.Slerp(MinTransformQuat, MaxTransformQuat, pct);
            }

            if (pct == 0 || pct == 1) {
                break;
            }

            yield return null;
        }

        if (HasCollider) {
            MyCollider.enabled = true;
        }

        if (PingPong) {
            Toggle(MyMonoBehaviour);
        }
    }
}
