using System.Collections.Generic;
using UnityEngine;

namespace TerrainUtils
{
	// Draws the terrain props marked by the children of InstancesParent with GPU instancing (as FillTerrainWithMeshes does);
	// TakePercent is the share drawn (foliage quality).
	public class DrawInstancedObjects : MonoBehaviour
	{
		public static float TakePercent = 1f;

		public GameObject Prefab;
		public Transform InstancesParent;
		internal int WindQuality;
		private List<Matrix4x4> _matrices = new List<Matrix4x4>();

		public Bounds MyTerrainBounds
		{
			get
			{
				Terrain terrain = GetComponent<Terrain>();
				if (terrain == null || terrain.terrainData == null)
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				Vector3 size = terrain.terrainData.size;
				return new Bounds(terrain.transform.position + size * 0.5f, size);
			}
		}

		private void Awake()
		{
			if (InstancesParent == null)
			{
				return;
			}
			for (int i = 0; i < InstancesParent.childCount; i++)
			{
				Transform t = InstancesParent.GetChild(i);
				_matrices.Add(Matrix4x4.TRS(t.position, t.rotation, t.lossyScale));
			}
			InstancesParent.gameObject.SetActive(false);
		}

		public void SetTreeWindQuality(int quality)
		{
			WindQuality = quality;
		}

		private void Update()
		{
			if (Prefab == null || _matrices.Count == 0)
			{
				return;
			}
			MeshFilter meshFilter = Prefab.GetComponent<MeshFilter>();
			Renderer renderer = Prefab.GetComponent<Renderer>();
			if (meshFilter == null || renderer == null)
			{
				return;
			}
			int count = Mathf.RoundToInt(_matrices.Count * Mathf.Clamp01(TakePercent));
			for (int start = 0; start < count; start += 1023)
			{
				Graphics.DrawMeshInstanced(meshFilter.sharedMesh, 0, renderer.sharedMaterial, _matrices.GetRange(start, Mathf.Min(1023, count - start)));
			}
		}
	}
}
