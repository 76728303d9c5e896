/*
 * Moves ShifterTransform between an off pose and an on pose, where the on pose is Offset added to
 * the position or applied as an Euler rotation. Toggle flips On and then either animates the
 * change from a coroutine on the given MonoBehaviour or, when the checkpoint manager is not
 * loaded, snaps straight to the end pose. The first pose read from the transform becomes the off
 * pose, so the transform must be in that pose on first use.
 */
#region

using System.Collections;
using SaveSystem;
using UnityEngine;

#endregion

[System.Serializable]
public class ToggleShifter : Shifter {
    public Vector3 Offset;
    public bool On;
    protected bool HasCollider = true;

    protected bool QuaterionCached;
    protected Quaternion MinTransformQuat;
    protected Quaternion MaxTransformQuat;

    protected bool VectorCached;
    protected Vector3 MinTransform;
    protected Vector3 MaxTransform;
    protected Collider MyCollider;
    protected MonoBehaviour MyMonoBehaviour;

    protected bool PingPong;

    public void Toggle(MonoBehaviour monoBehaviour, bool pingPong = false) {
        MyMonoBehaviour = monoBehaviour;
        // On flips before the null check, so the state changes even when nothing is animated.
        On = !On;
        if (ShifterTransform == null) {
            return;
        }

        if (HasCollider && MyCollider == null) {
            MyCollider = ShifterTransform.GetComponent<Collider>();
            if (MyCollider == null) {
                HasCollider = false;
            }
        }

        PingPong = pingPong;
        // While the checkpoint manager is not loaded the pose snaps instead of animating, but the
        // sound still plays.
        if ((Singleton<CheckPointManagerBase>.Instance as CheckpointManager).IsLoaded()) {
            MyMonoBehaviour.StartCoroutine(Interpolate());
        } else {
            SetTransforms();
        }

        PlaySound(On);
    }

    public void Set(bool on, MonoBehaviour monoBehaviour, bool pingPong = false) {
        // Requests for the state already held are ignored.
        if (on == On) {
            return;
        }

        Toggle(monoBehaviour, pingPong);
    }

    public bool IsOn() {
        return On;
    }

    public void SetTransforms() {
        // Does nothing while a ping-pong is pending.
        if (PingPong || ShifterTransform == null) {
            return;
        }

        if (MyTransformType == TransformType.Position) {
            if (!VectorCached) {
                MinTransform = ShifterTransform.localPosition;
                MaxTransform = MinTransform + Offset;
                VectorCached = true;
            }

            ShifterTransform.localPosition = On ? MaxTransform : MinTransform;
        } else if (MyTransformType == TransformType.Rotation) {
            if (!QuaterionCached) {
                MinTransformQuat = ShifterTransform.localRotation;
                MaxTransformQuat = MinTransformQuat * Quaternion.Euler(Offset);
                QuaterionCached = true;
            }

            ShifterTransform.localRotation = On ? MaxTransformQuat : MinTransformQuat;
        }
    }

    public virtual IEnumerator Interpolate() {
        // Switching on runs pct from 0 to 1 and switching off runs it from 1 to 0, at Speed per
        // second; for example, Speed 2 takes half a second.
        var pct = On ? 0f : 1f;

        if (HasCollider && MyCollider == null) {
            MyCollider = ShifterTransform.GetComponent<Collider>();
            if (MyCollider == null) {
                HasCollider = false;
            }
        }

        // The collider is disabled during the motion and enabled again at the end.
        if (HasCollider) {
            MyCollider.enabled = false;
        }

        while (true) {
            pct += Speed * Time.deltaTime * (On ? 1 : -1);
            pct = Mathf.Clamp01(pct);
            if (MyTransformType == TransformType.Position) {
                if (!VectorCached) {
                    MinTransform = ShifterTransform.localPosition;
                    MaxTransform = MinTransform + Offset;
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

        // The bounce toggles again with pingPong false, so the shifter returns once and stops.
        if (PingPong) {
            Toggle(MyMonoBehaviour);
        }
    }
}
