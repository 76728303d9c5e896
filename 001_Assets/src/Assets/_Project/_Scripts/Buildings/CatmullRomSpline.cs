using System.Collections.Generic;
using UnityEngine;

// A closed Catmull-Rom path through the control Points; GeneratedTransform holds its ordered points
// (child transforms named after the control point they start from, e.g. "ThrowIn_2").
public class CatmullRomSpline : MonoBehaviour
{
	public List<Transform> Points = new List<Transform>();
	public int PointsPerSegment = 4;

	[SerializeField]
	private List<Transform> _generatedTransform = new List<Transform>();

	public List<Transform> GeneratedTransform
	{
		get
		{
			if (_generatedTransform.Count == 0 && Points.Count > 1)
			{
				Generate();
			}
			return _generatedTransform;
		}
		set { _generatedTransform = value; }
	}

	private void Generate()
	{
		int count = Points.Count;
		int steps = Mathf.Max(1, PointsPerSegment);
		for (int i = 0; i < count; i++)
		{
			Vector3 p0 = Points[(i - 1 + count) % count].position;
			Vector3 p1 = Points[i].position;
			Vector3 p2 = Points[(i + 1) % count].position;
			Vector3 p3 = Points[(i + 2) % count].position;
			for (int s = 0; s < steps; s++)
			{
				float t = s / (float)steps;
				Transform point = new GameObject(Points[i].name + "_" + s).transform;
				point.SetParent(transform, true);
				point.position = 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t));
				point.rotation = Quaternion.Slerp(Points[i].rotation, Points[(i + 1) % count].rotation, t);
				_generatedTransform.Add(point);
			}
		}
	}
}
