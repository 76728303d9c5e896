/*
 * Drives a transform between two local poses by a fraction. Set interpolates position linearly, or
 * rotation by slerp between quaternions built once in Cache. It then jumps to the result or
 * approaches it at Speed. Cache runs lazily on the first Set. Move adds optional hydraulic audio:
 * a start clip plays when the fraction begins changing, and a stop clip plays when it stops.
 */
using UnityEngine;

[System.Serializable]
public class InterpolatedShifter : Shifter
{
    public HydraulicsType MyHydraulicsType = HydraulicsType.None;

	public Vector3 MinTransform;
	public Vector3 MaxTransform;
	protected Quaternion MinTransfromQuat;
	protected Quaternion MaxTransfromQuat;

    protected bool Cached;
	protected bool InMove;
    protected AudioSource MySource;
	protected Hydraulics MyHydraulics;

    /// <summary>
    /// The last fraction given to Set. Move compares against it to tell whether the shifter is
    /// moving.
    /// </summary>
    protected float Pct;

	protected void Cache()
    {
        if (MyHydraulicsType != HydraulicsType.None)
        {
            MyHydraulics = HydraulicsManager.Instance.GetHydraulics(MyHydraulicsType);
            MySource = Utils.GetAudioSource(ShifterTransform.gameObject, true, MyHydraulics.IdleClip);
        }

        MinTransfromQuat = Quaternion.Euler(MinTransform);
        MaxTransfromQuat = Quaternion.Euler(MaxTransform);
        Cached = true;
    }

    public void Move(float pct)
    {
        bool moving = pct != Pct;

        if (moving)
        {
            Set(pct, 0);
        }

        if (MySource != null && moving && !InMove)
        {
            InMove = true;
            MySource.PlayOneShot(MyHydraulics.StartClip);
            // The source's own clip starts halfway through the start clip, so the two overlap. For
            // example, a 2 s start clip delays it by 1 s.
            MySource.PlayDelayed(MyHydraulics.StartClip.length * 0.5f);
            
        }
        else if (MySource != null && !moving && InMove)
        {
            InMove = false;
            MySource.Stop();
            MySource.PlayOneShot(MyHydraulics.StopClip);
        }
    }

	public void Set(float pct) { Set(pct, Time.deltaTime); }

	public virtual void Set(float pct, float delta)
	{
        if (ShifterTransform == null)
			return;

        if (!Cached)
            Cache();

        Pct = pct;

        if (MyTransformType == TransformType.Position)
        {
            Vector3 newPos = Vector3.Lerp(MinTransform, MaxTransform, Pct);
            // With a positive delta and Speed, each call moves at most Speed*delta toward the
            // target. With delta 0, as Move passes, the pose jumps straight there.
            if (delta > 0 && Speed > 0)
                ShifterTransform.localPosition = Vector3.MoveTowards(ShifterTransform.localPosition, newPos, Speed * delta);
            else
				ShifterTransform.localPosition = newPos;
		}
		else if (MyTransformType == TransformType.Rotation)
		{
			Quaternion newQuaternion = Quaternion.Slerp(MinTransfromQuat, MaxTransfromQuat, Pct);
            if (delta > 0 && Speed > 0)
                ShifterTransform.localRotation = Quaternion.RotateTowards(ShifterTransform.localRotation, newQuaternion, Speed * delta);
            else
                ShifterTransform.localRotation = newQuaternion;
        }

        PlaySound (delta > 0);
    }
}
