/*
 * Drives a lamp's emission and point-light colour from an on/off state, with a sound on switching
 * on.
 */
using UnityEngine;

public class ControlLight : MonoBehaviour
{
	public Renderer LampMesh;
	public Light    PointLight;
	public AudioClip    OnClip;

	private Color  OnColor  = Color.green;
	private Color  OffColor = Color.red;
	private Material MyMaterial = null;
	private AudioSource MySource = null;
	public bool     IsSet = false;
	
	public void Awake()
	{
		MySource = Utils.GetAudioSource(gameObject);
		// Both colours are dimmed to half brightness.
		OnColor  *= 0.5f;
		OffColor *= 0.5f;
	}
	public void Set(bool on)
	{
		if(MyMaterial == null) {
			MyMaterial = LampMesh.material;
		}
		MyMaterial.SetColor("_EmissionColor", on ? OnColor  : OffColor);
		PointLight.color = on ? OnColor  : OffColor;
		// The clip plays only on an off-to-on change, because IsSet still holds the previous state
		// here.
		if (!IsSet && on && OnClip != null) MySource.PlayOneShot(OnClip);
		IsSet      = on;
	}
}
