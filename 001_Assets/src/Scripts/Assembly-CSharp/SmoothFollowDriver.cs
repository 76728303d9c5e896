/*
 * Chase camera that trails a target in physics steps. FixedUpdate estimates the target's
 * horizontal velocity from its last position and turns it into a wanted yaw. ApplyTransformation
 * then damps the camera toward that yaw and a height above the target before aiming at it. The
 * first step seeds the velocity, the yaw and the machine controller. Copy transfers settings but
 * no running state.
 */
using UnityEngine;

public class SmoothFollowDriver : MonoBehaviour
{
	public Transform Target;
	public float Distance = 10.0f;
	public float Height = 5.0f;
	public float TargetHeightRatio = 0.5f;

	public float HeightDamping = 2.0f;
	public float VelocityDamping = 5.0f;

	private float WantedRotationAngle = 0;
	private Vector3 LastPos = Vector3.zero;
	private Vector3 CurrentVelocity = Vector3.zero;
	private float RotationDamping = 6.0f;
	private bool FirstTime = true;
	private float CurrentDistance = 10f;

	public bool LockRotation;
	
	[Header("Camera Collision")]
	public bool CollisionEnabled;
	public LayerMask CollisionMask;
	private MachineController MyMachineController;


	void FixedUpdate ()
	{
		// Early out if we don't have a target
		if (!Target)
			return;

		if (FirstTime)
		{
			LastPos = Target.position;
			WantedRotationAngle = Target.eulerAngles.y;
			CurrentVelocity = Target.forward;
			FirstTime = false;

			MyMachineController = Target.gameObject.GetComponent<MachineController>();
			if (MyMachineController == null)
				MyMachineController = Target.gameObject.GetComponentInParent<MachineController>();
		}
		
		// Finite-difference speed in units per second. Zeroing y stops vertical motion from
		// affecting the heading.
		Vector3 velocity = (Target.position - LastPos) / Time.fixedDeltaTime;
		velocity.y = 0;

		// Below 1 unit per second the heading is kept, so a target that has nearly stopped does
		// not swing the camera. For example, 0.02 units in a 0.02 s step gives exactly 1, which is
		// still ignored.
		if (velocity.magnitude > 1)
		{
			CurrentVelocity = Vector3.Lerp(CurrentVelocity, velocity, VelocityDamping * Time.fixedDeltaTime);
			WantedRotationAngle = Mathf.Atan2(CurrentVelocity.x, CurrentVelocity.z) * Mathf.Rad2Deg;
		}

		// Lock the rotation of the camera no matter the movement speed or direction
		if (LockRotation)
		{
			WantedRotationAngle = Target.eulerAngles.y;

            // The relational < binds tighter than ^, so the camera turns 180 degrees when exactly
            // one of two things holds: reversing, or a negative axis reverse.
            if (MyMachineController.IsReversing() ^ MyMachineController.VerticalAxisReverse < 0)
                WantedRotationAngle += 180;
		}

		LastPos = Target.position;

        CurrentDistance = Distance;

		// Using Collisions
		if (CollisionEnabled == false)
        {
            ApplyTransformation();
        }
        else
        {
            ApplyTransformation();
        }
    }

	public void Copy(SmoothFollowDriver other)
	{
		Target = other.Target;
		Distance = other.Distance;
		Height = other.Height;
		TargetHeightRatio = other.TargetHeightRatio;
		HeightDamping = other.HeightDamping;
		RotationDamping = other.RotationDamping;
		VelocityDamping = other.VelocityDamping;
		LockRotation = other.LockRotation;
		CollisionEnabled = other.CollisionEnabled;
		CollisionMask = other.CollisionMask;
	}

	private void ApplyTransformation()
	{
        // Each pass places the camera CurrentDistance behind the target at the damped yaw and
        // height. With collision on, if a sphere of radius 0.5 there overlaps CollisionMask, the
        // camera pulls in by 0.05 and retries until the distance drops below zero.
        do
        {
            // Calculate the wanted height
            float wantedHeight = Target.position.y + Height;

            // Recalculate the current rotation angle by damping
            float currentRotationAngle = transform.eulerAngles.y;
            float currentHeight = transform.position.y;

            // Reculculate the current rotation by lerping
            currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, WantedRotationAngle, RotationDamping * Time.fixedDeltaTime);
            // The damping factor times the fixed step gives the lerp fraction for each step. For
            // example, 2 * 0.02 closes 4% of the remaining height gap.
            currentHeight = Mathf.Lerp(currentHeight, wantedHeight, HeightDamping * Time.fixedDeltaTime);
            Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);


            transform.position = Target.position;

            transform.position -= currentRotation * Vector3.forward * CurrentDistance;

            // Set the height of the camera
            transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);

            CurrentDistance -= 0.05f;

        } while (CollisionEnabled && Physics.CheckSphere(transform.position, 0.5f, CollisionMask) && CurrentDistance >=0 );

        // Always look at the target
        transform.LookAt(Target.position + Vector3.up * Height * TargetHeightRatio);
    }
}
