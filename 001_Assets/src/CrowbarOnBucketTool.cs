/*
 * Crowbar that only pries. The angle rises to MaxRotate, then it resets to 0 and the
 * RepairHoldable on the same object is detached. Screw is overridden to do nothing, so this tool
 * cannot put the piece back.
 */
using GoldDigger;
using System.Collections;
using System.Collections.Generic;
using SaveSystem;
using UnityEngine;

namespace GoldDigger
{
	public class CrowbarOnBucketTool : ToolUseComponent
	{

		public float AngularSpeed = 1f;
		private float currangle;
		private Quaternion _startRot;
		private Vector3 _startPos;
		public float MaxRotate = 1f;
		public Transform SnapPoint;
		RepairHoldable _myRepairHoldable;
		public override void Awake()
		{
			// A RepairHoldable on this object is required by OnFinishUnscrew.
			_myRepairHoldable = GetComponent<RepairHoldable>();
			ToolTypeToUnscrew = PlayerTool.EPlayerToolType.CROWBAR;
			_startRot = transform.localRotation;
			_startPos = transform.localPosition;
			base.Awake();
		}

		public override void Start()
		{
			base.Start();
		}

		protected override IEnumerator Unscrewing()
		{
			float deltaangle = AngularSpeed;
			while (currangle < MaxRotate)
			{
				currangle += deltaangle * Time.deltaTime;
				if (_myTool)
				{
					_myTool.SnapToScrew(Vector3.zero, SnapPoint,currangle);
				}
				yield return null;
			}
			OnFinishUnscrew();
		}

		public override void OnFinishUnscrew()
		{
			// Resetting here makes the next pry start again from 0.
			currangle = 0f;
			base.OnFinishUnscrew();
			_myRepairHoldable.Detach();
		}

		public override void Screw()
		{
		}

		public override List<XmlKey> Serialize()
		{
			List<XmlKey> xmlKeys = base.Serialize();
			xmlKeys.Add(new XmlKey("currangle", currangle));
			return xmlKeys;
		}
	}
}
