using UnityEngine;

// A climbable ladder along its trigger box's up axis; the player takes it on entering the trigger.
// OneDirection ladders are climbed with "forward" always meaning up.
public class Ladder : MonoBehaviour
{
	public bool OneDirection;
	public float Height = 3f;

	public Vector3 GetLadderBegin()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null)
		{
			return transform.TransformPoint(box.center - Vector3.up * box.size.y * 0.5f);
		}
		return transform.position;
	}

	public Vector3 GetLadderEnd()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null)
		{
			return transform.TransformPoint(box.center + Vector3.up * box.size.y * 0.5f);
		}
		return transform.position + transform.up * Height;
	}

	private void OnTriggerEnter(Collider other)
	{
		RigidbodyFPSWalker walker = other.GetComponentInParent<RigidbodyFPSWalker>();
		if (walker != null)
		{
			walker.EnterLadder(this);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		RigidbodyFPSWalker walker = other.GetComponentInParent<RigidbodyFPSWalker>();
		if (walker != null)
		{
			walker.ExitLadder();
		}
	}
}
