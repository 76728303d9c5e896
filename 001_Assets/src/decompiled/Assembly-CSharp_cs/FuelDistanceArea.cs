/*
 * Holds a rope line and a sphere collider; its update methods do nothing.
 */
using UnityEngine;

public class FuelDistanceArea : MonoBehaviour
{
	public RopeLine MyRopeLine;

	public SphereCollider MySphereCollider;

	private void Awake()
	{
	}

	private void FixedUpdate()
	{
	}
}
