/*
 * Crowbar variant of ToolUseComponent. Holding the tool pries its piece by raising an angle up to
 * MaxRotate, then detaches the holder. Screwing lowers the angle back to 0 and restores the start
 * pose. When the linked CheckAndRepair part is destroyed, the piece is treated as already pried
 * off and the part's parent becomes usable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SaveSystem;

namespace GoldDigger
{
	public class CrowbarComponent : ToolUseComponent
	{

		public float AngularSpeed = 1f;
		private float currangle;
		private Quaternion _startRot;
		private Vector3 _startPos;
		public float MaxRotate = 1f;
		public CheckAndRepair RepairObject;
		public Transform SnapPoint;
		public Holdable myHolder;
		public override void Awake()
		{
			ToolTypeToUnscrew = PlayerTool.EPlayerToolType.CROWBAR;
			base.Awake();
			// RepairObject must be assigned before Awake runs.
			RepairObject.OnDestroyItem += OnDestroyy;
			if (myHolder == null)
			{
				myHolder = GetComponent<Holdable>();
			}
		}

		/// <summary>
		/// Needs RepairObject to have a parent with a Collider. The angle is set to 1 so that
		/// Screwing has a span to lower back to 0.
		/// </summary>
		public void OnDestroyy(CheckAndRepair.EDestroyedType type)
		{
			_IsUnscrew = true;
			currangle = 1f;
			RepairObject.transform.parent.gameObject.layer = LayerMask.NameToLayer("Usable");
			RepairObject.transform.parent.gameObject.GetComponent<Collider>().enabled = true;
		}

		public override void Start()
		{
			_startRot = transform.localRotation;
			_startPos = transform.localPosition;
			base.Start();
		}

		protected override IEnumerator Unscrewing()
		{
			// The angle grows by AngularSpeed per second, so with both defaults at 1 the pry lasts
			// about one second, snapping the tool to SnapPoint each frame.
			float deltaangle = AngularSpeed;
			while (currangle < MaxRotate)
			{
				currangle += deltaangle * Time.deltaTime;
				if (_myTool)
				{
					_myTool.SnapToScrew(Vector3.zero,SnapPoint, currangle);
				}
				yield return null;
			}
			OnFinishUnscrew();
		}

		protected override IEnumerator Screwing()
		{
			float deltaangle = -AngularSpeed;
			while (currangle > 0f)
			{
				currangle += deltaangle * Time.deltaTime;
				if (_myTool)
				{
					_myTool.SnapToScrew(Vector3.zero,SnapPoint, currangle);
				}
				yield return null;
			}
			OnFinishScrew();
		}

		public override void OnFinishScrew()
		{
			transform.localRotation = _startRot;
			transform.localPosition = _startPos;
			base.OnFinishScrew();    
		}

		public override void OnFinishUnscrew()
		{
			base.OnFinishUnscrew();
			if (myHolder)
			{
				myHolder.gameObject.SendMessage("Detach");
			}
		}

		public override void Screw()
		{
			// Needs _myTool to be set; it passes the tool type's integer value minus one.
			Singleton<Player>.Instance.PullItem(((int)_myTool.ToolType) - 1);
			base.Screw();
		}

		public override List<XmlKey> Serialize()
		{
			var xmlKeys = base.Serialize();
			xmlKeys.Add(new XmlKey("currangle", currangle));
			return xmlKeys;
		}
	}
}
