/*
 * Serializable pairing of a hydraulics type with its idle, start and stop sounds.
 */
using UnityEngine;

[System.Serializable]
public class Hydraulics {
    public HydraulicsType Type;
    public AudioClip IdleClip;
    public AudioClip StartClip;
    public AudioClip StopClip;
}
