/*
 * Counts objects tagged Objective that enter this trigger. Each one is either destroyed or moved
 * to a random point inside the RespawnIn sphere with its velocity zeroed. Other code reads,
 * clears, sets or subtracts from the count.
 */
using UnityEngine;

public class OreCollector : MonoBehaviour
{
	public SphereCollider	RespawnIn;

	int						OreCollected;

	public int GetCollectedOre()
	{
		return OreCollected;
	}

	public void Clear()
	{
		OreCollected = 0;
	}

	/// <summary>
	/// An error is logged when removing more than was collected, but the subtraction still happens,
	/// so the count can drop below zero.
	/// </summary>
	public void RemoveOre(int number)
	{
		if (number > OreCollected)
			Debug.LogError("Trying to remove more ore than has been collected");

		OreCollected -= number;
	}

	public void SetOre(int number)
	{
		OreCollected = number;
	}

	void OnTriggerEnter( Collider collider )
	{
		if (collider.tag == "Objective")
		{
			if (RespawnIn != null)
			{
				collider.gameObject.transform.position = RespawnIn.gameObject.transform.position + (Random.insideUnitSphere * RespawnIn.radius);
				collider.GetComponent<Rigidbody>().velocity = Vector3.zero;
			}
			else
			{
				Destroy(collider.gameObject);
			}

			OreCollected++;
		}
	}
}
