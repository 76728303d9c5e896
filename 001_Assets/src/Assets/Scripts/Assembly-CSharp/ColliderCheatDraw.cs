using System.Collections.Generic;
using UnityEngine;

namespace DebugPlugin
{
	// Debug drawer of the colliders of spawned objects; it only collects them (nothing is rendered).
	public class ColliderCheatDraw : Singleton<ColliderCheatDraw>
	{
		public List<GameObject> Objects = new List<GameObject>();

		public void AddGameObject(GameObject go)
		{
			Objects.RemoveAll(o => o == null);
			Objects.Add(go);
		}
	}
}
