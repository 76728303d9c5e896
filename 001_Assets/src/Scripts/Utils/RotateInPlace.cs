/*
 * Spins an object continuously about chosen local axes, or swings it back and forth around its
 * starting Z angle, and lets the player drag it with the mouse. The mouse callbacks record the
 * horizontal movement per frame, and that replaces Speed while dragging. On release, Speed keeps
 * its size but takes the sign of the last drag direction. Swing mode ignores the axis flags and
 * dragging.
 */
using UnityEngine;

public class RotateInPlace : MonoBehaviour
{
	public float		Speed;
	public bool			AxisX;
	public bool			AxisY;
	public bool			AxisZ;
	public bool			Swing;
	public float		SwingAmp = 10.0f;
	public bool			EnableMouseInteraction;
	public float		MouseInteractionSpeed = 15.0f;

	Vector3				Rotation;
	Vector3				DefaultRotation;

	bool				IsDragged;
	bool				LastDraggedLeft;
	float				DraggedMouseX;
	float				DraggedMouseOffset;

	void Start ()
	{
		Rotation = transform.localEulerAngles;
		DefaultRotation = transform.localEulerAngles;
	}
	
	void Update ()
	{
		if (Swing)
		{
			float s = SwingAmp * Mathf.Sin(Time.time * Speed);
			Vector3 r = new Vector3(0.0f, 0.0f, s);
			transform.localEulerAngles = DefaultRotation + r;
		}
		else
		{
			float wantedSpeed = Speed;
			if (IsDragged)
			{
				// The spin rate becomes this frame's mouse delta times MouseInteractionSpeed. For
				// example, a 4-pixel move toward smaller X gives 4 × 15 = 60 degrees per second.
				wantedSpeed = DraggedMouseOffset * MouseInteractionSpeed;
			}

			if (AxisX)
				Rotation.x += wantedSpeed * Time.deltaTime;
            
			if (AxisY)
				Rotation.y += wantedSpeed * Time.deltaTime;
            
			if (AxisZ)
				Rotation.z += wantedSpeed * Time.deltaTime;
            
			transform.localEulerAngles = Rotation;
		}
	}

	void OnMouseDown()
	{
		if (EnableMouseInteraction)
		{
			IsDragged = true;
			DraggedMouseX = Input.mousePosition.x;
		}
	}

	void OnMouseUp()
	{
		if (EnableMouseInteraction)
		{
			IsDragged = false;
			Speed = Mathf.Abs(Speed) * (LastDraggedLeft ? -1.0f : 1.0f);
		}
	}

	void OnMouseDrag()
	{
		if (EnableMouseInteraction)
		{
			DraggedMouseOffset = DraggedMouseX - Input.mousePosition.x;
			DraggedMouseX = Input.mousePosition.x;

			if (DraggedMouseOffset != 0)
				LastDraggedLeft = DraggedMouseOffset < 0;
		}
	}	
}
