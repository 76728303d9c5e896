/*
 * Drives a set of InterpolatedShifter elements from one shared progress value clamped to 0..1. The
 * value is either stepped by a delta scaled by Speed or set directly, and each change is pushed as
 * an absolute value to every element.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimatedSequence {
    public string Title; 
    public InterpolatedShifter[] Elements;
    
    private float Pct;
    public float Speed = 1f;

    public float GetPct() {
        return Pct;
    }

    public void MoveBy(float delta) {
        Pct = Mathf.Clamp01(Pct + Speed * delta);

        foreach (InterpolatedShifter element in Elements) {
            element.Move(Pct);
        }
    }

    public void SetTo(float pct) {
        Pct = Mathf.Clamp01(pct);

        foreach (InterpolatedShifter element in Elements) {
            element.Move(Pct);
        }
    }
}
