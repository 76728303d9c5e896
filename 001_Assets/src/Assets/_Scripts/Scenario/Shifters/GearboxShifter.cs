/*
 * Animates a gear lever across an H-shaped grid of nine positions, three neutrals and six gears,
 * moving one cell at a time. Set turns a gear number into a path through the neutrals and queues
 * it. Move pops one step and starts a coroutine that slerps the lever to it. On arrival the
 * coroutine records the gear and calls Move again, so the queued steps run in order. The
 * MonoBehaviour passed to Set hosts these coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class GearboxShifter : Shifter {
    public List<GearboxState> States = new List<GearboxState>();

    public float StepOffsetH = 17f;
    public float StepOffsetV = -20f;

    /// <summary>
    /// StateGear is the last position reached, and TargetGear is the last gear requested.
    /// </summary>
    GearboxGear StateGear = GearboxGear.NeutralM;
    GearboxGear TargetGear = GearboxGear.NeutralM;
    List<GearboxGear> NextMoves = new List<GearboxGear>();

    bool Moving;

    MonoBehaviour MyMonoBehaviour;

    public GearboxShifter() {
        MyTransformType = TransformType.Rotation;

        // Gears that share a column with a neutral share its second value: -1 for One, Two and
        // NeutralL, 0 for Three, Four and NeutralM, and 1 for Five, Reverse and NeutralR. All
        // three neutrals have 0 as the first value.
        States.Add(new GearboxState(GearboxGear.NeutralL, 0, -1));
        States.Add(new GearboxState(GearboxGear.NeutralM, 0, 0));
        States.Add(new GearboxState(GearboxGear.NeutralR, 0, 1));
        States.Add(new GearboxState(GearboxGear.One, -1, -1));
        States.Add(new GearboxState(GearboxGear.Two, 1, -1));
        States.Add(new GearboxState(GearboxGear.Three, -1, 0));
        States.Add(new GearboxState(GearboxGear.Four, 1, 0));
        States.Add(new GearboxState(GearboxGear.Five, -1, 1));
        States.Add(new GearboxState(GearboxGear.Reverse, 1, 1));
    }

    void Move() {
        // Keeps only the five newest queued steps and drops the oldest.
        if (NextMoves.Count > 5) {
            NextMoves.RemoveRange(0, NextMoves.Count - 5);
        }

        if (NextMoves.Count > 0 && !Moving) {
            GearboxState currentState = States.Single(p => p.Gear == StateGear);
            GearboxState destState = States.Single(p => p.Gear == NextMoves[0]);
            NextMoves.RemoveAt(0);

            // StepV times StepOffsetV gives the X angle and StepH times StepOffsetH gives the Y
            // angle, so with the defaults a StepH of 1 means 17 degrees about Y.
            Quaternion FromRotation = Quaternion.Euler(currentState.StepV * StepOffsetV,
                currentState.StepH * StepOffsetH, 0f);
            Quaternion ToRotation =
                Quaternion.Euler(destState.StepV * StepOffsetV, destState.StepH * StepOffsetH, 0f);

            MyMonoBehaviour.StartCoroutine(Interpolate(FromRotation, ToRotation, destState.Gear));
        }
    }

    IEnumerator Interpolate(Quaternion FromRotation, Quaternion ToRotation, GearboxGear toGear) {
        var pct = 0f;

        Moving = true;
        while (true) {
            pct += Speed * Time.deltaTime;
            pct = Mathf.Clamp01(pct);

            ShifterTransform.localRotation = Quaternion.Slerp(FromRotation, ToRotation, pct);

            // The loop exits only at 0 or 1, so each step is a full slerp and the lever lands
            // exactly on its destination.
            if (pct == 0 || pct == 1) {
                break;
            }

            yield return null;
        }

        Moving = false;

        StateGear = toGear;

        Move();
    }

    public void Set(int gear, MonoBehaviour monoBehaviour) {
        // Accepts gears -1 to 5, where 0 means neutral, and does nothing when asked again for the
        // current target.
        if (ShifterTransform == null || gear < -1 || gear > 5) {
            return;
        }

        GearboxGear setGear = GetGearboxGear(gear);

        if (setGear == TargetGear) {
            return;
        }

        TargetGear = setGear;
        MyMonoBehaviour = monoBehaviour;

        // The path starts from StateGear, not from steps still in the queue. Example: going from
        // One to 5 queues NeutralL, NeutralM, NeutralR and then Five.
        SwitchToNeutral();
        SwitchFromNeutral(setGear);

        Move();

        PlaySound(true);
    }

    GearboxGear GetGearboxGear(int gear) {
        switch (gear) {
            case -1:
                return GearboxGear.Reverse;
            case 1:
                return GearboxGear.One;
            case 2:
                return GearboxGear.Two;
            case 3:
                return GearboxGear.Three;
            case 4:
                return GearboxGear.Four;
            case 5:
                return GearboxGear.Five;
            default:
                return GearboxGear.NeutralM;
        }
    }

    /// <summary>
    /// Leaves the current gear's column through that column's neutral, then moves to the middle
    /// neutral unless the lever is already there.
    /// </summary>
    void SwitchToNeutral() {
        switch (StateGear) {
            case GearboxGear.One:
            case GearboxGear.Two:
                NextMoves.Add(GearboxGear.NeutralL);
                break;
            case GearboxGear.Five:
            case GearboxGear.Reverse:
                NextMoves.Add(GearboxGear.NeutralR);
                break;
        }

        if (StateGear != GearboxGear.NeutralM) {
            NextMoves.Add(GearboxGear.NeutralM);
        }
    }

    /// <summary>
    /// Mirrors SwitchToNeutral: goes from the middle neutral to the target's column neutral, then
    /// into the gear.
    /// </summary>
    void SwitchFromNeutral(GearboxGear gear) {
        switch (gear) {
            case GearboxGear.One:
            case GearboxGear.Two:
                NextMoves.Add(GearboxGear.NeutralL);
                break;
            case GearboxGear.Five:
            case GearboxGear.Reverse:
                NextMoves.Add(GearboxGear.NeutralR);
                break;
        }

        if (gear != GearboxGear.NeutralM) {
            NextMoves.Add(gear);
        }
    }
}
