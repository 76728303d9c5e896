/*
 * Slides Part along Axis, turned by the part's current local rotation, by an Offset clamped to
 * 0..MaxOffset from its cached default position. Progress is Offset as a fraction of MaxOffset.
 */
using System;
using UnityEngine;

[Serializable]
public class KinematicPistonPart : KinematicPart {
    public float MaxOffset;

    float Offset;

    protected override bool MoveBy(bool goingDown, float speedPct = 1f) {
        float offset = Offset;

        float delta = (goingDown ? -1 : 1) * Time.fixedDeltaTime * speedPct;
        Offset = Mathf.Clamp(Offset + (Speed * delta), 0f, MaxOffset);

        Part.localPosition = DefaultPosition + Part.localRotation * (Offset * Axis);

        return offset != Offset;
    }

    public override float GetPct() {
        return Offset / MaxOffset;
    }

    public float GetOffset() {
        return Offset;
    }

    public void SetOffset(float offset) {
        Offset = offset;
        Cache();
        MoveBy(true, 0);
    }
}
