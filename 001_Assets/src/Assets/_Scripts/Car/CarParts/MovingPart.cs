/*
 * Moves a physics HingeJoint by shifting its spring target each fixed step from button or axis
 * input. It keeps a 0..1 progress value derived from the joint limits and plays start, idle and
 * stop clips on the hinge's AudioSource. Start must run first: it reparents the hinge, finds the
 * source and reads the starting progress. Move sets the input and movement flags that
 * PlayMoveSounds reads later in the same call. PingPong drives MoveBy from a coroutine instead of
 * from input.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class MovingPart {
    public HingeJoint Hinge;
    public AudioClip StartClip;
    public AudioClip IdleClip;
    public AudioClip StopClip;
    public bool KeyPressedLastFrame { get; set; }
    public bool MovedLastFrame { get; set; }
    public float DeltaMoveFromLastFrame { get; set; }
    public float Speed;

    AudioSource MySource;

    bool IsMoving;
    bool IsPingPonging;
    float Pct;

    public void Start(Transform transform) {
        Hinge.transform.parent = transform;

        MySource = Hinge.GetComponent<AudioSource>();
        if (MySource == null) {
            Debug.LogWarning("MovingPart must have an AudioSource component");
            return;
        }

        MySource.clip = IdleClip;

        // The spring target is the negated joint angle, so progress is measured on
        // -targetPosition. With limits 0..90, a target of -90 gives 0 and a target of 0 gives 1.
        Pct = 1f - Mathf.InverseLerp(Hinge.limits.min, Hinge.limits.max, -Hinge.spring.targetPosition);
    }

    public void Move(string upButton, string downButton, bool steeringEnabled) {
        bool goingUp = InputManager.GetButton(upButton);
        bool goingDown = InputManager.GetButton(downButton);
        KeyPressedLastFrame = goingDown || goingUp;
        MovedLastFrame = false;

        if (steeringEnabled && KeyPressedLastFrame) {
            if (Hinge != null) {
                MoveBy(goingUp);
            }
        }

        PlayMoveSounds();
    }

    public void Move(string axis, bool steeringEnabled, bool forced = false) {
        float axisValue = InputManager.GetAxisRaw(axis);
        // forced acts as held up input and bypasses steeringEnabled.
        bool goingUp = axisValue > 0 || forced;
        bool goingDown = axisValue < 0;
        KeyPressedLastFrame = goingDown || goingUp;
        MovedLastFrame = false;


        if (steeringEnabled || forced) {
            if (KeyPressedLastFrame) {
                if (Hinge != null) {
                    MoveBy(goingUp);
                }
            }
        }

        PlayMoveSounds();
    }

    void MoveBy(bool goingUp, bool extremely = false) {
        JointSpring spring = Hinge.spring;
        float previouPosition = spring.targetPosition;
        // goingUp lowers the target, which raises -targetPosition and so lowers Pct.
        float delta = (goingUp ? -1 : 1) * Time.fixedDeltaTime;
        spring.targetPosition += Speed * delta;

        if (Hinge.useLimits) {
            if (extremely && goingUp) {
                spring.targetPosition = -Hinge.limits.max;
            } else if (extremely && !goingUp) {
                spring.targetPosition = -Hinge.limits.min;
            }
            else spring.targetPosition = Mathf.Clamp(spring.targetPosition, -Hinge.limits.max, -Hinge.limits.min);
            MovedLastFrame = previouPosition != spring.targetPosition;
            DeltaMoveFromLastFrame = previouPosition - spring.targetPosition;
        } else {
            MovedLastFrame = true;
            DeltaMoveFromLastFrame = delta;
        }

        // An extreme jump snaps the target without counting as movement, so no start sound plays.
        if (extremely) {
            MovedLastFrame = false;
        }

        Hinge.spring = spring;
        Pct = 1f - Mathf.InverseLerp(Hinge.limits.min, Hinge.limits.max, -Hinge.spring.targetPosition);
    }

    /// <summary>
    /// With limits on, this sets the target to -limits.max, which gives Pct 0.
    /// </summary>
    public void SetToMin() {
        MoveBy(true, true);
    }

    void PlayMoveSounds() {
        if (MovedLastFrame && !IsMoving) {
            MySource.PlayOneShot(StartClip);
            MySource.PlayDelayed(StartClip.length * 0.5f);
            IsMoving = true;
        }

        if (!MovedLastFrame && IsMoving) {
            MySource.Stop();
            MySource.PlayOneShot(StopClip);
            IsMoving = false;
        }
    }

    public void PlaySound(AudioClip clip) {
        MySource.Stop();
        MySource.PlayOneShot(clip);
    }

    /// <summary>
    /// Returns false while an earlier ping-pong is still running, so two runs never overlap.
    /// </summary>
    public bool PingPong(MonoBehaviour behaviour) {
        if (IsPingPonging) {
            return false;
        }

        IsPingPonging = true;

        behaviour.StartCoroutine(BeginPingPong());

        return true;
    }

    /// <summary>
    /// Runs one MoveBy per frame until the hinge stops changing at its up limit, then does the same
    /// toward the down limit.
    /// </summary>
    IEnumerator BeginPingPong() {
        do {
            MoveBy(true);
            yield return null;
        } while (MovedLastFrame);

        do {
            MoveBy(false);
            yield return null;
        } while (MovedLastFrame);

        IsPingPonging = false;
    }

    public float GetPct() {
        return Pct;
    }
}
