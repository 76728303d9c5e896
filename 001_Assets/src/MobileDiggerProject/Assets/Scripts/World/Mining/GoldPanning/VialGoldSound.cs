/*
 * Plays the vial hit sound when a collider on the GoldPanning layer enters this trigger and the
 * sound is not already playing.
 */
using UnityEngine;

public class VialGoldSound : MonoBehaviour {

	public FMODUnity.StudioEventEmitter VialGoldHitSound;

	void OnTriggerEnter(Collider col)
    {
		if (col.gameObject.layer == LayerMask.NameToLayer("GoldPanning"))
			if (VialGoldHitSound)
				if (!VialGoldHitSound.IsPlaying())
                    VialGoldHitSound.Play();
    }
}
