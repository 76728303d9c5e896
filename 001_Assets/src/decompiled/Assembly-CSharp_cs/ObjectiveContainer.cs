/*
 * Tracks which Objective- or Splittable-tagged colliders are inside this trigger. Each entry and
 * exit is reported to MissionManager as both a specific event and ObjectInOrOut. A destroyed
 * collider gets no exit callback, so Update treats null entries as exits.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class ObjectiveContainer : MonoBehaviour
{
	private List<Collider> InsideColliders = new List<Collider>();

	public bool RemoveTagAfterContact;

	public int GetNumberOfObjectsInside()
	{
		return this.InsideColliders.Count;
	}

	private void Update()
	{
		// Iterates backwards so RemoveAt does not shift entries that have not yet been checked.
		for (int num = this.InsideColliders.Count - 1; num >= 0; num--)
		{
			if (this.InsideColliders[num] == null)
			{
				this.InsideColliders.RemoveAt(num);
				Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.ObjectOut);
				Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.ObjectInOrOut);
			}
		}
	}

	public bool IsColliderInside(Collider collider)
	{
		return this.InsideColliders.Contains(collider);
	}

	private void OnTriggerEnter(Collider collider)
	{
		if (collider.CompareTag("Objective") || collider.CompareTag("Splittable"))
		{
			this.InsideColliders.Add(collider);
			Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.ObjectIn);
			Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.ObjectInOrOut);
			if (this.RemoveTagAfterContact)
			{
				// Once retagged, the collider no longer matches the tag test in OnTriggerExit, so
				// it leaves the list only when it is destroyed.
				collider.tag = "Untagged";
				collider.gameObject.layer = LayerMask.NameToLayer("Default");
			}
		}
	}

	private void OnTriggerExit(Collider collider)
	{
		if (collider.CompareTag("Objective") || collider.CompareTag("Splittable"))
		{
			this.InsideColliders.Remove(collider);
			Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.ObjectOut);
			Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.ObjectInOrOut);
		}
	}
}
