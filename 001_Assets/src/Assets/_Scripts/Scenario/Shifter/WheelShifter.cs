/*
 * Turns ShifterTransform about Axis by OperatingBody's local Y angle multiplied by Speed, relative
 * to the rotation it had on the first Update. Unity reports that angle in 0..360, so a body at -10
 * degrees reads as 350.
 */
#region

using System;
using UnityEngine;

#endregion

[Serializable]
public class WheelShifter : Shifter {
    public Transform OperatingBody;
    public Vector3 Axis;

    private bool DefaultRotationSet;
    private Quaternion DefaultRotation;

    public void Update() {
        if (ShifterTransform == null) {
            return;
        }

        if (!DefaultRotationSet) {
            DefaultRotation = ShifterTransform.localRotation;
            DefaultRotationSet = true;
        }

        ShifterTransform.localRotation =
            DefaultRotation * Quaternion.AngleAxis(OperatingBody.localEulerAngles.y * Speed, Axis);
    }
}
