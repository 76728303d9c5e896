/*
 * Turns off the _EMISSION shader keyword on this object's renderer at start. Reading
 * renderer.material gives this renderer its own material instance, so other users of the shared
 * material keep their emission.
 */
using UnityEngine;

public class DisableEmission : MonoBehaviour {

    // Use this for initialization
    void Start () 
    {
        Renderer renderer = GetComponent<Renderer>();
        if (renderer)
        {
            renderer.material.DisableKeyword("_EMISSION");
        }
	}
}
