/*
 * Slides a UI element's anchored X from MinX to MaxX at Speed passes per second, jumping back to
 * MinX after each pass; Y is not changed.
 */
using UnityEngine;

public class MoveImage : MonoBehaviour 
{
	public float			MinX;
	public float			MaxX;
	public float			Speed;

	RectTransform			MyRect;
	float					Pct;

	void Start()
	{
		MyRect = GetComponent<RectTransform>();
		Pct = 0.0f;	
	}
	
	void Update() 
	{
		Pct = Mathf.Repeat(Pct + Speed * Time.deltaTime, 1);

		Vector2 a = MyRect.anchoredPosition;
		a.x = Mathf.Lerp(MinX, MaxX, Pct);

		MyRect.anchoredPosition = a;
	}
}
