/*
 * Draws an outline pass by redrawing an object's mesh, and optionally its child meshes, with a
 * shared outline material every frame while outlining is active. Two flags drive it: IsOutlined
 * marks the object as highlighted, and IsOutlinedHolder marks a holder whose own renderers stay
 * hidden unless it is also outlined. Every state change passes through SetEnabled, so Update runs
 * only while either flag is set. Awake resolves the renderer and mesh filter to outline, and
 * UpdateMeshFilterMeshRenderer resolves them again after the target changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GoldDigger;


public class OutlineData : MonoBehaviour {
	public GameObject	OutlinedMesh;
	Mesh				BakedMesh;
	public int			MaterialIdx = 0;
	public float		PickOffsetX = 0f;
	public float		PickOffsetY = -0.22f;
	public float		PickOffsetZ = 1.07f;
	public float		RotationFactor = 0.28f;
	public Vector3		Rotation = Vector3.zero;
	public bool			Rotatable = true;
	public bool			LockXZRotation = false;
	public bool			IsOutlined = false;
	public bool			IsOutlinedHolder = false;
	public bool			IsHeavy = false;
	public bool			SetOutlineInChildrenToo = false;
	public List<Renderer> ChildrenRenderers = new List<Renderer>();
	internal List<MeshFilter>  ChildrenMeshF = new List<MeshFilter>();
	
	/// <summary>
	/// Invoked with the new value only when IsOutlined actually changes, not on repeated Outline or
	/// ClearOutline calls.
	/// </summary>
	public Action<bool> OnOutlineChange;

	public Renderer _myren;
	public MeshFilter _mymeshf;

	int _layer;
	
	void Awake()
	{
		_layer = LayerMask.NameToLayer("TransparentFX");

		if (OutlinedMesh == null) { //When an Item hides a child the Meshfilter can't be in itself...
			OutlinedMesh = gameObject;
		}
		_myren = OutlinedMesh.GetComponent<Renderer>();
		_mymeshf = OutlinedMesh.GetComponent<MeshFilter>();
		// With a BucketRiverHolder on this object the renderer and filter are nulled, so Update
		// draws nothing and ReplaceMeshAndMaterial returns at once.
		if (gameObject.GetComponent<BucketRiverHolder>()) { //Not Outlineable
			_myren = null; _mymeshf = null;
		}


		if (SetOutlineInChildrenToo) {
			// Children are collected automatically only when none were assigned in the inspector,
			// and the search includes inactive objects. ChildrenMeshF gets one entry per non-null
			// renderer, null where that renderer has no MeshFilter.
			if (ChildrenRenderers.Count == 0)
				ChildrenRenderers.AddRange(OutlinedMesh.GetComponentsInChildren<Renderer>(true));
			foreach (Renderer r in ChildrenRenderers)
				if (r)
					ChildrenMeshF.Add(r.GetComponent<MeshFilter>());
		}

		// Resets IsOutlined to false on wake and fires OnOutlineChange if it had been set, so at
		// Start only IsOutlinedHolder can keep the component enabled.
		ClearOutline();
	}
	
	void Start()
	{
		enabled = IsOutlined || IsOutlinedHolder;
	}
	
	public void SetTransparent(bool isset)
	{
	}
	
	void Update()
	{

		if (IsOutlined || IsOutlinedHolder)  { //Expensive (Bake)
			if (_myren) {

				// The matrix comes from the renderer's world position, rotation and scale, so the
				// drawn copy lies exactly over the visible mesh.
				Matrix4x4 m = Matrix4x4.TRS(_myren.transform.position, _myren.transform.rotation, _myren.transform.lossyScale);
				// A skinned mesh is baked every frame to capture its current pose. The previous
				// bake is destroyed first so a new Mesh does not pile up each frame.
				if (_myren.GetComponent<SkinnedMeshRenderer>()) {
					if (BakedMesh)
						Destroy (BakedMesh);
					BakedMesh = new Mesh ();
					
					_myren.GetComponent<SkinnedMeshRenderer>().BakeMesh(BakedMesh);
					// Drawn on the TransparentFX layer resolved in Awake, with the outline
					// material held by the Utils singleton.
					Graphics.DrawMesh(BakedMesh, m, Singleton<Utils>.Instance.OutlineMaterialHolder, _layer);
				}
				else
					Graphics.DrawMesh(_mymeshf.sharedMesh, m, Singleton<Utils>.Instance.OutlineMaterialHolder, _layer);


				if (SetOutlineInChildrenToo) {
					for (int cr = 0; cr < ChildrenMeshF.Count; cr++) {
						if (ChildrenMeshF[cr]) {
							m = Matrix4x4.TRS(ChildrenMeshF[cr].transform.position, ChildrenMeshF[cr].transform.rotation, ChildrenMeshF[cr].transform.lossyScale);
							Graphics.DrawMesh(ChildrenMeshF[cr].sharedMesh, m, Singleton<Utils>.Instance.OutlineMaterialHolder, _layer);
						}
					}
				}
			}	
		}
		// An outlined holder shows its own renderers and a holder that is not outlined hides them;
		// a plain outlined object leaves its renderers alone.
		if (IsOutlined && IsOutlinedHolder) {
			EnableRenderer();	
		}
		if (IsOutlinedHolder && !IsOutlined) {
			DisableRenderer();
		}
	}

	/// <summary>
	/// Copies mesh and material from another OutlineData, matching child entries by index up to the
	/// shorter renderer list.
	/// </summary>
	internal void ReplaceMeshAndMaterial(OutlineData od) {
		if (!_myren) return;
		_mymeshf.sharedMesh = od._mymeshf.sharedMesh;
		_myren.sharedMaterial = od._myren.sharedMaterial;
		if (SetOutlineInChildrenToo && od.SetOutlineInChildrenToo) {
			for (int cr = 0; cr < ChildrenRenderers.Count && cr<od.ChildrenRenderers.Count; cr++) {
				if (ChildrenRenderers[cr] && od.ChildrenRenderers[cr])
					ChildrenRenderers[cr].sharedMaterial = od.ChildrenRenderers[cr].sharedMaterial;
				if (ChildrenMeshF[cr] && od.ChildrenMeshF[cr])
					ChildrenMeshF[cr].sharedMesh = od.ChildrenMeshF[cr].sharedMesh;
			}
		}
	}
	
	public void Outline()
	{
		if (!IsOutlined) {
			IsOutlined = true;
			if (OnOutlineChange != null) {
				OnOutlineChange(IsOutlined);
			}
		}
		SetEnabled();
	}
	
	public void ClearOutline()
	{
		if (IsOutlined) {
			IsOutlined = false;
			if (OnOutlineChange != null) {
				OnOutlineChange(IsOutlined);
			}
		}
		SetEnabled();
	}
	
	void SetEnabled()
	{
		enabled = IsOutlinedHolder || IsOutlined;
	}
    
    public void ClearOutlineHolder()
    {
        IsOutlinedHolder = false;
		DisableRenderer ();
        SetEnabled();
    }

    /// <summary>
    /// Hides this object's renderers unless it is already outlined; in that case Update turns them
    /// back on.
    /// </summary>
    public void OutlineHolder()
    {
        IsOutlinedHolder = true;
		if (IsOutlinedHolder && !IsOutlined) {
			DisableRenderer();
		}
		SetEnabled();	
    }

	/// <summary>
	/// Returns early when the main renderer is already off, leaving the children as they are. With
	/// no main renderer, the children are always processed.
	/// </summary>
	public void DisableRenderer() {
		if (_myren) {
			if (!_myren.enabled)
				return;
			_myren.enabled = false;
		}
		for (int cr = 0; cr < ChildrenRenderers.Count; cr++) {
			if (ChildrenRenderers[cr])
				ChildrenRenderers[cr].enabled = false;
		}
		SetEnabled();
	}

	public void EnableRenderer() {
		if (_myren) {
			if (_myren.enabled)
				return;
			_myren.enabled = true;
		}
		for (int cr = 0; cr < ChildrenRenderers.Count; cr++) {
			if (ChildrenRenderers[cr])
				ChildrenRenderers[cr].enabled = true;
		}
		SetEnabled();
	}


	/// <summary>
	/// Always discards the current child lists, including any set in the inspector, and refills
	/// them from the hierarchy only when SetOutlineInChildrenToo is set. Unlike Awake, this does
	/// not apply the BucketRiverHolder exclusion.
	/// </summary>
	public void UpdateMeshFilterMeshRenderer() {
		ChildrenRenderers.Clear();
		ChildrenMeshF.Clear();
		_myren = OutlinedMesh.GetComponent<Renderer>();
		_mymeshf = OutlinedMesh.GetComponent<MeshFilter>();

		if (SetOutlineInChildrenToo) {
			if (ChildrenRenderers.Count == 0)
				ChildrenRenderers.AddRange (OutlinedMesh.GetComponentsInChildren<Renderer> (true));
			foreach (Renderer r in ChildrenRenderers)
				if (r)
					ChildrenMeshF.Add (r.GetComponent<MeshFilter> ());
		}
		ClearOutline ();
	}
}
