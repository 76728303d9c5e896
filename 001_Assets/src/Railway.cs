using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
	// A rail track through its child points; RailWaySegmentsSmothed is the path smoothed into
	// Catmull-Rom segments (the Train moves carriages along it).
	public class Railway : MonoBehaviour
	{
		public int PointsPerSegment = 4;
		public List<Vector3> RailWaySegmentsSmothed = new List<Vector3>();

		private void Awake()
		{
			if (RailWaySegmentsSmothed.Count > 0 || transform.childCount < 2)
			{
				return;
			}
			int count = transform.childCount;
			for (int i = 0; i < count - 1; i++)
			{
				Vector3 p0 = transform.GetChild(Mathf.Max(i - 1, 0)).position;
				Vector3 p1 = transform.GetChild(i).position;
				Vector3 p2 = transform.GetChild(i + 1).position;
				Vector3 p3 = transform.GetChild(Mathf.Min(i + 2, count - 1)).position;
				for (int s = 0; s < PointsPerSegment; s++)
				{
					float t = s / (float)PointsPerSegment;
					RailWaySegmentsSmothed.Add(0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t)));
				}
			}
			RailWaySegmentsSmothed.Add(transform.GetChild(count - 1).position);
		}
	}
}
