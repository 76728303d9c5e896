using UnityEngine;

// The owner of repairable parts (a cover or a repair group); parts register with it.
public interface IRepairParent
{
	void AddMe(GameObject go);

	void RemoveMe(GameObject go);
}
