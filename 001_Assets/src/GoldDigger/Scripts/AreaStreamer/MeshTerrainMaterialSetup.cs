using UnityEngine;

// On a terrain LOD mesh: gives the renderer its own copy of the material, using the terrain's splat map.
public class MeshTerrainMaterialSetup : MonoBehaviour
{
	public string MaterialGeneratorName;
	public Texture2D MySplatTexture;

	public void Start()
	{
		Renderer meshRenderer = GetComponent<Renderer>();
		if (meshRenderer == null || meshRenderer.sharedMaterial == null)
		{
			return;
		}
		Material material = new Material(meshRenderer.sharedMaterial);
		material.name = MaterialGeneratorName;
		if (MySplatTexture != null)
		{
			material.SetTexture("_Control", MySplatTexture);
		}
		meshRenderer.sharedMaterial = material;
	}
}
