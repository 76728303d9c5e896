/*
 * Turns this object from mouse input, with yaw read back from the transform each frame and pitch
 * kept as an accumulated, clamped value. Clear zeroes both angles, and Copy takes another
 * instance's limits and sensitivities.
 */
using UnityEngine;

public class CabinMouseLook : MonoBehaviour
{

	private float rotationY = 0f;
	private float rotationX = 0f;

	public float sensitivityX = 15f;
	public float sensitivityY = 15f;

	public float minimumX = -360f;
	public float maximumX = 360f;

	public float minimumY = -60f;
	public float maximumY = 60f;

	// Use this for initialization
	void Start ()
	{
	
	}

	public void Clear()
	{
		rotationX = 0;
		rotationY = 0;
	}

	// Update is called once per frame
	void Update ()
	{
		if (Time.timeScale == 0.0f)
			return;
		
		rotationX = transform.localEulerAngles.y + InputManager.GetAxis("Mouse X") * sensitivityX;

		// Euler y comes back in the range 0 to 360, so values above 180 are mapped to a signed
		// angle before the clamp. For example, 350 becomes -10.
		if (rotationX > 180)
			rotationX -= 360.0f;

		rotationX = Mathf.Clamp(rotationX, minimumX, maximumX);
		
		rotationY += InputManager.GetAxis("Mouse Y") * sensitivityY;
		rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);
		
		transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);
	}

	public void Copy(CabinMouseLook other)
	{
		sensitivityX = other.sensitivityX;
		sensitivityY = other.sensitivityY;
		maximumX = other.maximumX;
		maximumY = other.maximumY;
		minimumX = other.minimumX;
		minimumY = other.minimumY;
	}
}
