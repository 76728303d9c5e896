/*
 * Animates a hammer swing. Progress accumulates frame time on every snap or left-press call, and
 * UseHammer turns that time into Body rotation.
 */
using UnityEngine;

namespace GoldDigger
{
	public class Hammer : PlayerTool
	{
		public float Progress;

		public Transform Body;

		public float deltaAngle = 60f;

		public float speed = 0.5f;

		public override void SnapToScrew(Vector3 rotateVec, Transform screw, float deltaangle)
		{
			GetComponent<Collider>().enabled = false;
			base.transform.SetParent(null);
			rotateVec = screw.TransformDirection(rotateVec);
			base.gameObject.SetActive(true);
			base.transform.position = screw.position;
			base.transform.rotation = screw.rotation;
			Progress += Time.deltaTime;
		}

		public override void MouseLeft()
		{
			Progress += Time.deltaTime;
			UseHammer();
		}

		public override void MouseLeftUp()
		{
		}

		public void UseHammer()
		{
			// One cycle lasts speed seconds. With speed 0.5 and deltaAngle 60, Body swings back at
			// 120°/s for 0.375 s (45°), then forward at 360°/s for 0.125 s (45°), ending where it
			// started.
			if (Progress % (1f * speed) > 0.75f * speed)
			{
				Body.Rotate(Vector3.right, Time.deltaTime * (deltaAngle / speed) * 3f);
			}
			else
			{
				Body.Rotate(Vector3.left, Time.deltaTime * (deltaAngle / speed));
			}
		}
	}
}
