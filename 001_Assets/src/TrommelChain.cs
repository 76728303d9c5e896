/*
 * Animates a belt-driven drive. Awake snapshots each left and right track segment's local pose,
 * and the public MoveTracks, called from outside, slides every segment toward its neighbour's
 * snapshot by a shared wrapping offset while spinning the wheel lists. The two sides run in
 * opposite directions and keep separate offsets.
 */
using System.Collections.Generic;
using UnityEngine;


public class TrommelChain : MonoBehaviour
{
    public List<TrommelWheel> Wheels;
    public List<TrommelWheel> WheelsNoBelt;
    public float TrackSpeed = 20.5f;
    public Transform[] TracksL;
    public Transform[] TracksR;

    protected FastTransform[] TracksDefaultTransformsL;
    protected FastTransform[] TracksDefaultTransformsR;

    protected float TrackOffsetPctL;
    protected float TrackOffsetPctR;

    /// <summary>
    /// Snapshots must exist before any MoveTracks call, since every later pose is interpolated
    /// between these stored poses and not the live transforms.
    /// </summary>
    void Awake()
    {
        TracksDefaultTransformsL = new FastTransform[TracksL.Length];
        TracksDefaultTransformsR = new FastTransform[TracksR.Length];
        for (int i = 0; i < this.TracksL.Length; i++)
        {
            TracksDefaultTransformsL[i] = new FastTransform(TracksL[i].transform, Space.Self);
        }

        for (int i = 0; i < this.TracksR.Length; i++)
        {
            TracksDefaultTransformsR[i] = new FastTransform(TracksR[i].transform, Space.Self);
        }
    }

    public void MoveTracks(float speed, bool BeltOk)
    {
        // Wheel turns are degrees per call, not scaled by time. Without a working belt the tracks
        // freeze and only WheelsNoBelt turn, at a fixed 1.5 times each factor whatever the speed.
        if (BeltOk)
        {
            MoveTracks(-speed*2, TracksR, TracksDefaultTransformsR, ref TrackOffsetPctR);
            MoveTracks(speed * 2, TracksL, TracksDefaultTransformsL, ref TrackOffsetPctL);
            foreach (TrommelWheel item in Wheels)
            {
                item.WheelObject.Rotate(Vector3.right * speed * item.SpeedFactory);
            }
            foreach (TrommelWheel item in WheelsNoBelt)
            {
                item.WheelObject.Rotate(Vector3.right * speed * item.SpeedFactory);
            }
        }
        else
        {
            foreach (TrommelWheel item in WheelsNoBelt)
            {
                item.WheelObject.Rotate(Vector3.right * 1.5f * item.SpeedFactory);
            }
        }
    }

    protected virtual void MoveTracks(float trackRpm, Transform[] tracks, FastTransform[] tracksDefaults, ref float tracksOffsetPct)
    {
        // Advances by fixedDeltaTime * trackRpm * TrackSpeed / 60 and wraps into 0..1. For
        // example, speed 1 gives trackRpm 2, so 0.02 * 2 * 20.5 / 60 ≈ 0.0137 per call. A negative
        // rpm wraps backwards, say -0.01 to 0.99.
        tracksOffsetPct = Mathf.Repeat(tracksOffsetPct + Time.fixedDeltaTime * trackRpm * TrackSpeed / 60f, 1f);
        for(var i = 0; i < tracks.Length; i++)
        {
            var TrackOffsetIndex = i + 1;
            // The last segment lerps toward the first, closing the loop so the segments appear to
            // flow round it.
            if (TrackOffsetIndex == tracks.Length)
            {
                TrackOffsetIndex = 0;
            }
            tracks[i].localPosition = Vector3.Lerp(tracksDefaults[i].Position, tracksDefaults[TrackOffsetIndex].Position, tracksOffsetPct);
            tracks[i].localRotation = Quaternion.Lerp(tracksDefaults[i].Rotation, tracksDefaults[TrackOffsetIndex].Rotation, tracksOffsetPct);
        }
    }
}
