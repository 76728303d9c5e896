/*
 * Serializable inspector data pairing a wheel transform with a float.
 */
using System;
using UnityEngine;

[Serializable]
public class TrommelWheel
{
    public Transform WheelObject;

    public float SpeedFactory;
}
