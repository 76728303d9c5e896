/*
 * Puts the crowbar at the screw's pose, then tilts it about local X by deltaangle × 60°; 0.5 gives
 * 30°.
 */
using UnityEngine;

namespace GoldDigger
{
	public class Crowbar : PlayerTool
	{
		public override void SnapToScrew(Vector3 rotateVec, Transform screw, float deltaangle)
		{
			base.transform.SetParent(null);
			base.transform.position = screw.position;
			base.transform.rotation = screw.rotation;
			base.transform.Rotate(deltaangle * 60f * Vector3.right);
		}
	}
}
