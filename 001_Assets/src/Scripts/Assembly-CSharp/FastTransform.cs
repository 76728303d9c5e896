/*
 * Snapshot of a transform's position, rotation and scale. Position and rotation come from world or
 * local space as requested, and scale is always local.
 */
using UnityEngine;

public struct FastTransform
{
	public Vector3 Position;
	public Quaternion Rotation;
	public Vector3 Scale;
	
	public FastTransform(Transform transform, Space relativeTo = Space.World)
	{
		Position = (relativeTo == Space.Self) ? transform.localPosition : transform.position;
		Rotation = (relativeTo == Space.Self) ? transform.localRotation : transform.rotation;
		Scale = transform.localScale;
	}
}
