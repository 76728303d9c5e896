using System;

// The MouseOrbit settings a target point overrides (CameraTargetPointParams), copied to and from the camera.
[Serializable]
public class CameraTargetPointParamsS
{
	public float TargetDistance = 10f;
	public float xSpeed = 0.6f;
	public float ySpeed = 2f;
	public float JoystickXSpeed = 0.1f;
	public float JoystickYSpeed = 1f;
	public float yMinLimit = 10f;
	public float yMaxLimit = 80f;
	public float distanceMin = 10f;
	public float distanceMax = 15f;
	public float CloseMinDist = 2f;
	public float FarMinDist = 0.5f;

	public void CopyFromCamera(MouseOrbit orbit)
	{
		TargetDistance = orbit.TargetDistance;
		xSpeed = orbit.xSpeed;
		ySpeed = orbit.ySpeed;
		JoystickXSpeed = orbit.JoystickXSpeed;
		JoystickYSpeed = orbit.JoystickYSpeed;
		yMinLimit = orbit.yMinLimit;
		yMaxLimit = orbit.yMaxLimit;
		distanceMin = orbit.distanceMin;
		distanceMax = orbit.distanceMax;
		CloseMinDist = orbit.CloseMinDist;
		FarMinDist = orbit.FarMinDist;
	}

	public void CopyToCamera(MouseOrbit orbit)
	{
		orbit.TargetDistance = TargetDistance;
		orbit.xSpeed = xSpeed;
		orbit.ySpeed = ySpeed;
		orbit.JoystickXSpeed = JoystickXSpeed;
		orbit.JoystickYSpeed = JoystickYSpeed;
		orbit.yMinLimit = yMinLimit;
		orbit.yMaxLimit = yMaxLimit;
		orbit.distanceMin = distanceMin;
		orbit.distanceMax = distanceMax;
		orbit.CloseMinDist = CloseMinDist;
		orbit.FarMinDist = FarMinDist;
	}
}
