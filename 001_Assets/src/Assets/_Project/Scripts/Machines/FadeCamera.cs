using UnityEngine;

// On the main camera: opacity 0 is a black screen, 1 the full picture.
public class FadeCamera : MonoBehaviour
{
	public float opacity = 1f;
	private float _fadeSpeed;

	public void FadeIn(float seconds)
	{
		_fadeSpeed = (seconds > 0f) ? (1f / seconds) : float.MaxValue;
	}

	private void Update()
	{
		if (_fadeSpeed > 0f)
		{
			opacity = Mathf.MoveTowards(opacity, 1f, _fadeSpeed * Time.unscaledDeltaTime);
			if (opacity >= 1f)
			{
				_fadeSpeed = 0f;
			}
		}
	}
}
