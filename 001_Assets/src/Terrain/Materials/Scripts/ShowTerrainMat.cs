using System;
using UnityEngine;
using System.Linq;
using UnityEngine.Rendering;

#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
public class ShowTerrainMat : MonoBehaviour
{
    public Shader TerrainShader;

    public bool UseParallaxMapping = true;
    public bool UseHeightMapBlend = true;
    public bool UseMetallicMap = true;
    [Range(-10, 40)] public float ClifH = 10;

    [Range(0, 3)] public int CliffMaterialID;
    [Range(0, 1)] public float CliffAngle;

    public float TextureScale = 100;

    public Material[] MaterialsToSet;
    public RenderToTextureCombine[] CombinedHeightMap = new RenderToTextureCombine[2];
    public RenderToTextureCombine[] CombinedMetallic = new RenderToTextureCombine[2];
    public RenderToTextureCombine[] CombinedSpecular = new RenderToTextureCombine[2];

    public Texture2D[] Dummy;
    public Texture2D[] DummyNormal;
    bool[] _processing = new bool[8];
    bool[] _readable = new bool[8];
    private Terrain myterrain;
    Material newMAt;
    public bool UseCliffs;
    public RenderToTextureCombine myRenderCamRedPrefab;
    public RenderToTextureCombine myRenderCamAlphaPrefab;
    Transform _cameraRoot;

    void Awake()
    {
        myterrain = GetComponent<Terrain>();
        CreateMat();
    }

    private void CreateMat()
    {
        myterrain.materialType = Terrain.MaterialType.Custom;
        if (TerrainShader == null)
        {
            TerrainShader = Shader.Find("Terrain/ImpossibleTerrain");
        }

        newMAt = new Material(TerrainShader);

    }
    void Start()
    {
        PrepareTerrain();
    }

