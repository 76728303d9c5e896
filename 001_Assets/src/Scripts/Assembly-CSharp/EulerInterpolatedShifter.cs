/*
 * Rotation here lerps the Euler angles one component at a time and converts them afterwards,
 * instead of slerping quaternions. No sound is played.
 */
using UnityEngine;

[System.Serializable]
public class EulerInterpolatedShifter : InterpolatedShifter
{
	public override void Set(float pct, float delta)
	{
		if (ShifterTransform == null)
			return;

		if (!Cached)
			Cache();

		Pct = pct;

		if (MyTransformType == TransformType.Position)
		{
			Vector3 newPos = Vector3.Lerp(MinTransform, MaxTransform, Pct);

			if (delta > 0 && Speed > 0)
				ShifterTransform.localPosition = Vector3.MoveTowards(ShifterTransform.localPosition, newPos, Speed * delta);
			else
				ShifterTransform.localPosition = newPos;
		}
		else
		{
			// Lerping Euler angles lets a range such as 0 to 270 sweep through 90 and 180. A slerp
			// would take the shorter 90-degree way.
			Vector3 a = Vector3.Lerp(MinTransform, MaxTransform, pct);

			if (delta > 0 && Speed > 0)
				ShifterTransform.localRotation = Quaternion.RotateTowards(ShifterTransform.localRotation, Quaternion.Euler(a), Speed * delta);
			else
				ShifterTransform.localRotation = Quaternion.Euler(a);
		}
	}
}
