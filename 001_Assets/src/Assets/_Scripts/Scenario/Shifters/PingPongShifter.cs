/*
 * Plays a one-shot there-and-back motion. Play starts a coroutine that moves ShifterTransform from
 * its cached start pose to the Offset pose; when it arrives, that coroutine starts a second one
 * that moves it back. Both the rotation and the position ends are cached from the current pose on
 * the first frame, and the transform type decides which is applied, with rotation as the default.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class PingPongShifter : Shifter {
    public Vector3 Offset;

    bool QuaterionCached;
    Quaternion MinTransformQuat;
    Quaternion MaxTransformQuat;

    bool VectorCached;
    Vector3 MinTransform;
    Vector3 MaxTransform;

    bool HasCollider = true;
    Collider MyCollider;
    enum PingPongDirection {
        Ping,
        Pong
    }

    public PingPongShifter() {
        MyTransformType = TransformType.Rotation;
    }

    public void Play(MonoBehaviour monoBehaviour) {
        if (ShifterTransform == null) {
            return;
        }

        if (HasCollider && MyCollider == null) {
            MyCollider = ShifterTransform.GetComponent<Collider>();
            if (MyCollider == null) {
                HasCollider = false;
            }
        }

        monoBehaviour.StartCoroutine(Interpolate(PingPongDirection.Ping, monoBehaviour));
    }

    private IEnumerator Interpolate(PingPongDirection direction, MonoBehaviour monoBehaviour) {
        // Ping runs pct from 0 up to 1 and Pong runs it from 1 down to 0, each at Speed per
        // second. Ping plays the start sound and Pong plays the other one.
        var pct = direction == PingPongDirection.Ping ? 0f : 1f;
        PlaySound(direction == PingPongDirection.Ping);

        while (true) {
            pct += Speed * Time.deltaTime * (direction == PingPongDirection.Ping ? 1 : -1);
            pct = Mathf.Clamp01(pct);

            if (!QuaterionCached) {
                MinTransformQuat = ShifterTransform.localRotation;
                MaxTransformQuat = MinTransformQuat * Quaternion.Euler(Offset);
                QuaterionCached = true;
            }

            if (!VectorCached) {
                MinTransform = ShifterTransform.localPosition;
                MaxTransform = MinTransform + ShifterTransform.localRotation * Offset;
                VectorCached = true;
            }

            if (MyTransformType == TransformType.Rotation) {
                ShifterTransform.localRotation = Quaternion.Slerp(MinTransformQuat, MaxTransformQuat, pct);
            } else if (MyTransformType == TransformType.Position) {
                ShifterTransform.localPosition = Vector3.Lerp(MinTransform, MaxTransform, pct);
            }

            if (pct == 0 || pct == 1f) {
                break;
            }

            yield return null;
        }

        // Only Ping chains on to another run, so one Play produces exactly one return.
        if (direction == PingPongDirection.Ping) {
            monoBehaviour.StartCoroutine(Interpolate(PingPongDirection.Pong, monoBehaviour));
        }
    }
}
