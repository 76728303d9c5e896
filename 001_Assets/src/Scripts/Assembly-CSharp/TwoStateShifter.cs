/*
 * Toggles a part by adding or removing a fixed offset in local position or Euler angles. A repeat
 * call with the same state returns early, so the offset is never applied twice.
 */
using UnityEngine;

[System.Serializable]
public class TwoStateShifter : Shifter
{
	public Vector3 Offset;

	protected bool IsOn;
	
	public void Set(bool on)
	{
		if (on == IsOn)
			return;
		
		IsOn = on;

		if (ShifterTransform == null)
			return;

		if (MyTransformType == TransformType.Position)
		{
			ShifterTransform.Translate(on ? Offset : -Offset, Space.Self);	
		}
		else if(MyTransformType == TransformType.Rotation)
		{
			ShifterTransform.localEulerAngles += on ? Offset : -Offset;
		}

        PlaySound (on);
	}
}
