using UnityEngine;

// Impact sounds of a machine; MachineController forwards its collisions here. One sound per frame at most.
public class CollisionSounds : MonoBehaviour
{
	public AudioClip[] HitClips = new AudioClip[0];
	public float MinImpulse = 500f;
	public float MaxImpulse = 20000f;
	public float MinInterval = 0.3f;

	private AudioSource _source;
	private float _lastHitTime = float.MinValue;

	public void OnCollisionEnter(Collision collision)
	{
		PlayHit(collision);
	}

	public void OnCollisionStay(Collision collision)
	{
		if (Time.time - _lastHitTime > MinInterval)
		{
			PlayHit(collision);
		}
	}

	private void PlayHit(Collision collision)
	{
		float impulse = collision.impulse.magnitude;
		if (impulse < MinImpulse || HitClips.Length == 0 || Time.time - _lastHitTime < MinInterval)
		{
			return;
		}
		_lastHitTime = Time.time;
		if (_source == null)
		{
			_source = Utils.GetNewAudioSource(gameObject, false, null);
		}
		_source.volume = Mathf.InverseLerp(MinImpulse, MaxImpulse, impulse);
		_source.PlayOneShot(HitClips[Random.Range(0, HitClips.Length)]);
	}
}
