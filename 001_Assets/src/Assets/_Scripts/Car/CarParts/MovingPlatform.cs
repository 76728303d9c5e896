/*
 * Raises and tilts a platform driven by two independent sides. Each side has its own 0..1
 * progress, input flags and audio source, indexed by the integer value of PlatformSide. Height
 * comes from the mean of both sides and tilt from their difference, so moving one side changes
 * both. Start must run first to set the idle clips and record the resting position, and Sources
 * needs at least two entries.
 */
using System;
using UnityEngine;

[Serializable]
public class MovingPlatform {
    public GameObject Platform;
    public AudioClip StartClip;
    public AudioClip IdleClip;
    public AudioClip StopClip;
    public AudioSource[] Sources;

    public float MaxHeightOffset = 2f;
    public float Speed = 1f;

    Vector3 DefaultPlatformPosition;

    bool[] KeyPressedLastFrame = new bool[2];
    bool[] MovedLastFrame = new bool[2];
    float[] DeltaMoveFromLastFrame = new float[2];

    bool[] IsMoving = new bool[2];

    float[] Pct = new float[2];

    public void Start(Transform transform) {
        Sources[0].clip = IdleClip;
        Sources[1].clip = IdleClip;
        DefaultPlatformPosition = Platform.transform.localPosition;
    }

    public void Move(PlatformSide side, string axis, bool steeringEnabled) {
        float axisValue = InputManager.GetAxisRaw(axis);
        bool goingDown = axisValue < 0;
        bool goingUp = axisValue > 0;
        KeyPressedLastFrame[(int) side] = goingDown || goingUp;
        MovedLastFrame[(int) side] = false;

        if (steeringEnabled && KeyPressedLastFrame[(int) side]) {
            if (Platform != null) {
                // goingDown is passed as MoveBy's goingUp argument, so negative axis input lowers
                // this side's progress and positive input raises it.
                MoveBy(side, goingDown);
            }
        }

        PlayMoveSounds(side);
    }

    void MoveBy(PlatformSide side, bool goingUp) {
        float pct = Pct[(int) side];

        Pct[(int) side] = Mathf.Clamp01(Pct[(int) side] + (Speed * (goingUp ? -1 : 1) * Time.fixedDeltaTime));
        
        MovedLastFrame[(int) side] = pct != Pct[(int) side];
        DeltaMoveFromLastFrame[(int) side] = Pct[(int) side] - pct;

        float allPct = 0f;
        foreach (float p in Pct) {
            allPct += p;
        }

        // Example: sides at 1 and 0 average to 0.5. With MaxHeightOffset 2 this lifts the platform
        // 1 unit and tilts it to 273 degrees about X.
        allPct /= Pct.Length;

        Platform.transform.localPosition = DefaultPlatformPosition + (Vector3.up * allPct * MaxHeightOffset);
        Platform.transform.localEulerAngles =
            new Vector3((Pct[0] - Pct[1]) * 3f + 270f, 0f);
    }

    /// <summary>
    /// Tracked separately for each side: the start clip and then the idle loop play on the first
    /// moving step, and the stop clip plays on the first still step.
    /// </summary>
    void PlayMoveSounds(PlatformSide side) {
        if (MovedLastFrame[(int) side] && !IsMoving[(int) side]) {
            Sources[(int) side].PlayOneShot(StartClip);
            Sources[(int) side].PlayDelayed(StartClip.length * 0.5f);
            IsMoving[(int) side] = true;
        }

        if (!MovedLastFrame[(int) side] && IsMoving[(int) side]) {
            Sources[(int) side].Stop();
            Sources[(int) side].PlayOneShot(StopClip);
            IsMoving[(int) side] = false;
        }
    }

    public float GetPct(PlatformSide side) {
        return Pct[(int) side];
    }

    public bool HaveMovedLastFrame(PlatformSide side) {
        return MovedLastFrame[(int) side];
    }
}