    public void PrepareRenderTextures()
    {

        if (_cameraRoot == null)
        {
            var f = GameObject.Find("CameraRenderTotextureRoot");
            if (f == null)
            {
                f = new GameObject("CameraRenderTotextureRoot");
                _cameraRoot = f.transform;
            }
            else
            {
                _cameraRoot = f.transform;
            }
        }

        if (CombinedHeightMap[0] == null)
        {
            CombinedHeightMap[0] = Instantiate(myRenderCamRedPrefab);
            CombinedHeightMap[0].transform.parent = _cameraRoot;
        }
        if (CombinedHeightMap[1] == null)
        {
            CombinedHeightMap[1] = Instantiate(myRenderCamRedPrefab);
            CombinedHeightMap[1].transform.parent=_cameraRoot;
        }
        if (CombinedMetallic[0] == null)
        {
            CombinedMetallic[0] = Instantiate(myRenderCamRedPrefab);
            CombinedMetallic[0].transform.parent = _cameraRoot;
        }
        if (CombinedMetallic[1] == null)
        {
            CombinedMetallic[1] = Instantiate(myRenderCamRedPrefab);
            CombinedMetallic[1].transform.parent = _cameraRoot;
        }
        if (CombinedSpecular[0] == null)
        {
            CombinedSpecular[0] = Instantiate(myRenderCamAlphaPrefab);
            CombinedSpecular[0].transform.parent = _cameraRoot;
        }
        if (CombinedSpecular[1] == null)
        {
            CombinedSpecular[1] = Instantiate(myRenderCamAlphaPrefab);
            CombinedSpecular[1].transform.parent = _cameraRoot;
        }


    }
    public void PrepareTerrain()
    {

        myterrain = GetComponent<Terrain>();
        CreateMat();

        if (newMAt.HasProperty("_CombinedHeightMap0"))
        {
            PrepareRenderTextures();
        }

        var sp = new SplatPrototype[MaterialsToSet.Length];
        for (int i = 0; i < MaterialsToSet.Length && i < 8; i++)
        {
            sp[i] = new SplatPrototype();
            if (Dummy.Length >= MaterialsToSet.Length && Dummy[i])
            {
                sp[i].texture = Dummy[i];
            }
            else
            {
                sp[i].texture = new Texture2D(64, 64, TextureFormat.ARGB32, true);

            }
            if (DummyNormal.Length >= MaterialsToSet.Length && DummyNormal[i])
            {
                sp[i].normalMap = DummyNormal[i];
            }
            else
            {

                sp[i].normalMap = new Texture2D(64, 64, TextureFormat.ARGB32, true);
            }


        }

        for (int i = 0; i < MaterialsToSet.Length && i < 8; i++)
        {

            var n = i / 4;
            var m = i % 4;

            var pr = MaterialsToSet[i] as ProceduralMaterial;
            Texture[] Textures = null;
            if (pr)
            {
                Textures = pr.GetGeneratedTextures();
            }

            Texture tex = MaterialsToSet[i].GetTexture("_MainTex");
            if (tex != null)
            {
                newMAt.SetTexture("_MySplat" + i, tex);

                sp[i].tileOffset = MaterialsToSet[i].GetTextureOffset("_MainTex");
                sp[i].tileSize = MaterialsToSet[i].GetTextureScale("_MainTex");
            }

            if (MaterialsToSet[i].HasProperty("_MetallicGlossMap"))
            {
                tex = MaterialsToSet[i].GetTexture("_MetallicGlossMap");
                if (tex != null)
                {
                    var v = "_MetallicGlossMap" + i;
                    if (newMAt.HasProperty(v))
                    {
                        newMAt.SetTexture(v, tex);
                    }
                    if (CombinedMetallic[n] != null)
                    {

                        CombinedMetallic[n]._myMat.SetTexture("_MainTex" + m, tex);
                        CombinedSpecular[n]._myMat.SetTexture("_MainTex" + m, tex);
                    }

                }

            }
            if (MaterialsToSet[i].HasProperty("_Parallax"))
            {
                var f = MaterialsToSet[i].GetFloat("_Parallax");
                var r = "_Parallax" + i;
                if (newMAt.HasProperty(r))
                {
                    newMAt.SetFloat(r, f);
                }
            }
            if (MaterialsToSet[i].HasProperty("_ParallaxMap"))
            {
                tex = null;
                if (Textures != null)
                {
                    tex = Textures.FirstOrDefault(d => d.name.Contains("Height"));
                }
                if (tex == null)
                {
                    tex = MaterialsToSet[i].GetTexture("_ParallaxMap");
                }
                if (tex != null)
                {
                    var v = "_ParallaxMap" + i;
                    if (newMAt.HasProperty(v))
                    {
                        newMAt.SetTexture(v, tex);
                    }

                    if (CombinedHeightMap[n])
                    {
                        CombinedHeightMap[n]._myMat.SetTexture("_MainTex" + m, tex);
                    }
                }
            }

            tex = MaterialsToSet[i].GetTexture("_BumpMap");
            if (tex != null)
            {
                newMAt.SetTexture("_MyNormal" + i, tex);
            }

        }


        myterrain.materialTemplate = newMAt;

        myterrain.terrainData.splatPrototypes = sp;

        if (newMAt.HasProperty("_CombinedHeightMap0"))
        {
            ApplyRenderTextures();
        }

        if (newMAt.HasProperty("_UVScale")) newMAt.SetFloat("_UVScale", TextureScale);

        if (UseParallaxMapping) newMAt.EnableKeyword("Parallax_Mapping"); else newMAt.DisableKeyword("Parallax_Mapping");
        if (UseMetallicMap) newMAt.EnableKeyword("Metallic_Map"); else newMAt.DisableKeyword("Metallic_Map");
        if (UseHeightMapBlend) newMAt.EnableKeyword("HEIGHTMAPBLEND"); else newMAt.DisableKeyword("HEIGHTMAPBLEND");
        if (UseCliffs)
        {
            newMAt.EnableKeyword("CLIFF_ON");
            newMAt.SetFloat("_CliffScale", CliffAngle);
            newMAt.SetFloat("_CliffH", ClifH);
            switch (CliffMaterialID)
            {
                case 0: newMAt.SetVector("_CliffMaterialID", new Vector4(1, 0, 0, 0)); break;
                case 1: newMAt.SetVector("_CliffMaterialID", new Vector4(0, 1, 0, 0)); break;
                case 2: newMAt.SetVector("_CliffMaterialID", new Vector4(0, 0, 1, 0)); break;
                case 3: newMAt.SetVector("_CliffMaterialID", new Vector4(0, 0, 0, 1)); break;
            }

        }
        else
        {
            newMAt.DisableKeyword("CLIFF_ON");
        }
    }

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


        }



    }

    void ApplyRenderTextures()
    {

        if (CombinedHeightMap[0] && newMAt.HasProperty("_CombinedHeightMap0")) newMAt.SetTexture("_CombinedHeightMap0", CombinedHeightMap[0].renderTexture);
        if (CombinedHeightMap[1] && newMAt.HasProperty("_CombinedHeightMap1")) newMAt.SetTexture("_CombinedHeightMap1", CombinedHeightMap[1].renderTexture);


        if (CombinedMetallic[0] && newMAt.HasProperty("_CombinedMetallic0")) newMAt.SetTexture("_CombinedMetallic0", CombinedMetallic[0].renderTexture);
        if (CombinedMetallic[1] && newMAt.HasProperty("_CombinedMetallic1")) newMAt.SetTexture("_CombinedMetallic1", CombinedMetallic[1].renderTexture);

        if (CombinedSpecular[0] && newMAt.HasProperty("_CombinedSpecular0")) newMAt.SetTexture("_CombinedSpecular0", CombinedSpecular[0].renderTexture);
        if (CombinedSpecular[1] && newMAt.HasProperty("_CombinedSpecular1")) newMAt.SetTexture("_CombinedSpecular1", CombinedSpecular[1].renderTexture);

        RefreshRenderTargetTextures();
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < MaterialsToSet.Length && i < 8; i++)
        {

            CheckIfBaked(MaterialsToSet[i], i);
        }
    }

    bool CheckIfBaked(Material material, int i)
    {
        var pr = material as ProceduralMaterial;
        if (pr == null)
        {
          
            return true;
        }

        var p = pr.isProcessing;

        if (p != _processing[i])
        {
            _processing[i] = p;
            if (p == false)
            {
                RefreshRenderTargetTextures();
            }
        }



        return true;



    }




}
