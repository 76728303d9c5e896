/*
 * Moves the screwdriver onto the screw's position and rotation, then turns Body by deltaangle
 * degrees about world up.
 */
using UnityEngine;

namespace GoldDigger
{
	public class Screwdriver : PlayerTool
	{
		public Transform Body;

		public override void SnapToScrew(Vector3 rotateVec, Transform screw, float deltaangle)
		{
			base.transform.SetParent(null);
			rotateVec = screw.TransformDirection(rotateVec);
			base.transform.position = screw.position;
			base.transform.rotation = screw.rotation;
			Body.Rotate(Vector3.up * deltaangle, Space.World);
		}
	}
}
