/*
 * Holds the dirt volume and gold the small shovel carries. Start hides the Dirt mesh and copies
 * the pick offset and rotation from OutlineData. FillShovel adds to both totals and shows Dirt
 * only while the volume is positive.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
	public class ShovelSmall : PlayerTool
	{
		public Vector3 OnDigPos;

		public Vector3 OnDigRot;

		public float CurrentVolume;

		public float MaxVolume = 0.2f;

		public float Gold;

		private OutlineData MyOutlineData;

		private int NoColMask;

		private Vector3 _lastpos = Vector3.zero;

		public float PickOffsetOnDig = -0.6f;

		public List<Collider> CollidersToIgnore = new List<Collider>();

		private float rest;

		private float _bladeSizex;

		private float _bladeSizez;

		private bool _dontDig;

		public bool IsDown;

		public GameObject volumeDirtPrefab;

		public Coroutine DropCorutine;

		public BoxCollider BladesBoxCollider;

		public GameObject Dirt;

		private Vector3 PosOnStart;
		private Vector3 RotOnStart;

		public void Start()
		{
			Dirt.gameObject.SetActive(false);
			MyOutlineData = GetComponent<OutlineData>();
			// PosOnStart and RotOnStart hold the OutlineData values as they were at Start.
			PosOnStart.x = MyOutlineData.PickOffsetX;
			PosOnStart.y = MyOutlineData.PickOffsetY;
			PosOnStart.z = MyOutlineData.PickOffsetZ;
			RotOnStart = MyOutlineData.Rotation;
		}

		public void FillShovel(float vol, float gold)
		{
			// A negative vol empties the shovel. For example, 0.1 followed by -0.1 leaves 0, which
			// hides Dirt.
			CurrentVolume += vol;
			Gold += gold;
			if (CurrentVolume > 0f)
			{
				Dirt.SetActive(true);
			}
			else
			{
				Dirt.SetActive(false);
			}
		}
	}
}
