using UnityEngine;

// Keeps a MeshCollider in the shape of a skinned mesh (the dump truck's dirt heap).
public class SkinnedCollisionHelper : MonoBehaviour
{
	public SkinnedMeshRenderer SkinnedMesh;
	public MeshCollider MyCollider;

	private Mesh _bakedMesh;

	public void UpdateCollisionMesh()
	{
		if (SkinnedMesh == null)
		{
			SkinnedMesh = GetComponentInChildren<SkinnedMeshRenderer>(true);
		}
		if (MyCollider == null)
		{
			MyCollider = GetComponent<MeshCollider>();
		}
		if (SkinnedMesh == null || MyCollider == null)
		{
			return;
		}
		if (_bakedMesh == null)
		{
			_bakedMesh = new Mesh();
		}
		SkinnedMesh.BakeMesh(_bakedMesh);
		MyCollider.sharedMesh = null;
		MyCollider.sharedMesh = _bakedMesh;
	}
}
