/*
 * Mouse look that turns its object in yaw, pitch or both, as chosen by axes. Yaw is read back from
 * the transform, and pitch is accumulated in rotationY and clamped. Start freezes a Rigidbody's
 * rotation so physics does not fight the look. The component also offers Clear and a yaw-only
 * repair for use after flying.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look")]
public class MouseLook : MonoBehaviour
{
	public enum RotationAxes
	{
		MouseXAndY = 0,
		MouseX = 1,
		MouseY = 2
	}

	public RotationAxes axes = RotationAxes.MouseXAndY;

	private float rotationY = 0F;

	public float sensitivityX = 15F;
	public float sensitivityY = 15F;

	public float minimumX = -360F;
	public float maximumX = 360F;

	public float minimumY = -60F;
	public float maximumY = 60F;

	void Update()
	{
		if (Time.timeScale == 0.0f)
			return;
		
		if (axes == RotationAxes.MouseXAndY)
		{
			float rotationX = transform.localEulerAngles.y + InputManager.GetAxis("Mouse X") * sensitivityX;
			
			rotationY += InputManager.GetAxis("Mouse Y") * sensitivityY;
			rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);

			// localEulerAngles.y is in the range 0 to 360, so with the default limits of -360 to
			// 360 this clamp has no effect.
			rotationX = Mathf.Clamp(rotationX, minimumX, maximumX);
			
			transform.localEulerAngles = new Vector3(-rotationY, rotationX, transform.localEulerAngles.z);
		}
		else if (axes == RotationAxes.MouseX)
		{
			transform.Rotate(0, InputManager.GetAxis("Mouse X") * sensitivityX, 0);
		}
		else
		{
			rotationY += InputManager.GetAxis("Mouse Y") * sensitivityY;
			rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
			
			transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, transform.localEulerAngles.z);
		}
	}

	public void Clear()
	{
		rotationY = 0;
	}

	void Start ()
	{
		// Make the rigid body not change rotation
		if (GetComponent<Rigidbody>())
			GetComponent<Rigidbody>().freezeRotation = true;
	}

    //after free camera, need to fix quaternion.
    internal void ResetCameraAfterFly()
    {
        if (axes == RotationAxes.MouseX)
        {
            Quaternion rotation = transform.rotation;
            // Keeping only the y and w components and renormalising gives a pure rotation about
            // the Y axis, which drops pitch and roll. This is done only in MouseX mode.
            Vector4 t = new Vector4(0, rotation.y, 0, rotation.w);
            t.Normalize();
            rotation.x = t.x;
            rotation.y = t.y;
            rotation.z = t.z;
            rotation.w = t.w;
            transform.rotation = rotation;
        }

    }
}
