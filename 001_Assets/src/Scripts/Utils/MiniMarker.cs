/*
 * Makes an object's material pulse with an emission colour while enabled, optionally only while
 * its collider is inside one objective container or outside another. Start takes a per-object
 * material and a collider, looked for on the object, then its children, then its parent. It
 * records whether emission was already on, so Disable can restore the original colour and keyword
 * state. Update computes the pulse each frame, while Enable and Disable only toggle the keyword
 * and the flag.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class MiniMarker : MonoBehaviour
{
	public Color			EmissionColor = Color.red;
	public float			EmissionStrenght = 0.75f;
	public float			BlinkFrequency = 5.0f;
	public ObjectiveContainer ActivateInContainer;
	public ObjectiveContainer DeactivateInContainer;
	public bool				EnableOnStart;

	Color					MaterialDefaultEmissionColor = Color.black;
	Material				ObjectMaterial;
	Collider				MyCollider;
	bool					MaterialHasEmission;
	bool					Enabled;

	void Start()
	{
		// Renderer.material hands this renderer its own material instance, so emission changes do
		// not reach other objects sharing the asset.
		ObjectMaterial = GetComponent<Renderer>().material;
		MyCollider = GetComponent<Collider>();

		if (MyCollider == null)
		{
			MyCollider = GetComponentInChildren<Collider>();
			if (MyCollider == null)
			{
				MyCollider = transform.parent.GetComponent<Collider>();
			}
		}

		MaterialHasEmission = ObjectMaterial.IsKeywordEnabled("_EMISSION");
		if (!MaterialHasEmission)
		{
			ObjectMaterial.EnableKeyword("_EMISSION");
		}
		else // store material's default emission color
		{
			MaterialDefaultEmissionColor = ObjectMaterial.GetColor("_EmissionColor");
		}

		if (EnableOnStart)
			Enable();
	}
	
	void Update()
	{
		if (Enabled)
		{
			// The sine is remapped to 0..1 and then scaled; with the defaults it swings between 0
			// and 0.75 about 0.8 times a second (5 rad/s).
			float strenght = ((Mathf.Sin( Time.timeSinceLevelLoad * BlinkFrequency ) + 1.0f) * 0.5f) * EmissionStrenght;

			// Emission is forced to zero when the collider is outside the activation container or
			// inside the deactivation one.
			if (ActivateInContainer != null && !ActivateInContainer.IsColliderInside(MyCollider))
			{
				strenght = 0.0f;
			}
			else if (DeactivateInContainer != null && DeactivateInContainer.IsColliderInside(MyCollider))
			{
				strenght = 0.0f;
			}

			ObjectMaterial.SetColor("_EmissionColor", EmissionColor * strenght );
		}
	}

	public bool IsEnabled()
	{
		return Enabled;
	}

	public void Disable()
	{
		ObjectMaterial.SetColor("_EmissionColor", MaterialDefaultEmissionColor);
		if (!MaterialHasEmission)
		{
			ObjectMaterial.DisableKeyword("_EMISSION");
		}

		Enabled = false;
	}

	public void Enable()
	{
		if (!MaterialHasEmission)
		{
			ObjectMaterial.EnableKeyword("_EMISSION");
		}

		Enabled = true;
	}
}
