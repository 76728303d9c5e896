using System;
using UnityEngine;
using UnityEngine.Rendering;
using System.IO;

#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
public class RenderToArrayTexture : MonoBehaviour
{
    private static string RenderTexturesPath = "Assets/Textures/RenderTextures";
    public Mesh mesh;
    public Shader shad;
    public Material _myMat;
    public Camera MyCam;
    public RenderTexture renderTexture;
    public bool RenderOnce;
    public Material[] MyMaterials;
    public Texture[] MyTextures = new Texture[4];

    bool[] _processing = new bool[8];
    bool _refreshOnce=true;
	void Awake ()
    {
        if (gameObject.scene.buildIndex > 1)
        {
            return;
        }
        MyCam = GetComponent<Camera>();
        if (mesh == null)
        {
            mesh = new Mesh();
            mesh.vertices = new Vector3[] { new Vector3(-1, -1, 0), new Vector3(1, -1, 0), new Vector3(-1, 1, 0), new Vector3(1, 1, 0) };
            mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
            mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
        }
        if (renderTexture == null)
        {
            TryLoad();
        }


        if (renderTexture == null)
        {
            renderTexture = new RenderTexture(1024, 1024, 0, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.Linear);
            if (MyTextures != null && MyTextures.Length > 0 && MyTextures[0] != null)
            {
                renderTexture.name = "Runtime_"+Path.GetFileName(shad.name)+"_" + this.gameObject.scene.name + "_" + MyTextures[0].name;
            }
            else
            {
                renderTexture.name = "Runtime_" + Path.GetFileName(shad.name) + "_" + this.gameObject.scene.name;
            }
            renderTexture.dimension = TextureDimension.Tex2DArray;
            renderTexture.wrapMode = TextureWrapMode.Repeat;
            renderTexture.useMipMap = true;
        }
        renderTexture.autoGenerateMips = true;
        renderTexture.volumeDepth = 4;
        renderTexture.Create();

        SaveToAsset();
        MyCam.targetTexture = renderTexture;
        if (_myMat == null) _myMat = new Material(shad);

    }

    void TryLoad()
    {
#if UNITY_EDITOR

        if (!Application.isPlaying && MyTextures[0] != null)
        {
            renderTexture = AssetDatabase.LoadAssetAtPath<RenderTexture>(RenderTexturesPath + "/" + Path.GetFileName(shad.name) + "_" +this.gameObject.scene.name +"_"+ MyTextures[0].name+".renderTexture");
        }
#endif

    }

    void SaveToAsset()
    {
#if UNITY_EDITOR
        if (!Application.isPlaying)
        {
            if (renderTexture.name.Contains("Runtime_") && MyTextures[0] != null)
            {
                renderTexture.name = Path.GetFileName(shad.name) + "_" + this.gameObject.scene.name + "_" + MyTextures[0].name;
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

    void OnDestroy()
    {
        if (!Application.isPlaying) return;
        if (renderTexture)
        {
            renderTexture.DiscardContents();
            renderTexture.Release();
        }
    }

    public void Refresh()
    {

        RenderOnce = true;
        MyCam.enabled = true;
    }

    public void OnPostRender()
    {

        if (mesh && RenderOnce)
        {
            for (int i = 0; i < MyTextures.Length; i++)
            {
                if (MyTextures[i])
                {
                    _myMat.SetTexture("_MainTex1", MyTextures[i]);
                    _myMat.SetPass(0);
                    Graphics.SetRenderTarget(renderTexture, 0, CubemapFace.Unknown, i);
                    Graphics.DrawMeshNow(mesh, Vector3.forward, Quaternion.identity);
                }
            }
        }
        RenderOnce = false;
        MyCam.enabled = false;
    }

}
