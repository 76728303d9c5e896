/*
 * Rotates Part about Axis, relative to its cached default rotation, by an Angle clamped to
 * MinAngle..MaxAngle. The angle steps by Speed degrees per second of input, or by a delta supplied
 * by the motor, and each move reports whether the angle changed.
 */
using System;
using UnityEngine;

[Serializable]
public class KinematicHingePart : KinematicPart {
    
    public float MinAngle;
    public float MaxAngle;

    float Angle;

    protected override bool MoveBy(bool goingDown, float speedPct = 1f) {
        float angle = Angle;

        // Example: Speed 45 with a fixed step of 0.02 and speedPct 1 gives 0.9 degrees per call.
        float delta = (goingDown ? -1 : 1) * Time.fixedDeltaTime * speedPct;
        Angle = Mathf.Clamp(Angle + (Speed * delta), MinAngle, MaxAngle);

        Part.localRotation = DefaultRotation * Quaternion.AngleAxis(Angle, Axis);

        return angle != Angle;
    }

	protected override bool MoveMotorBy(float deltaAngle)
	{
        float angle = Angle;

        Angle = Mathf.Clamp(Angle + deltaAngle, MinAngle, MaxAngle);

        Part.localRotation = DefaultRotation * Quaternion.AngleAxis(Angle, Axis);

        return angle != Angle;
	}

    /// <summary>
    /// Example: MinAngle -30, MaxAngle 30 and Angle 0 give 0.5.
    /// </summary>
    public override float GetPct() {
        return Mathf.InverseLerp(MinAngle, MaxAngle, Angle);
    }

    public float GetAngle() {
        return Angle;
    }

    public void SetAngle(float angle) {
        Angle = angle;
        Cache();
        // A zero speedPct makes the step zero, so this call only clamps the new angle into range
        // and applies it.
        MoveBy(true, 0);
    }
}
