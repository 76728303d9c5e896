/*
 * Aims a piston's two ends at each other on each call, turning Begin to face End and End to face
 * Begin, with each end's current up used as the roll hint.
 */
using System;
using UnityEngine;

[Serializable]
public class Piston {
    public Transform Begin;
    public Transform End;

    public void Update() {
        Vector3 norm = (End.position - Begin.position).normalized;
        Quaternion quart = Quaternion.LookRotation(norm, Begin.up);
        Begin.rotation = quart;

        norm = (Begin.position - End.position).normalized;
        quart = Quaternion.LookRotation(norm, End.up);
        End.rotation = quart;
    }
}
