/*
 * Animates the texture offsets of this renderer's own material copy in every LateUpdate. One
 * offset drives the main and bump maps, and another drives the detail albedo and normal maps. Each
 * offset either scrolls steadily at its speed or, in Sin mode, oscillates around zero, using the
 * speed as angular frequency and SinAmp as amplitude.
 */
using UnityEngine;

public class ScrollingUVs : MonoBehaviour 
{
	public bool				MainTextureSin = false;
	public Vector2			MainTextureSpeed = new Vector2(1.0f, 0.0f);
	public Vector2			MainTextureSinAmp = new Vector2(0.0f, 0.0f);

	public bool				DetailTextureSin = false;
	public Vector2			DetailTextureSpeed = new Vector2(1.0f, 0.0f);
	public Vector2			DetailTextureSinAmp = new Vector2(0.0f, 0.0f);

	Material				MyMaterial;
	Vector2					MainOffset = Vector2.zero;
	Vector2					DetailOffset = Vector2.zero;	
	
	void Awake()
	{
		MyMaterial = GetComponent<Renderer>().material;
	}

	void LateUpdate () 
	{
		if (MainTextureSin)
		{
			// Sin mode is recomputed from Time.time rather than accumulated, so the offset stays
			// within plus or minus SinAmp; the default amplitude of zero holds the texture still.
			MainOffset.x = Mathf.Sin(Time.time * MainTextureSpeed.x) * MainTextureSinAmp.x;
			MainOffset.y = Mathf.Sin(Time.time * MainTextureSpeed.y) * MainTextureSinAmp.y;
		}
		else
		{
			// Accumulates without wrapping; a speed of (1, 0) moves the texture one full width per
			// second.
			MainOffset += (MainTextureSpeed * Time.deltaTime);
		}

		if (DetailTextureSin)
		{
			DetailOffset.x = Mathf.Sin(Time.time * DetailTextureSpeed.x) * DetailTextureSinAmp.x; 
			DetailOffset.y = Mathf.Sin(Time.time * DetailTextureSpeed.y) * DetailTextureSinAmp.y;
		}
		else
		{
			DetailOffset += (DetailTextureSpeed * Time.deltaTime);
		}

		MyMaterial.SetTextureOffset("_MainTex", MainOffset);
		MyMaterial.SetTextureOffset("_BumpMap", MainOffset);
		MyMaterial.SetTextureOffset("_DetailAlbedoMap", DetailOffset);
		MyMaterial.SetTextureOffset("_DetailNormalMap", DetailOffset);
	}	
}
