using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class Utils : Singleton<Utils>
{
	public static float SunRefresh = 0.01f;
	public static float ShadowCullingRange = 100f;
	public static float ShadowCullingRange2 = 150f;

	public Material OutlineMaterialHolder;
	public ColorCorrectionCurves[] MyColorCorrectionCurves = new ColorCorrectionCurves[0];
	public ColorCurvesState CCSDefault = new ColorCurvesState(1f, 1f, 1f, 1f);

	internal ColorCurvesState CurrentColorCurves = new ColorCurvesState(1f, 1f, 1f, 1f);
	internal float VignetteIntensity;
	internal float ScreenFade;
	private OutlineData _outlined;
	private GameObject _outlinedObject;
	private Coroutine _curvesFade;
	private Coroutine _screenFade;

	public static float Tween(float cur, float target, float step)
	{
		return Mathf.Lerp(cur, target, step);
	}

	public static float TweenToLerp(float cur, float min, float max, float pct01, float step)
	{
		return Tween(cur, Mathf.Lerp(min, max, pct01), step);
	}

	public static Vector3 TweenTo(Vector3 from, Vector3 to, float step)
	{
		return Vector3.Lerp(from, to, step);
	}

	public static Vector3 GetClosestPointOnLine(Vector3 a, Vector3 b, Vector3 p)
	{
		Vector3 ab = b - a;
		float len = ab.sqrMagnitude;
		if (len < 1E-06f)
		{
			return a;
		}
		return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
	}

	public static AudioSource GetAudioSource(GameObject go, bool loop = false, AudioClip clip = null)
	{
		AudioSource source = go.GetComponent<AudioSource>();
		if (source == null)
		{
			return GetNewAudioSource(go, loop, clip);
		}
		source.loop = loop;
		source.clip = clip;
		return source;
	}

	public static AudioSource GetNewAudioSource(GameObject go, bool looped, AudioClip clip)
	{
		AudioSource source = go.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.spatialBlend = 1f;
		source.loop = looped;
		source.clip = clip;
		return source;
	}

	public static AudioSource GetNewUIAudioSource(GameObject go, bool loop = false, AudioClip clip = null)
	{
		AudioSource source = GetNewAudioSource(go, loop, clip);
		source.spatialBlend = 0f;
		return source;
	}

	public static List<float> GiveMeNRandomNumbersWithSum(int n, float sum)
	{
		List<float> list = new List<float>();
		if (n <= 0)
		{
			return list;
		}
		float total = 0f;
		for (int i = 0; i < n; i++)
		{
			float r = UnityEngine.Random.Range(0.1f, 1f);
			list.Add(r);
			total += r;
		}
		for (int i = 0; i < n; i++)
		{
			list[i] = list[i] / total * sum;
		}
		return list;
	}

	public static string ToPct(float value)
	{
		return Mathf.RoundToInt(value * 100f) + "%";
	}

	public static void SetupMaterialWithBlendMode(Material material, BlendMode blendMode)
	{
		switch (blendMode)
		{
		case BlendMode.Opaque:
			material.SetInt("_SrcBlend", 1);
			material.SetInt("_DstBlend", 0);
			material.SetInt("_ZWrite", 1);
			material.DisableKeyword("_ALPHATEST_ON");
			material.DisableKeyword("_ALPHABLEND_ON");
			material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
			material.renderQueue = -1;
			break;
		case BlendMode.Cutout:
			material.SetInt("_SrcBlend", 1);
			material.SetInt("_DstBlend", 0);
			material.SetInt("_ZWrite", 1);
			material.EnableKeyword("_ALPHATEST_ON");
			material.DisableKeyword("_ALPHABLEND_ON");
			material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
			material.renderQueue = 2450;
			break;
		case BlendMode.Fade:
			material.SetInt("_SrcBlend", 5);
			material.SetInt("_DstBlend", 10);
			material.SetInt("_ZWrite", 0);
			material.DisableKeyword("_ALPHATEST_ON");
			material.EnableKeyword("_ALPHABLEND_ON");
			material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
			material.renderQueue = 3000;
			break;
		case BlendMode.Transparent:
			material.SetInt("_SrcBlend", 1);
			material.SetInt("_DstBlend", 10);
			material.SetInt("_ZWrite", 0);
			material.DisableKeyword("_ALPHATEST_ON");
			material.DisableKeyword("_ALPHABLEND_ON");
			material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
			material.renderQueue = 3000;
			break;
		}
		material.SetFloat("_Mode", (float)blendMode);
	}

	public static void SetMaterialAlpha(Material material, float alpha)
	{
		Color color = material.color;
		color.a = alpha;
		material.color = color;
	}

	public static Transform FindDeepChild(Transform parent, string name)
	{
		return SaveSystem.Utils.FindDeepChild(parent, name);
	}

	public static string SerializeToBinaryString(object obj)
	{
		return SaveSystem.Utils.SerializeToBinaryString(obj);
	}

	public static T DeserializeFromBinaryString<T>(string data)
	{
		return SaveSystem.Utils.DeserializeFromBinaryString<T>(data);
	}

	public void SetOutline(bool enable)
	{
		SetOutline(enable, _outlined);
	}

	public void SetOutline(bool enable, OutlineData outlineData)
	{
		if (enable)
		{
			SetOutline(true, outlineData, null, string.Empty);
			return;
		}
		if (outlineData != null)
		{
			outlineData.ClearOutline();
		}
		_outlined = null;
		_outlinedObject = null;
		ShowPrompt(false, string.Empty, null);
	}

	public void SetOutline(bool enable, OutlineData outlineData, LocalizationKey label, string actionKey)
	{
		if (!enable)
		{
			SetOutline(false, outlineData);
			return;
		}
		if (_outlined != null && _outlined != outlineData)
		{
			_outlined.ClearOutline();
		}
		_outlined = outlineData;
		_outlinedObject = null;
		if (outlineData != null)
		{
			outlineData.Outline();
		}
		ShowPrompt(label != null, actionKey, label);
	}

	public void SetOutline(bool enable, GameObject go, LocalizationKey label, string actionKey)
	{
		if (!enable)
		{
			SetOutline(false);
			return;
		}
		if (_outlined != null)
		{
			_outlined.ClearOutline();
			_outlined = null;
		}
		_outlinedObject = go;
		ShowPrompt(label != null, actionKey, label);
	}

	private void ShowPrompt(bool visible, string actionKey, LocalizationKey label)
	{
		if (Singleton<HUD>.IsInstanced())
		{
			Singleton<HUD>.Instance.SetPrompt(visible, actionKey, label);
		}
	}

	public void DrawOutline()
	{
		if (_outlinedObject == null || OutlineMaterialHolder == null)
		{
			return;
		}
		MeshFilter meshFilter = _outlinedObject.GetComponent<MeshFilter>();
		if (meshFilter != null && meshFilter.sharedMesh != null)
		{
			Transform t = meshFilter.transform;
			Graphics.DrawMesh(meshFilter.sharedMesh, Matrix4x4.TRS(t.position, t.rotation, t.lossyScale), OutlineMaterialHolder, LayerMask.NameToLayer("TransparentFX"));
		}
	}

	public void MultColorCurves(float saturation, float red, float green, float blue)
	{
		if (saturation >= 0f)
		{
			CurrentColorCurves.Saturation = saturation;
		}
		if (red >= 0f)
		{
			CurrentColorCurves.Red = red;
		}
		if (green >= 0f)
		{
			CurrentColorCurves.Green = green;
		}
		if (blue >= 0f)
		{
			CurrentColorCurves.Blue = blue;
		}
	}

	public void SetVignetteIntensity(float intensity)
	{
		VignetteIntensity = intensity;
	}

	public void SetBlur(bool enable)
	{
		Camera cam = Camera.main;
		Blur blur = (cam != null) ? cam.GetComponent<Blur>() : null;
		if (blur != null)
		{
			blur.enabled = enable;
		}
	}

	public void FadeScreenToState(ColorCurvesState state, float seconds, Action done)
	{
		if (_curvesFade != null)
		{
			StopCoroutine(_curvesFade);
		}
		_curvesFade = StartCoroutine(FadeCurves(state, seconds, done));
	}

	private IEnumerator FadeCurves(ColorCurvesState target, float seconds, Action done)
	{
		ColorCurvesState from = new ColorCurvesState(CurrentColorCurves.Saturation, CurrentColorCurves.Red, CurrentColorCurves.Green, CurrentColorCurves.Blue);
		for (float t = 0f; t < seconds; t += Time.unscaledDeltaTime)
		{
			float k = t / seconds;
			MultColorCurves(Mathf.Lerp(from.Saturation, target.Saturation, k), Mathf.Lerp(from.Red, target.Red, k), Mathf.Lerp(from.Green, target.Green, k), Mathf.Lerp(from.Blue, target.Blue, k));
			yield return null;
		}
		MultColorCurves(target.Saturation, target.Red, target.Green, target.Blue);
		_curvesFade = null;
		if (done != null)
		{
			done();
		}
	}

	public void FadeScreen(Fade fade, float seconds, Action done)
	{
		if (_screenFade != null)
		{
			StopCoroutine(_screenFade);
		}
		_screenFade = StartCoroutine(FadeScreenRoutine(fade == Fade.Out ? 1f : 0f, seconds, done));
	}

	private IEnumerator FadeScreenRoutine(float target, float seconds, Action done)
	{
		float from = ScreenFade;
		for (float t = 0f; t < seconds; t += Time.unscaledDeltaTime)
		{
			SetScreenFade(Mathf.Lerp(from, target, t / seconds));
			yield return null;
		}
		SetScreenFade(target);
		_screenFade = null;
		if (done != null)
		{
			done();
		}
	}

	private void SetScreenFade(float value)
	{
		ScreenFade = value;
		FadeCamera fadeCamera = (Camera.main != null) ? Camera.main.GetComponent<FadeCamera>() : null;
		if (fadeCamera != null)
		{
			fadeCamera.opacity = 1f - value;
		}
	}
}
