/*
 * Animates a wrench working a screw. Each SnapToScrew call places it at the screw's pose plus
 * ToolAddAngle and advances currentAngle by the frame time. RotateWrench uses the fraction of
 * currentAngle as the phase of a one-second cycle. Releasing either mouse button resets the phase,
 * jaw and body pose. SnapToPlayer reapplies the jaw gap from ScrewSize before handing off.
 */
using UnityEngine;

namespace GoldDigger
{
	public class Wrench : PlayerTool
	{
		public Transform SnapPoint;
		public Transform WrenchBody;
		public Transform WrenchPart1;
		public Transform WrenchPart2;
		public Transform WrenchRoll;
		private float currentAngle;

		private Vector3 WrenchPart2StartPos;

		private Vector3 WrenchPart1StartPos;

		private Quaternion WrenchBodyStartRotation;

		public bool Inverse;

		public Vector3 ToolAddAngle;

		public bool isScrewing;

		public Transform MeshToRotate;

		public float ScrewSize = 0.1f;

		private void Awake()
		{
			// These rest poses are the base for both the mouse-up resets and SetWrenchSize, so
			// they must be cached before either runs.
			WrenchPart2StartPos = WrenchPart2.localPosition;
			WrenchPart1StartPos = WrenchPart1.localPosition;
			WrenchBodyStartRotation = WrenchBody.localRotation;
		}

		public override void SnapToScrew(Vector3 rotateVec, Transform screw, float deltaangle)
		{
			GetComponent<Collider>().enabled = false;
			base.transform.SetParent(null);
			base.gameObject.SetActive(true);
			base.transform.position = screw.position;
			base.transform.rotation = screw.rotation;
			base.transform.Rotate(ToolAddAngle, Space.Self);
			currentAngle += Time.deltaTime;
			RotateWrench(screw, rotateVec);
		}

		public override void MouseLeftUp()
		{
			currentAngle = 0f;
			WrenchPart2.transform.localPosition = WrenchPart2StartPos;
			WrenchBody.localRotation = WrenchBodyStartRotation;
		}

		public override void MouseRightUp()
		{
			currentAngle = 0f;
			WrenchPart2.transform.localPosition = WrenchPart2StartPos;
			WrenchBody.localRotation = WrenchBodyStartRotation;
		}

		public override void SnapToPlayer()
		{
			SetWrenchSize(ScrewSize);
			base.SnapToPlayer();
		}

		public void SetWrenchSize(float size)
		{
			ScrewSize = size;
			// Each jaw moves half the size from its rest spot, in opposite directions. For
			// example, 0.1 moves Part2 0.05 forward and Part1 0.05 back.
			WrenchPart2.transform.localPosition = WrenchPart2StartPos + Vector3.forward * ScrewSize * 0.5f;
			WrenchBody.localRotation = WrenchBodyStartRotation;
			WrenchPart1.localPosition = WrenchPart1StartPos + Vector3.back * ScrewSize * 0.5f;
		}

		private void OnDrawGizmos()
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(WrenchBody.position, ScrewSize * 0.5f);
			Gizmos.DrawSphere(WrenchBody.position, 0.001f);
		}

		public void RotateWrench(Transform screw, Vector3 rotateVec)
		{
			float num = currentAngle % 1f;
			float num2 = 0.4f;
			// With num2 = 0.4, num3 = 0.1. Phase [0, 0.4) swings Body right, [0.5, 0.9) swings it
			// left, and both turn at 180°/s, so each swing is 72° and they cancel. The remaining
			// 0.1-s windows go to the else branch.
			float num3 = (1f - 2f * num2) / 2f;
			if (num < num2 || (num > num2 + num3 && num < 2f * num2 + num3))
			{
				WrenchBody.Rotate((!(num > num2 + num3)) ? Vector3.right : Vector3.left, Time.deltaTime * 180f);
				// The screw mesh turns during the right swing when isScrewing is true, and during
				// the left swing when it is false.
				if ((bool)screw && (bool)MeshToRotate && isScrewing && num < num2 + num3)
				{
					MeshToRotate.Rotate(rotateVec, (0f - Time.deltaTime) * 180f, Space.Self);
				}
				else if ((bool)screw && (bool)MeshToRotate && !isScrewing && num > num2 + num3)
				{
					MeshToRotate.Rotate(rotateVec, Time.deltaTime * 180f, Space.Self);
				}
			}
			else
			{
				// Each 0.1-s window moves Part2 0.005 units and spins the roll 144°. The two
				// windows use opposite directions, and Inverse flips the sign.
				WrenchPart2.Translate(((!Inverse) ? (-1f) : 1f) * ((!(num > num2 + num3)) ? Vector3.back : Vector3.forward) * Time.deltaTime * 0.05f, Space.Self);
				WrenchRoll.Rotate(((!Inverse) ? (-1f) : 1f) * ((!(num > num2 + num3)) ? Vector3.back : Vector3.forward), Time.deltaTime * 360f * 4f);
			}
		}
	}
}
