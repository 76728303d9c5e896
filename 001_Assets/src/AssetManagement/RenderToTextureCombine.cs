using System;
using UnityEngine;
using UnityEngine.Rendering;
using System.IO;

#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
public class RenderToTextureCombine : MonoBehaviour
{
    private static string RenderTexturesPath = "Assets/Textures/RenderTextures";

    public Shader shad;
    public Material _myMat;

    public RenderTexture renderTexture;
    public bool RenderOnce;
    public Material[] MyMaterials;
    bool[] _processing = new bool[8];
    bool _refreshOnce = true;
    void Awake()
    {
        if (gameObject.scene.buildIndex>1)
        {
            return;
        }
        if (renderTexture == null)
        {
            TryLoad();
        }
        if (renderTexture == null)
        {
            renderTexture = new RenderTexture(1024, 1024, 0, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.Linear);
            if (MyMaterials != null && MyMaterials.Length > 0 && MyMaterials[0] != null)
            {
                renderTexture.name = Path.GetFileName(shad.name) + "_" + this.gameObject.scene.name + "_" + MyMaterials[0].name;
            }
            else
            {
                renderTexture.name = Path.GetFileName(shad.name) + "_" + this.gameObject.scene.name;
            }
            renderTexture.wrapMode = TextureWrapMode.Repeat;
            renderTexture.useMipMap = true;
            renderTexture.autoGenerateMips = true;
        }
      
        SaveToAsset();
     
        if (_myMat == null) _myMat = new Material(shad);

    }


    void TryLoad()
    {
#if UNITY_EDITOR

        if (!Application.isPlaying)
        {
            renderTexture = AssetDatabase.LoadAssetAtPath<RenderTexture>(RenderTexturesPath + "/" + Path.GetFileName(shad.name) + "_" + this.gameObject.scene.name + (MyMaterials != null && MyMaterials.Length > 0 ? "_" + MyMaterials[0].name : "") + ".renderTexture");
        }
#endif

    }

    void SaveToAsset()
    {
#if UNITY_EDITOR
        if (!Application.isPlaying)
        {
            if (renderTexture.name.Contains("Runtime_"))
            {
                renderTexture.name = Path.GetFileName(shad.name) + "_" + this.gameObject.scene.name +"_"+ MyMaterials[0].name;
            }
            var uri = AssetDatabase.GetAssetPath(renderTexture);
            if (string.IsNullOrEmpty(uri))
            {
                AssetDatabase.CreateAsset(renderTexture, RenderTexturesPath + "/" + renderTexture.name + ".renderTexture");
            }
            else
            {
                AssetDatabase.SaveAssets();
            }
        }
#endif

    }


    void CheckIfBaked(Material material, int i)
    {
        var pr = material as ProceduralMaterial;
        if (pr == null)
        {
            if (_refreshOnce)
            {
                Refresh();
                _refreshOnce = false;
            }
            return;
        }

        var p = pr.isProcessing;

        if (p != _processing[i])
        {
            _processing[i] = p;
            if (p == false)
            {
                Refresh();
            }
        }
    }
    void OnDestroy()
    {
        if (!Application.isPlaying) return;
        if (renderTexture)
        {
            renderTexture.DiscardContents();
            renderTexture.Release();
        }
    }
    public void Update()
    {
        if (gameObject.scene.buildIndex > 1)
        {
            return;
        }
        if (MyMaterials == null || MyMaterials.Length <= 0) return;
        for (int i = 0; i < MyMaterials.Length && i < 8; i++)
        {

            CheckIfBaked(MyMaterials[i], i);
        }

        if (!renderTexture.IsCreated())
        {
            renderTexture.Create();
            Refresh();
        }

    }

    public void Refresh()
    {
        Graphics.Blit(null, renderTexture, _myMat);
    }


}
