/*
 * Dims the lens flare with distance from the main camera: full brightness at the camera and zero
 * at MaxDistance or beyond, along a square-root curve, so a quarter of MaxDistance already halves
 * it.
 */
using UnityEngine;

public class ScaleFlareByDistance : MonoBehaviour
{
	public float MaxDistance = 10.0f;

	float DefaultBrightness;	
	LensFlare MyFlare;

	void Start()
	{
		MyFlare = GetComponent<LensFlare>();
		DefaultBrightness = MyFlare.brightness;
	}	

	void Update() 
	{
		float distance = Vector3.Distance(Camera.main.transform.position, transform.position);
		MyFlare.brightness = Mathf.Lerp(DefaultBrightness, 0.0f, Mathf.Sqrt(distance / MaxDistance));
	}
}
