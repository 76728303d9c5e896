/*
 * Points the player at one target transform each frame. Beyond SmallMarkerShowDistance from the
 * main camera, a world-space box is placed on the target. Closer than that, a screen marker is
 * drawn at the target's projected position, kept Margin pixels inside the screen, with an arrow
 * shown when the marker is pinned to an edge.
 */
using UnityEngine;
using UnityEngine.UI;


[System.Serializable] public class MarkerPanel {
	public Transform RedMarkerBox;

	public GameObject Marker;
	public GameObject Arrow;
	public Image Icon;
	public Text Distance;
	public float Margin = 100f;
	public float SmallMarkerShowDistance = 15f;

	private Transform Target;
	private Transform DistanceTarget;


	public void Update()
	{
		if (Target == null)
		{
			Marker.SetActive(false);
			RedMarkerBox.gameObject.SetActive(false);
			return;
		}

		float dist = (Target.position - Camera.main.transform.position).magnitude;

		if (dist > SmallMarkerShowDistance && Target != null)
		{
			Marker.SetActive(false);
			RedMarkerBox.gameObject.SetActive(true);
			RedMarkerBox.transform.position = Target.position;
			return;

		} else if (Target != null)
		{

			Marker.SetActive(true);
			RedMarkerBox.gameObject.SetActive(false);
			Vector3 pos = Camera.main.WorldToScreenPoint(Target.position);
			Vector3 centerOfScreen = new Vector3(Camera.main.pixelWidth * 0.5f, Camera.main.pixelHeight * 0.5f, 0);

			// Behind the camera the projection is mirrored, so negating x and y pushes the point
			// off screen on the opposite side, where clamping pins it to an edge.
			if (pos.z < 0)
			{
				pos.x *= -1;
				pos.y *= -1;
			}

			pos.x = Mathf.Clamp(pos.x, Margin, Camera.main.pixelWidth - Margin);
			pos.y = Mathf.Clamp(pos.y, Margin, Camera.main.pixelHeight - Margin);

			// Exact equality works because Clamp returns the bound itself when it clamps.
			if (pos.x == Margin || pos.x == Camera.main.pixelWidth - Margin || pos.y == Margin || pos.y == Camera.main.pixelHeight - Margin)
			{
				Vector3 dir = 2.0f * pos - centerOfScreen;
				float dirX = dir.x - Arrow.transform.position.x;
				float dirY = dir.y - Arrow.transform.position.y;
				float angle = -Mathf.Atan2(dirX, dirY) * Mathf.Rad2Deg;
				Vector3 euler = Arrow.transform.localEulerAngles;
				// The angle is measured from screen up, and a half turn is added to the rotation.
				euler.z = angle + 180;
				Arrow.SetActive(true);
				Arrow.transform.localEulerAngles = euler;
			}
			else
			{
				Arrow.SetActive(false);
			}

			Distance.gameObject.SetActive(false);


			Marker.transform.position = pos;
		}
	}

	/// <summary>
	/// Only the first argument is stored.
	/// </summary>
	public void SetTarget(Transform target, Transform distanceTarget)
	{
		Target = target;
	}

	public void SetFill(float pct)
	{
		Icon.fillAmount = pct;
	}
}
