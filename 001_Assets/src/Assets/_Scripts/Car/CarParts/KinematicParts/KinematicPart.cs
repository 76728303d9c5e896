/*
 * Base for car parts that read an input axis each fixed step, turn it into movement through a
 * subclass's MoveBy or MoveMotorBy, and play hydraulic start, idle and stop sounds while the
 * movement lasts. Cache must run before any movement, and both Move overloads call it lazily on
 * first use. It records the part's default pose, creates the motor and sets up the audio source.
 * The base MoveBy, MoveMotorBy and GetPct do nothing, so subclasses supply the geometry.
 */
using System;
using UnityEngine;

[Serializable]
public class KinematicPart {
    public Transform Part;
    public Vector3 Axis;
    public HydraulicsType MyHydraulicsType;
    public float Speed;
    public bool UseLinearMotor = false;

    protected bool Cached;
    protected bool InMove;
    protected AudioSource MySource;
    protected Hydraulics MyHydraulics;
    protected Vector3 DefaultPosition;
    protected Quaternion DefaultRotation;
    protected LinearMotor Motor;

    protected void Cache() {
        if (MyHydraulicsType != HydraulicsType.None) {
            MyHydraulics = HydraulicsManager.Instance.GetHydraulics(MyHydraulicsType);
            MySource = Utils.GetAudioSource(Part.gameObject, true, MyHydraulics.IdleClip);
        }
        DefaultPosition = Part.localPosition;
        DefaultRotation = Part.localRotation;
        Motor = new LinearMotor(Speed);

        Cached = true;
    }

    /// <summary>
    /// Sounds react to changes in InMove. When movement starts, the start clip plays and the idle
    /// loop begins halfway through it. When movement ends, the stop clip plays. Volume is full for
    /// speedPct 0.1 and above; for example, 0.05 gives a volume of 0.5.
    /// </summary>
    protected void UpdateSounds(bool moved, float speedPct = 1f) {
        if (MySource == null) {
            return;
        }

        if (moved && !InMove) {
            InMove = true;
            if (MyHydraulics.StartClip == null) {
                MySource.Play();    
            } else {
                MySource.PlayOneShot(MyHydraulics.StartClip);
                MySource.PlayDelayed(MyHydraulics.StartClip.length * 0.5f);
            }
        } else if (!moved && InMove) {
            InMove = false;
            MySource.Stop();
            if (MyHydraulics.StopClip != null) {
                MySource.PlayOneShot(MyHydraulics.StopClip);
            }
        }

        if (MySource.isPlaying) {
            MySource.pitch = speedPct;
            MySource.volume = Mathf.Min(speedPct * 10f, 1f);
        }
    }
    public void Move(string axis, bool steeringEnabled, float speedPct = 1f, bool changePitchWithSpeedPct = true) {
        float axisValue = InputManager.GetAxisRaw(axis);
        bool goingDown = axisValue < 0;
        bool goingUp = axisValue > 0;
        bool moved = false;
        if (!Cached) {
            Cache();
        }

		if (steeringEnabled) {
			if (UseLinearMotor)
			{								               
				// The motor keeps its velocity between calls, so the part accelerates and coasts.
				// Resetting inertia when a step produced no movement stops velocity from building
				// up against a limit.
				float delta = (float)(Motor.ApplyForce(axisValue, Time.fixedDeltaTime, Speed));
				moved = MoveMotorBy(delta * speedPct);
				if (!moved) {
                    Motor.ResetInertia();
                }
			}
			else if (goingDown || goingUp)
			{
	            moved = MoveBy(goingDown, speedPct);	
			}
		}

        // Only steps that have input count for sound, so the idle loop stops when the motor coasts
        // after the input is released.
        UpdateSounds(moved && (goingUp || goingDown), changePitchWithSpeedPct ? speedPct : 1f);
	}
    public void Move(bool up, float speedPct = 1f) {
        if (!Cached) {
            Cache();
        }
        UpdateSounds(MoveBy(!up, speedPct), speedPct);
    }

    public virtual float GetPct() {
        return 0;
    }

    protected virtual bool MoveBy(bool goingDown, float speedPct = 1f) {
        return false;
    }
	
	protected virtual bool MoveMotorBy(float deltaAngle) {
		return false;
	}
}
