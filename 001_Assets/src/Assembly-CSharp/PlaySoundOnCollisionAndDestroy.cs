using UnityEngine;

namespace GoldDigger
{
	// Added to a thrown object: its next collision plays the object's own sound, then this component goes.
	public class PlaySoundOnCollisionAndDestroy : MonoBehaviour
	{
		private void OnCollisionEnter(Collision collision)
		{
			AudioSource source = GetComponent<AudioSource>();
			if (source != null && source.clip != null)
			{
				source.PlayOneShot(source.clip);
			}
			Destroy(this);
		}
	}
}
