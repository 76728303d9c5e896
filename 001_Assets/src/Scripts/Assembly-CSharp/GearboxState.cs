/*
 * Value that pairs a gear with its vertical and horizontal step indices.
 */
using UnityEngine;

public struct GearboxState
{
	public GearboxGear Gear;
	public int StepV;
	public int StepH;

	public GearboxState(GearboxGear gear, int stepV, int stepH)
	{
		Gear = gear;
		StepV = stepV;
		StepH = stepH;
	}
}
