/*
 * Spins Part freely about Axis from its cached default rotation. The angle wraps into 0..360
 * instead of being clamped, so every move reports a change unless its step is zero or exactly a
 * whole turn.
 */
using System;
using UnityEngine;

[Serializable]
public class KinematicRotatingPart : KinematicPart {

    float Angle;

    protected override bool MoveBy(bool goingLeft, float speedPct = 1f) {
        float angle = Angle;

        float delta = ((goingLeft ? -1 : 1) * Time.fixedDeltaTime) * speedPct;
        // Example: 359.5 plus a step of 1 wraps to 0.5.
        Angle = Mathf.Repeat(Angle + Speed * delta, 360);

        Part.localRotation = DefaultRotation * Quaternion.AngleAxis(Angle, Axis);

        return angle != Angle;
    }

	protected override bool MoveMotorBy(float deltaAngle)
	{
        float angle = Angle;

        Angle = Mathf.Repeat(Angle + deltaAngle, 360);

        Part.localRotation = DefaultRotation * Quaternion.AngleAxis(Angle, Axis);

        return angle != Angle;
	}

    public float GetAngle() {
        return Angle;
    }

    public void SetAngle(float angle) {
        Angle = angle;
        Cache();
        MoveBy(true, 0);
    }

    /// <summary>
    /// Gives a coarse three-way reading: angles below 1 degree give 0.5, angles from 1 up to 180
    /// give 1, and all other angles give 0, including 359.5.
    /// </summary>
    public override float GetPct() {
        if (Mathf.Abs(Angle) < 1f) {
            return 0.5f;
        } else if (Angle > 0f && Angle <= 180f) {
            return 1f;
        } else {
            return 0;
        }
    }
}
