/*
 * Builds one custom terrain material for the "Terrain/ImpossibleTerrainNew" shader from up to
 * eight source materials, plus a mesh material derived from it. The source materials' albedo,
 * normal, metallic, height and parallax data are copied into numbered material properties. They
 * are also copied either into Texture2DArrays or into render-to-texture helper objects, each of
 * which packs four textures. PrepareTerrain drives the pipeline: it creates the helpers and splat
 * prototypes, fills textures and keywords, binds the combined render textures, derives the mesh
 * material and pushes the result to this terrain and the others. CreateMat must have set
 * PreparedTerrainMaterial first, as Start does, because most steps read it without a null check.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;

[ExecuteInEditMode]
public class ShowTerrainMatNew : MonoBehaviour
{
	Transform _cameraRoot;
	/// <summary>
	/// Static, so it is shared by every instance. When true, albedo and normals come from the
	/// render-to-texture helpers and the Texture2DArray fields are cleared; when false, they are
	/// copied into SplatArray and NormalArray.
	/// </summary>
	public static bool UseRenderTexturesForAlbedo = true;

	#region generic

	public Terrain myterrain;
	public Terrain[] OtherTerrains;
	public Renderer myRenderer;
	public Renderer[] OtherRenderers;
	/// <summary>
	/// Alphamap (control) textures, at most one per entry of ControlNames; PrepareControlTextures
	/// fills the empty slots from the terrain data.
	/// </summary>
	public Texture2D[] MyControls;
	public Vector2[] MyTiling;

	/// <summary>
	///     create triplanar version of mesh material
	/// </summary>
	public bool UseTriplanarForMesh;

	public Shader TerrainShader;
	public Shader MeshShader;
	public bool UseParallaxMapping = true;
	public bool UseHeightMapBlend = true;
	public bool UseCliffs;
	public bool UseMetallicMap;
	[Range(-10f, 40f)] public float ClifH = 10f;
	[Range(0f, 3f)] public int CliffMaterialID;
	[Range(0f, 1f)] public float CliffAngle;
	public float TextureScale = 100;
	/// <summary>
	/// Source materials, one per terrain layer; the loops read at most the first eight. Material i
	/// goes to helper i / 4 and channel i % 4 of that helper.
	/// </summary>
	public Material[] MaterialsToSet;
	public Texture2DArray SplatArray;
	public Texture2DArray NormalArray;

	/// <summary>
	/// Placeholder splat textures; they are used only when the array has at least as many entries
	/// as MaterialsToSet.
	/// </summary>
	public Texture2D[] Dummy;
	public Texture2D[] DummyNormal;

	public Material PreparedTerrainMaterial;
	public Material PreparedMeshMaterial;

	#endregion

	#region render textures

	//combined
	public RenderToTextureCombine[] CombinedHeightMap = new RenderToTextureCombine[2];
	public RenderToTextureCombine[] CombinedMetallic = new RenderToTextureCombine[2];
	public RenderToTextureCombine[] CombinedSpecular = new RenderToTextureCombine[2];
	public RenderToArrayTexture[] CombinedAlbedoSpecular = new RenderToArrayTexture[2];
	public RenderToArrayTexture[] CombinedNormals = new RenderToArrayTexture[2];

	public RenderToTextureCombine myRenderCamRedPrefab;
	public RenderToTextureCombine myRenderCamAlphaPrefab;
	public RenderToArrayTexture myRenderCamColorPrefab;

	/// <summary>
	/// Shader property names for the control textures; with two names, no more than two control
	/// textures are bound.
	/// </summary>
	private string[] ControlNames = new string[] {"_Control", "_Control2"};

	#endregion

	private static string MaterialPath = "Assets/Materials/Terrain";

	public TerrainData[] AllTerrainsData;
	public Texture2D[] FakeTexture;
	public Texture2D[] FakeTextureN;

	/// <summary>
	/// At play time, only the scene with build index 1 rebinds the control textures and tiling and
	/// refreshes the helpers. The editor path runs only when not playing and the build index is 1
	/// or lower. It also needs the red prefab, because PrepareRenderTextures cannot build helpers
	/// without it.
	/// </summary>
	private void Start()
	{
		//runtime
		if (Application.isPlaying)
		{
			//if runtime scene only
			if (gameObject.scene.buildIndex == 1)
			{
				PrepareForExclusiveMesh();
				RefreshRenderTargetTextures();
			}
		}


		//editor only
		if (Application.isPlaying || gameObject.scene.buildIndex > 1)
		{
			return;
		}

		if (myRenderCamRedPrefab == null)
		{
			return;
		}

		if (myterrain == null)
		{
			myterrain = GetComponent<Terrain>();
		}

		if (myRenderer == null)
		{
			myRenderer = GetComponent<Renderer>();
		}


		// CreateMat must come before PrepareTerrain, since every later step reads
		// PreparedTerrainMaterial.
		CreateMat();
		PrepareTerrain();
	}


	/// <summary>
	/// Collects the GameObjects of all existing helpers in a fixed order: height, metallic,
	/// specular, albedo, normals. Unity's bool conversion drops both null and destroyed entries.
	/// </summary>
	internal System.Collections.Generic.List<GameObject> GetAllRenderTargets()
	{
		System.Collections.Generic.List<GameObject> temp = new System.Collections.Generic.List<GameObject>();

		foreach (RenderToTextureCombine renderTarget in CombinedHeightMap)
		{
			if (renderTarget)
			{
				temp.Add(renderTarget.gameObject);
			}
		}

		foreach (RenderToTextureCombine renderTarget in CombinedMetallic)
		{
			if (renderTarget)
			{
				temp.Add(renderTarget.gameObject);
			}
		}

		foreach (RenderToTextureCombine renderTarget in CombinedSpecular)
		{
			if (renderTarget)
			{
				temp.Add(renderTarget.gameObject);
			}
		}

		foreach (RenderToArrayTexture renderTarget in CombinedAlbedoSpecular)
		{
			if (renderTarget)
			{
				temp.Add(renderTarget.gameObject);
			}
		}

		foreach (RenderToArrayTexture renderTarget in CombinedNormals)
		{
			if (renderTarget)
			{
				temp.Add(renderTarget.gameObject);
			}
		}

		return temp;
	}

	/// <summary>
	/// Tears down everything this component created or linked. It destroys the helper objects, any
	/// root object in this scene named CameraRenderTotextureRoot, the Terrain components listed in
	/// OtherTerrains (the components only, not their GameObjects) and finally this component. Unity
	/// performs these Destroy calls at the end of the frame, not immediately.
	/// </summary>
	public void RemoveMe()
	{
		foreach (RenderToTextureCombine renderTarget in CombinedHeightMap)
		{
			if (renderTarget)
			{
				Destroy(renderTarget.gameObject);
			}
		}

		foreach (RenderToTextureCombine renderTarget in CombinedMetallic)
		{
			if (renderTarget)
			{
				Destroy(renderTarget.gameObject);
			}
		}

		foreach (RenderToTextureCombine renderTarget in CombinedSpecular)
		{
			if (renderTarget)
			{
				Destroy(renderTarget.gameObject);
			}
		}

		foreach (RenderToArrayTexture renderTarget in CombinedAlbedoSpecular)
		{
			if (renderTarget)
			{
				Destroy(renderTarget.gameObject);
			}
		}

		foreach (RenderToArrayTexture renderTarget in CombinedNormals)
		{
			if (renderTarget)
			{
				Destroy(renderTarget.gameObject);
			}
		}

		foreach (GameObject rootGameObject in gameObject.scene.GetRootGameObjects())
		{
			if (rootGameObject.name == "CameraRenderTotextureRoot")
			{
				Destroy(rootGameObject);
			}
		}

		foreach (Terrain terrain in OtherTerrains)
		{
			Destroy(terrain);
		}

		Destroy(this);
	}

	/// <summary>
	/// Copies each source material's main texture offset and scale into the matching splat
	/// prototype. Index i must exist in the terrain's prototype array. Procedural materials are
	/// rebuilt first, unless they are already processing.
	/// </summary>
	public void SetTilings()
	{
		MyTiling = GetTiling();
		SplatPrototype[] mySplats = myterrain.terrainData.splatPrototypes;
		for (int i = 0; i < MaterialsToSet.Length && i < 8; i++)
		{
			ProceduralMaterial pmat = MaterialsToSet[i] as ProceduralMaterial;
			if (pmat && !pmat.isProcessing)
			{
				pmat.RebuildTextures();
			}

			Texture tex = MaterialsToSet[i].mainTexture;
			if (tex != null)
			{
				mySplats[i].tileOffset = MaterialsToSet[i].mainTextureOffset;
				mySplats[i].tileSize = MaterialsToSet[i].mainTextureScale;
			}
		}

		// The modified array is assigned back so that the terrain takes up the new tile values.
		myterrain.terrainData.splatPrototypes = mySplats;
	} //use only from editor

	/// <summary>
	/// Returns one entry per source material, not capped at eight.
	/// </summary>
	public Vector2[] GetTiling()
	{
		return MaterialsToSet.Select(d => d.mainTextureScale).ToArray();
	}

	/// <summary>
	/// A terrain 500 units wide yields 500, which SetupKeywords then writes to _UVScale; without a
	/// terrain, the serialized TextureScale is used.
	/// </summary>
	public float GetScale()
	{
		if (myterrain)
		{
			return myterrain.terrainData.size.x;
		}

		return this.TextureScale;
	}

	/// <summary>
	/// Forces the terrain to use a custom material. It then ensures PreparedTerrainMaterial uses
	/// the ImpossibleTerrainNew shader, replacing the material with a new one when it is missing or
	/// built on another shader.
	/// </summary>
	public void CreateMat()
	{
		if (myterrain == null)
		{
			myterrain = GetComponent<Terrain>();
		}

		myterrain.materialType = Terrain.MaterialType.Custom;

		// Shader.Find is called only when the cached shader is missing or has the wrong name.
		if (TerrainShader == null || TerrainShader.name != "Terrain/ImpossibleTerrainNew")
		{
			TerrainShader = Shader.Find("Terrain/ImpossibleTerrainNew");
		}

		// create material if requested
		if (PreparedTerrainMaterial == null)
		{
			TryLoad(ref PreparedTerrainMaterial, TerrainShader);
		}

		// check if material matches requested shader
		if (PreparedTerrainMaterial == null || PreparedTerrainMaterial.shader.name != "Terrain/ImpossibleTerrainNew")
		{
			PreparedTerrainMaterial = new Material(TerrainShader);
		}

		SaveToAsset(ref PreparedTerrainMaterial, TerrainShader);
	}

	void TryLoad(ref Material material, Shader shader)
	{
	}

	void SaveToAsset(ref Material material, Shader shader)
	{
	}

	/// <summary>
	/// Makes PreparedMeshMaterial use the plain or triplanar mesh shader and fills it by copying
	/// every property value from PreparedTerrainMaterial. It must therefore run after the terrain
	/// material has been filled, as in PrepareTerrain. The result is assigned to this object's
	/// renderer.
	/// </summary>
	public void CreateMeshMat()
	{
		string shaderName = UseTriplanarForMesh ? "Terrain/TerrainMeshTriplanarShader35" : "Terrain/TerrainMeshShader35";
		if (MeshShader == null || MeshShader.name != shaderName)
		{
			MeshShader = Shader.Find(shaderName);
		}

		TryLoad(ref PreparedMeshMaterial, MeshShader);
		// An existing material keeps its identity and only has its shader swapped before the copy;
		// a new one is created only when none exists.
		if (PreparedMeshMaterial == null || PreparedMeshMaterial.shader.name != shaderName)
		{
			if (PreparedTerrainMaterial)
			{
				if (PreparedMeshMaterial == null)
				{
					PreparedMeshMaterial = new Material(MeshShader);
				}

				PreparedMeshMaterial.shader = MeshShader;
				PreparedMeshMaterial.CopyPropertiesFromMaterial(PreparedTerrainMaterial);
			}
			else
			{
				PreparedMeshMaterial = new Material(MeshShader);
			}
		}
		else
		{
			PreparedMeshMaterial.CopyPropertiesFromMaterial(PreparedTerrainMaterial);
		}

		if (myRenderer == null)
		{
			myRenderer = GetComponent<Renderer>();
		}

		if (myRenderer)
		{
			myRenderer.sharedMaterial = PreparedMeshMaterial;
		}

		SaveToAsset(ref PreparedMeshMaterial, MeshShader);
	}

	#region Uber Code

	/// <summary>
	/// Creates, under a shared scene root, the helper objects that the terrain shader's properties
	/// call for. Each slot is filled only while it is null, so repeated calls reuse the existing
	/// helpers. Every helper receives the same MaterialsToSet array reference.
	/// </summary>
	public void PrepareRenderTextures()
	{
		if (myRenderCamRedPrefab == null)
		{
			return;
		}

		if (_cameraRoot == null)
		{
			// GameObject.Find searches only active objects in loaded scenes, so every terrain in
			// those scenes shares a single root.
			GameObject camRootGameObject = GameObject.Find("CameraRenderTotextureRoot");
			if (camRootGameObject == null)
			{
				camRootGameObject = new GameObject("CameraRenderTotextureRoot");
				_cameraRoot = camRootGameObject.transform;
			}
			else
			{
				_cameraRoot = camRootGameObject.transform;
			}
		}

		if (PreparedTerrainMaterial.HasProperty("_CombinedHeightMap0"))
		{
			if (CombinedHeightMap[0] == null)
			{
				CombinedHeightMap[0] = Instantiate(myRenderCamRedPrefab);
				CombinedHeightMap[0].transform.parent = _cameraRoot;
				CombinedHeightMap[0].MyMaterials = MaterialsToSet;
			}

			if (CombinedHeightMap[1] == null && MaterialsToSet.Length > 4)
			{
				CombinedHeightMap[1] = Instantiate(myRenderCamRedPrefab);
				CombinedHeightMap[1].transform.parent = _cameraRoot;
				CombinedHeightMap[1].MyMaterials = MaterialsToSet;
			}
		}

		// Metallic helpers exist only when UseMetallicMap is set. Height and metallic use the
		// red-channel prefab, specular uses the alpha prefab, and albedo and normals use the color
		// prefab.
		if (UseMetallicMap && PreparedTerrainMaterial.HasProperty("_CombinedMetallic0"))
		{
			if (CombinedMetallic[0] == null)
			{
				CombinedMetallic[0] = Instantiate(myRenderCamRedPrefab);
				CombinedMetallic[0].transform.parent = _cameraRoot;
				CombinedMetallic[0].MyMaterials = MaterialsToSet;
			}

			if (CombinedMetallic[1] == null && MaterialsToSet.Length > 4)
			{
				CombinedMetallic[1] = Instantiate(myRenderCamRedPrefab);
				CombinedMetallic[1].transform.parent = _cameraRoot;
				CombinedMetallic[1].MyMaterials = MaterialsToSet;
			}
		}

		if (PreparedTerrainMaterial.HasProperty("_CombinedSpecular0"))
		{
			if (CombinedSpecular[0] == null)
			{
				CombinedSpecular[0] = Instantiate(myRenderCamAlphaPrefab);
				CombinedSpecular[0].transform.parent = _cameraRoot;
				CombinedSpecular[0].MyMaterials = MaterialsToSet;
			}

			if (CombinedSpecular[1] == null && MaterialsToSet.Length > 4)
			{
				CombinedSpecular[1] = Instantiate(myRenderCamAlphaPrefab);
				CombinedSpecular[1].transform.parent = _cameraRoot;
				CombinedSpecular[1].MyMaterials = MaterialsToSet;
			}
		}

		if (UseRenderTexturesForAlbedo && PreparedTerrainMaterial.HasProperty("_MySplatArray"))
		{
			if (CombinedAlbedoSpecular[0] == null)
			{
				CombinedAlbedoSpecular[0] = Instantiate(myRenderCamColorPrefab);
				CombinedAlbedoSpecular[0].transform.parent = _cameraRoot;
				CombinedAlbedoSpecular[0].MyMaterials = MaterialsToSet;
			}

			if (CombinedAlbedoSpecular[1] == null && MaterialsToSet.Length > 4)
			{
				CombinedAlbedoSpecular[1] = Instantiate(myRenderCamColorPrefab);
				CombinedAlbedoSpecular[1].transform.parent = _cameraRoot;
				CombinedAlbedoSpecular[1].MyMaterials = MaterialsToSet;
			}

			if (CombinedNormals[0] == null)
			{
				CombinedNormals[0] = Instantiate(myRenderCamColorPrefab);
				CombinedNormals[0].transform.parent = _cameraRoot;
				CombinedNormals[0].MyMaterials = MaterialsToSet;
			}

			if (CombinedNormals[1] == null && MaterialsToSet.Length > 4)
			{
				CombinedNormals[1] = Instantiate(myRenderCamColorPrefab);
				CombinedNormals[1].transform.parent = _cameraRoot;
				CombinedNormals[1].MyMaterials = MaterialsToSet;
			}
		}
	}

	/// <summary>
	/// Builds fresh splat prototypes for the first eight materials and assigns them to the terrain.
	/// The textures are placeholders: a Dummy or DummyNormal entry when those arrays cover all
	/// materials, otherwise a new 64x64 ARGB32 texture with mipmaps, created on every call.
	/// </summary>
	private SplatPrototype[] SetupSplats()
	{
		SplatPrototype[] mySplats = new SplatPrototype[MaterialsToSet.Length];
		for (int i = 0; i < MaterialsToSet.Length && i < 8; i++)
		{
			//assign dummy splat texture
			mySplats[i] = new SplatPrototype();
			if (Dummy.Length >= MaterialsToSet.Length && Dummy[i])
			{
				mySplats[i].texture = Dummy[i];
			}
			else
			{
				mySplats[i].texture = new Texture2D(64, 64, TextureFormat.ARGB32, true);
			}

			//assign dummy normal
			if (DummyNormal.Length >= MaterialsToSet.Length && DummyNormal[i])
			{
				mySplats[i].normalMap = DummyNormal[i];
			}
			else
			{
				mySplats[i].normalMap = new Texture2D(64, 64, TextureFormat.ARGB32, true);
			}
		}

		if (myterrain)
		{
			myterrain.terrainData.splatPrototypes = mySplats;
		}

		return mySplats;
	}

	/// <summary>
	/// With render-texture albedo, the arrays are cleared so that ApplyRenderTextures binds the
	/// helpers instead.
	/// </summary>
	private void SetupArrayTextures()
	{
		if (UseRenderTexturesForAlbedo)
		{
			SplatArray = null;
			NormalArray = null;
			return;
		}

		// The array formats follow the first placeholder texture and default to DXT5.
		// Graphics.CopyTexture needs each source texture to match the array's size and format.
		TextureFormat splatFormat = TextureFormat.DXT5;
		if (Dummy.Length > 0)
		{
			splatFormat = Dummy[0].format;
		}

		TextureFormat normalFormat = TextureFormat.DXT5;
		if (DummyNormal.Length > 0)
		{
			normalFormat = DummyNormal[0].format;
		}

		// The size comes from the first material's texture, with one slice per material. An
		// existing array is kept as is, even if that size has since changed.
		Texture tex = MaterialsToSet[0].GetTexture("_MainTex");
		if (tex != null && SplatArray == null)
		{
			SplatArray = new Texture2DArray(tex.width, tex.height, MaterialsToSet.Length, splatFormat, true);
		}

		tex = MaterialsToSet[0].GetTexture("_BumpMap");
		if (tex != null && NormalArray == null)
		{
			NormalArray = new Texture2DArray(tex.width, tex.height, MaterialsToSet.Length, normalFormat, true);
		}
	}

	/// <summary>
	/// Binds each helper's render texture to the matching combined property, or binds the
	/// Texture2DArrays when render-texture albedo is off. It then refreshes the helpers. Without
	/// _CombinedHeightMap0 on the shader, nothing is bound at all.
	/// </summary>
	private void ApplyRenderTextures()
	{
		if (!PreparedTerrainMaterial.HasProperty("_CombinedHeightMap0"))
		{
			return;
		}

		// heightmap
		//assign combined textures
		if (CombinedHeightMap[0] && PreparedTerrainMaterial.HasProperty("_CombinedHeightMap0"))
		{
			PreparedTerrainMaterial.SetTexture("_CombinedHeightMap0", CombinedHeightMap[0].renderTexture);
		}

		if (CombinedHeightMap[1] && PreparedTerrainMaterial.HasProperty("_CombinedHeightMap1"))
		{
			PreparedTerrainMaterial.SetTexture("_CombinedHeightMap1", CombinedHeightMap[1].renderTexture);
		}

		//mettalic and ao
		if (UseMetallicMap)
		{
			if (CombinedMetallic[0] && PreparedTerrainMaterial.HasProperty("_CombinedMetallic0"))
			{
				PreparedTerrainMaterial.SetTexture("_CombinedMetallic0", CombinedMetallic[0].renderTexture);
			}

			if (CombinedMetallic[1] && PreparedTerrainMaterial.HasProperty("_CombinedMetallic1"))
			{
				PreparedTerrainMaterial.SetTexture("_CombinedMetallic1", CombinedMetallic[1].renderTexture);
			}
		}

		//spec and smoothness
		if (CombinedSpecular[0] && PreparedTerrainMaterial.HasProperty("_CombinedSpecular0"))
		{
			PreparedTerrainMaterial.SetTexture("_CombinedSpecular0", CombinedSpecular[0].renderTexture);
		}

		if (CombinedSpecular[1] && PreparedTerrainMaterial.HasProperty("_CombinedSpecular1"))
		{
			PreparedTerrainMaterial.SetTexture("_CombinedSpecular1", CombinedSpecular[1].renderTexture);
		}

		if (UseRenderTexturesForAlbedo)
		{
			// albedo
			if (CombinedAlbedoSpecular[0] && PreparedTerrainMaterial.HasProperty("_MySplatArray"))
			{
				PreparedTerrainMaterial.SetTexture("_MySplatArray", CombinedAlbedoSpecular[0].renderTexture);
			}

			// normal
			if (CombinedNormals[0] && PreparedTerrainMaterial.HasProperty("_MyNormalArray"))
			{
				PreparedTerrainMaterial.SetTexture("_MyNormalArray", CombinedNormals[0].renderTexture);
			}
		}
		else
		{
			if (NormalArray != null && PreparedTerrainMaterial.HasProperty("_MyNormalArray"))
			{
				PreparedTerrainMaterial.SetTexture("_MyNormalArray", NormalArray);
			}

			if (SplatArray != null && PreparedTerrainMaterial.HasProperty("_MySplatArray"))
			{
				PreparedTerrainMaterial.SetTexture("_MySplatArray", SplatArray);
			}
		}

		RefreshRenderTargetTextures();
	}

	/// <summary>
	/// Coroutine that waits until the render texture exists on the GPU before binding it under
	/// property v on both materials.
	/// </summary>
	System.Collections.IEnumerator WaitForCreated(string v, RenderTexture renderTexture)
	{
		yield return new WaitUntil(() => renderTexture.IsCreated());
		PreparedTerrainMaterial.SetTexture(v, renderTexture);
		PreparedMeshMaterial.SetTexture(v, renderTexture);
	}

	/// <summary>
	/// Writes the UV scale and toggles the shader keywords. Each keyword is disabled explicitly
	/// when its flag is off, so clearing a flag removes a keyword that was set earlier.
	/// </summary>
	private void SetupKeywords()
	{
		TextureScale = GetScale();
		if (PreparedTerrainMaterial.HasProperty("_UVScale"))
		{
			PreparedTerrainMaterial.SetFloat("_UVScale", TextureScale);
		}

		//keywords
		if (UseParallaxMapping)
		{
			PreparedTerrainMaterial.EnableKeyword("Parallax_Mapping");
		}
		else
		{
			PreparedTerrainMaterial.DisableKeyword("Parallax_Mapping");
		}

		if (UseMetallicMap)
		{
			PreparedTerrainMaterial.EnableKeyword("Metallic_Map");
		}
		else
		{
			PreparedTerrainMaterial.DisableKeyword("Metallic_Map");
		}

		if (UseHeightMapBlend)
		{
			PreparedTerrainMaterial.EnableKeyword("HEIGHTMAPBLEND");
		}
		else
		{
			PreparedTerrainMaterial.DisableKeyword("HEIGHTMAPBLEND");
		}

		if (UseCliffs)
		{
			PreparedTerrainMaterial.EnableKeyword("CLIFF_ON");
			PreparedTerrainMaterial.SetFloat("_CliffScale", CliffAngle);
			PreparedTerrainMaterial.SetFloat("_CliffH", ClifH);

			// Turns the ID into a one-hot channel mask; for example, ID 2 gives (0, 0, 1, 0). Any
			// value outside 0 to 3 leaves the previous vector in place.
			switch (CliffMaterialID)
			{
				case 0:
					PreparedTerrainMaterial.SetVector("_CliffMaterialID", new Vector4(1, 0, 0, 0));
					break;
				case 1:
					PreparedTerrainMaterial.SetVector("_CliffMaterialID", new Vector4(0, 1, 0, 0));
					break;
				case 2:
					PreparedTerrainMaterial.SetVector("_CliffMaterialID", new Vector4(0, 0, 1, 0));
					break;
				case 3:
					PreparedTerrainMaterial.SetVector("_CliffMaterialID", new Vector4(0, 0, 0, 1));
					break;
			}
		}
		else
		{
			PreparedTerrainMaterial.DisableKeyword("CLIFF_ON");
		}
	}

	/// <summary>
	/// Gives every non-null terrain in OtherTerrains the same material instance and a copy of this
	/// terrain's splat prototypes. The renderers in OtherRenderers receive the terrain material
	/// itself, not PreparedMeshMaterial.
	/// </summary>
	public void SetForOthers()
	{
		foreach (Terrain terrain in OtherTerrains)
		{
			if (terrain == null)
			{
				continue;
			}

			terrain.materialType = Terrain.MaterialType.Custom;
			terrain.materialTemplate = PreparedTerrainMaterial;
			terrain.terrainData.splatPrototypes = myterrain.terrainData.splatPrototypes;
		}

		foreach (MeshRenderer myRenderer in OtherRenderers)
		{
			myRenderer.sharedMaterial = PreparedTerrainMaterial;
		}
	}

	/// <summary>
	/// For each of the first eight materials, distributes its textures to three places: the
	/// numbered properties of the terrain material, the splat prototypes' tile values, and either
	/// the texture arrays or the helpers. For example, material 5 gives t = 1 and n = 1, so it
	/// feeds channel 1 of each combined helper in slot 1.
	/// </summary>
	public void SetupMaterialTextures(SplatPrototype[] mySplats)
	{
		for (int i = 0; i < MaterialsToSet.Length && i < 8; i++)
		{
			int t = i / 4;
			int n = i % 4;
			ProceduralMaterial pmat = MaterialsToSet[i] as ProceduralMaterial;
			if (pmat && !pmat.isProcessing)
			{
				pmat.RebuildTextures();
			}

			Texture[] texturesz = null;
			if (pmat)
			{
				texturesz = pmat.GetGeneratedTextures();
			}

			Texture tex = MaterialsToSet[i].GetTexture("_MainTex");
			if (tex != null)
			{
				// assign albedo
				if (MaterialsToSet[i].HasProperty("_MySplat" + i))
				{
					PreparedTerrainMaterial.SetTexture("_MySplat" + i, tex);
				}

				mySplats[i].tileOffset = MaterialsToSet[i].GetTextureOffset("_MainTex");
				mySplats[i].tileSize = MaterialsToSet[i].GetTextureScale("_MainTex");

				if (PreparedTerrainMaterial.HasProperty("_MySplatArray") && !UseRenderTexturesForAlbedo)
				{
					// The loop copies one level per mip down to 1x1. For a 1024-wide texture, log2
					// gives 10, so levels 0 to 10 (eleven copies) go into slice i.
					int mm = (int) Mathf.Log(tex.width, 2);

					for (int s = 0; s < mm + 1; s++)
					{
						Graphics.CopyTexture(tex, 0, s, SplatArray, i, s);
					}
				}

				if (CombinedAlbedoSpecular[t])
				{
					CombinedAlbedoSpecular[t].MyTextures[n] = tex;
				}
			}

			// assign metallic AO and smoothness
			if (MaterialsToSet[i].HasProperty("_MetallicGlossMap"))
			{
				tex = MaterialsToSet[i].GetTexture("_MetallicGlossMap");
				if (tex != null)
				{
					string s = "_MetallicGlossMap" + i;
					if (PreparedTerrainMaterial.HasProperty(s))
					{
						PreparedTerrainMaterial.SetTexture(s, tex);
					}

					if (CombinedMetallic[t] != null)
					{
						// The metallic/gloss texture feeds both the metallic and the specular
						// helper at channel n.
						CombinedMetallic[t]._myMat.SetTexture("_MainTex" + n, tex);
					}

					if (CombinedSpecular[t] != null)
					{
						CombinedSpecular[t]._myMat.SetTexture("_MainTex" + n, tex);
					}
				}
			}

			//assign Parallax
			if (MaterialsToSet[i].HasProperty("_Parallax"))
			{
				float tempP = MaterialsToSet[i].GetFloat("_Parallax");
				string s = "_Parallax" + i;
				if (PreparedTerrainMaterial.HasProperty(s))
				{
					PreparedTerrainMaterial.SetFloat(s, tempP);
				}
			}

			if (MaterialsToSet[i].HasProperty("_ParallaxMap"))
			{
				tex = null;
				if (texturesz != null)
				{
					// For procedural materials, a generated texture whose name contains "Height"
					// takes precedence over the material's _ParallaxMap.
					tex = texturesz.FirstOrDefault(d => d.name.Contains("Height"));
				}

				if (tex == null)
				{
					tex = MaterialsToSet[i].GetTexture("_ParallaxMap");
				}

				if (tex != null)
				{
					string s = "_ParallaxMap" + i;
					if (PreparedTerrainMaterial.HasProperty(s))
					{
						PreparedTerrainMaterial.SetTexture(s, tex);
					}

					//assign combined height map for parallax
					if (CombinedHeightMap[t])
					{
						CombinedHeightMap[t]._myMat.SetTexture("_MainTex" + n, tex);
					}
				}
			}

			// normals
			tex = MaterialsToSet[i].GetTexture("_BumpMap");
			if (tex != null)
			{
				PreparedTerrainMaterial.SetTexture("_MyNormal" + i, tex);
				if (PreparedTerrainMaterial.HasProperty("_MyNormalArray") && !UseRenderTexturesForAlbedo)
				{
					int mm = (int) Mathf.Log(tex.width, 2);

					for (int s = 0; s < mm + 1; s++)
					{
						Graphics.CopyTexture(tex, 0, s, NormalArray, i, s);
					}
				}

				if (CombinedNormals[t])
				{
					CombinedNormals[t].MyTextures[n] = tex;
				}
			}
		}
	}

	/// <summary>
	/// Order matters here. Helpers must exist before SetupMaterialTextures writes into them. The
	/// prototypes it fills are created by SetupSplats. The arrays must exist before the copies. The
	/// mesh material copies the terrain material only after it has been filled. SetForOthers runs
	/// last, because it copies this terrain's final prototypes.
	/// </summary>
	public void PrepareTerrain()
	{
		if (myterrain == null)
		{
			myterrain = GetComponent<Terrain>();
		}

		PrepareRenderTextures();

		SplatPrototype[] mySplats = SetupSplats();
		SetupArrayTextures();
		SetupMaterialTextures(mySplats);
		SetupKeywords();
		ApplyRenderTextures();
		CreateMeshMat();

		PrepareForExclusiveMesh();

		if (myterrain)
		{
			myterrain.materialTemplate = PreparedTerrainMaterial;
		}

		if (myterrain)
		{
			// Reassigned here because SetupMaterialTextures changed the tile values after
			// SetupSplats had assigned the prototypes.
			myterrain.terrainData.splatPrototypes = mySplats;
		}

		SetForOthers();
	}

	#endregion

	/// <summary>
	/// Uses reflection to call TerrainData's non-public instance method GetAlphamapTexture with
	/// control index i. It returns null when that method is not found, or when the result is not a
	/// Texture2D.
	/// </summary>
	private Texture2D CopySplatTexture(TerrainData tData, int i)
	{
#pragma warning disable 0618
		MethodInfo methodGetAlphamapTexture = tData.GetType().GetMethod("GetAlphamapTexture", BindingFlags.NonPublic | BindingFlags.Instance);
#pragma warning restore 0618
		if (methodGetAlphamapTexture == null)
		{
			return null;
		}

		int tD = tData.alphamapLayers / 4;
		object[] args = new object[] {i};
		object o = methodGetAlphamapTexture.Invoke(tData, args);

		Texture2D realControlTexture = methodGetAlphamapTexture.Invoke(tData, args) as Texture2D;


		return realControlTexture;
	}

	/// <summary>
	/// Fills MyControls with one texture per four alphamap layers, capped at the number of
	/// ControlNames. For example, 3 layers give 1, 6 layers give (6 + 3) / 4 = 2, and 12 layers are
	/// capped at 2. Slots that are already set are kept.
	/// </summary>
	private void PrepareControlTextures()
	{
		if (myterrain == null)
		{
			return;
		}

		if (MyControls == null || MyControls.Length == 0)
		{
			MyControls = new Texture2D[Mathf.Min((myterrain.terrainData.alphamapLayers + 3) / 4, ControlNames.Length)];
		}

		for (int i = 0; i < MyControls.Length; i++)
		{
			if (MyControls[i] == null)
			{
				MyControls[i] = CopySplatTexture(myterrain.terrainData, i);
			}
		}
	}

	/// <summary>
	/// Prepares the mesh material: binds the control textures to _Control and _Control2 and writes
	/// each material's tiling into _Splat{i}_ST. PreparedMeshMaterial must already exist; at
	/// runtime, the serialized one is used.
	/// </summary>
	public void PrepareForExclusiveMesh()
	{
		//control texture
		PrepareControlTextures();
		if (MyControls != null)
		{
			for (int i = 0; i < MyControls.Length; i++)
			{
				PreparedMeshMaterial.SetTexture(ControlNames[i], MyControls[i]);
			}
		}


		//assign uv
		Vector4 uv = new Vector4();

		uv.z = 0; //z and w are not used in mesh shader - used for chunks
		uv.w = 0;

		// Only the scale is carried over; x and y hold the tiling, while the offset stays zero.
		MyTiling = GetTiling();
		for (int i = 0; i < MyTiling.Length; i++)
		{
			string s = "_Splat" + i + "_ST";
			uv.x = MyTiling[i].x;
			uv.y = MyTiling[i].y;
			PreparedMeshMaterial.SetVector(s, uv);
		}

		//assigns mesh
		if (myRenderer)
		{
			myRenderer.sharedMaterial = PreparedMeshMaterial;
		}
	}

	/// <summary>
	/// Repeats the array copy from SetupMaterialTextures, so that rebaked source textures reach
	/// SplatArray and NormalArray.
	/// </summary>
	private void CopyToArray()
	{
		if (UseRenderTexturesForAlbedo)
		{
			return;
		}

		for (int i = 0; i < MaterialsToSet.Length && i < 8; i++)
		{
			Texture tex = MaterialsToSet[i].GetTexture("_MainTex");
			if (tex != null && PreparedTerrainMaterial.HasProperty("_MySplatArray"))
			{
				int mm = (int) Mathf.Log(tex.width, 2);

				for (int s = 0; s < mm + 1; s++)
				{
					Graphics.CopyTexture(tex, 0, s, SplatArray, i, s);
				}
			}

			tex = MaterialsToSet[i].GetTexture("_BumpMap");
			if (tex != null && PreparedTerrainMaterial.HasProperty("_MyNormalArray"))
			{
				int mm = (int) Mathf.Log(tex.width, 2);

				for (int s = 0; s < mm + 1; s++)
				{
					Graphics.CopyTexture(tex, 0, s, NormalArray, i, s);
				}
			}
		}
	}

	/// <summary>
	/// Refreshes both slots of every helper kind. Albedo and normal helpers are refreshed only in
	/// render-texture mode.
	/// </summary>
	public void RefreshRenderTargetTextures()
	{
		for (int i = 0; i < 2; i++)
		{
			if (CombinedHeightMap[i])
			{
				CombinedHeightMap[i].Refresh();
			}

			if (CombinedMetallic[i])
			{
				CombinedMetallic[i].Refresh();
			}

			if (CombinedSpecular[i])
			{
				CombinedSpecular[i].Refresh();
			}

			if (UseRenderTexturesForAlbedo)
			{
				if (CombinedAlbedoSpecular[i])
				{
					CombinedAlbedoSpecular[i].Refresh();
				}

				if (CombinedNormals[i])
				{
					CombinedNormals[i].Refresh();
				}
			}
		}
	}

	//procedurals
	private bool[] _processing = new bool[8], _readable = new bool[8];

	/// <summary>
	/// Detects when a procedural material finishes baking: isProcessing changing from true to false
	/// triggers a helper refresh and a new array copy. A non-procedural result returns at once.
	/// Every path returns true.
	/// </summary>
	private bool CheckIfBaked(Material material, int i)
	{
		ProceduralMaterial m = (ProceduralMaterial) material;
		if (m == null)
		{
			return true;
		}

		//check if still processing
		bool p = m.isProcessing;
		if (p != _processing[i])
		{
			_processing[i] = p;
			if (!p)
			{
				RefreshRenderTargetTextures();
				CopyToArray();
			}
		}

		return true;
	}
}
