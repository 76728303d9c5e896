/*
 * Applies one entry of Materials to RenderedMesh, both at start and on every inspector edit, after
 * clamping SelectedMaterial to the array's last index.
 */
using System;

using UnityEngine;

public class MaterialSelector : MonoBehaviour
{
	[Range(0f, 5f)]
	public int SelectedMaterial;

	public MeshRenderer RenderedMesh;

	public Material[] Materials;

	private void Start()
	{
		// With three materials, a value of 5 becomes 2.
		this.SelectedMaterial = Mathf.Clamp(this.SelectedMaterial, 0, this.Materials.Length - 1);
		if (this.Materials.Length > 0)
		{
			this.RenderedMesh.material = this.Materials[this.SelectedMaterial];
		}
	}

	private void OnValidate()
	{
		this.SelectedMaterial = Mathf.Clamp(this.SelectedMaterial, 0, this.Materials.Length - 1);
		if (this.Materials.Length > 0)
		{
			this.RenderedMesh.material = this.Materials[this.SelectedMaterial];
		}
	}
}
