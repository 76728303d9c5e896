using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Camera-Control/Mouse Orbit with zoom")]
public class MouseOrbit : MonoBehaviour
{	
	public Transform[] TargetPoints;
	public int TargetPointId;
	public float TargetDistance = 10.0f;
	public float xSpeed = 0.6f;
	public float ySpeed = 2.0f;
	public float JoystickXSpeed = 0.1f;
	public float JoystickYSpeed = 1.0f;
	public float yMinLimit = 10f;
	public float yMaxLimit = 80f;
	public float distanceMin = 10f;
	public float distanceMax = 15f;
    public float CloseMinDist = 2f; 
    public float FarMinDist = 0.5f;
    
	[Header("Camera Collision")]	
	private bool CollisionEnabled = true;
	public LayerMask CollisionMask;
    public LayerMask CollisionMaskMax;

    protected float x = 0.0f;
	protected float y = 0.0f;
    public GameObject MyBody;
    private Rigidbody[] _myRigids;
    
	internal List<Collider> _myColliders = new List<Collider>();
    public bool _wasAwake = false;


    public void Awake()
    {
        _wasAwake = true;
        // A zero mask means it was left unset, so defaults are filled in by layer name.
        if (CollisionMaskMax == 0)
        {
            CollisionMaskMax = (LayerMask)LayerMask.GetMask(
                new string[]{ "DynamicTerrain", "StaticGeometry", "CameraBlockingLayer", "Water"});
        }

        if (CollisionMask == 0)
        {
            CollisionMask = (LayerMask)LayerMask.GetMask(
                new string[]{"CameraBlockingLayer"});
        }

        if (MyBody == null)
        {
            MachineController mc = GetComponentInParent<MachineController>();
            if (mc)
	            MyBody = mc.gameObject;
        }

        // Only body colliders on CollisionMask are collected. They are skipped when pulling the
        // camera in and used to push it back out.
        if (MyBody)
        {
            Collider[] cols = MyBody.GetComponentsInChildren<Collider>();
            foreach (Collider col in cols)
            {
                if ( IsInLayerMask(col.gameObject, CollisionMask) )
                    _myColliders.Add(col);
            }
        }
    }

    private bool IsInLayerMask(GameObject obj, LayerMask layerMask)
    {
        // Tests the bit of the object's layer, e.g. layer 3 checks value 8.
        return ((layerMask.value & (1 << obj.layer)) > 0);
    }

    public virtual void Start ()
	{
	    Vector3 angles = transform.eulerAngles;
        x = angles.y;
        y = angles.x;
        
        // Make the rigid body not change rotation
        if (GetComponent<Rigidbody>())
            GetComponent<Rigidbody>().freezeRotation = true;
	}


	public virtual void Update ()
	{
		if (Time.timeScale == 0.0f)
			return;
		
		if (InputManager.IsKeyboard ())
		{
			// The yaw step grows with TargetDistance, e.g. 0.6 x 10 = 6 degrees per axis unit at
			// distance 10.
			x += InputManager.GetAxis ("Mouse X") * xSpeed * TargetDistance;
			y -= InputManager.GetAxis ("Mouse Y") * ySpeed;
		} 
		else
		{
			x += InputManager.GetAxis ("Mouse X") * JoystickXSpeed * TargetDistance;
			y -= InputManager.GetAxis ("Mouse Y") * JoystickYSpeed;
		}

		y = ClampAngle (y, yMinLimit, yMaxLimit);
		
		Quaternion rotation = Quaternion.Euler (y, x, 0);
		
        float originalDist = TargetDistance;
        float maxDist = distanceMax;

        // Each scroll unit zooms by 5 within distanceMin..distanceMax. This stored value is the
        // wanted distance; collisions only shorten the local copy.
        TargetDistance = Mathf.Clamp(TargetDistance - InputManager.GetAxis("Mouse ScrollWheel")*5.0f, distanceMin, distanceMax);
        float distance = TargetDistance;

		Vector3 position = transform.position;
        //Just for first calculation
        ApplyTransformation (distance, rotation);
        // Taken after the unobstructed placement, so it points from that position to the target.
        Vector3 normalizedCameraToTarget = (TargetPoints[TargetPointId].position - transform.position).normalized;
        //Collision detection and locomotion
		if (CollisionEnabled)
        {
            //BASIC 4 BOXING TO KEEP CAMERA AWAY FROM COLLISIONS
            RaycastHit[] hits =Physics.RaycastAll(TargetPoints[TargetPointId].position, -normalizedCameraToTarget, distance, CollisionMaskMax, QueryTriggerInteraction.Ignore);
            //Parse raycast hits to see if a real obstacle is obstructing the camera view
            if (hits != null && hits.Length > 0)
            {
                foreach (RaycastHit hit in hits)
                {
                    //The following tests ensures the camera is pushed in and not pulled out by a collider inside the boat
                    //that by the way could be on a different layer z-clipping issues!
                    if (!_myColliders.Contains(hit.collider))
                    {
                        // Hits are measured from the target and pulled in by FarMinDist, e.g. a
                        // wall at 8 with FarMinDist 0.5 caps at 7.5. A hit nearer than distanceMin
                        // pins the cap at distanceMin.
                        float tmpDist = (hit.point - TargetPoints[TargetPointId].position).magnitude - FarMinDist;
                        if (tmpDist < maxDist && tmpDist > distanceMin)
                            maxDist = tmpDist;

                        if (tmpDist < distanceMin)
                            maxDist = distanceMin;
                    }
                }
                // The camera never comes nearer than distanceMin here, even if the obstacle is
                // closer.
                distance = Mathf.Clamp(distance, distanceMin, maxDist);
                ApplyTransformation (distance, rotation);
            }
		}
        // Point distanceMax out along the view line. Rays cast from it toward the target meet the
        // outer surface of the body's own colliders.
        Vector3 alignedCameraPos = TargetPoints[TargetPointId].position - normalizedCameraToTarget * distanceMax;
        float testMinDist = distanceMin;
        //Shoot a ray from an arbitrary (very away, along the ray line we are using right now) point in a specific direction back towards boat.
        //When identifying a collision, keep the closest hit to the boat (TargetPointId position) so we know where to place the camera back.
        
        foreach (Collider myCollider in _myColliders)
        {
            RaycastHit closestHit;
            Ray xRay = new Ray(alignedCameraPos, normalizedCameraToTarget);
            if (myCollider.Raycast(xRay, out closestHit, distanceMax))
            {
                // Surface distance plus CloseMinDist gives the clearance, e.g. 4 + 2 = 6. Only
                // values above distanceMin and below the obstacle cap raise it.
                float tmpDist = (closestHit.point - TargetPoints[TargetPointId].position).magnitude + CloseMinDist;
                if (tmpDist > testMinDist && tmpDist < maxDist)
                    testMinDist = tmpDist;
            }
        }
        //RESTORE CAMERA POSITION WELL AWAY OF COLLISIONS AT NORMAL CAMERA DISTANCE
        if (distance < testMinDist)
        {
            // Keeps the lower bound from exceeding maxDist, so the clamp range stays valid.
            testMinDist = Mathf.Min(testMinDist, maxDist);
            distance = Mathf.Clamp(distance, testMinDist, maxDist);
            ApplyTransformation(distance, rotation);
        }
    }

	/// <summary>
	/// Ids 0 and 1 orbit at distance. Higher ids copy the point's pose, so distance and collision
	/// results have no effect there.
	/// </summary>
	protected virtual void ApplyTransformation(float distance, Quaternion rotation)
	{
		// Use direct camera transformation for the 2 last view positions
		if (TargetPointId > 1)
		{
			transform.rotation =  TargetPoints[TargetPointId].rotation;
			transform.position = TargetPoints[TargetPointId].position;
		}
		else
		{
			Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance);
			Vector3 position = rotation * negDistance + TargetPoints[TargetPointId].position;
			
			transform.rotation = rotation;
			transform.position = position;
		}
	}
	
	/// <summary>
	/// Wraps only one turn outside -360..360 before clamping, e.g. 370 becomes 10.
	/// </summary>
	public static float ClampAngle (float angle, float min, float max) {
		
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}


	public virtual void Copy(MouseOrbit other)
	{
	    // Wakes the source first so its masks and collider list exist before they are copied.
	    if (!other._wasAwake)
	    {
	        other.Awake();
	    }

		// The array is new, but the Transforms in it are shared.
		TargetPoints = new Transform[other.TargetPoints.Length];
		for (int i = 0; i < other.TargetPoints.Length; ++i)
			TargetPoints[i] = other.TargetPoints[i];
		
		TargetPointId = other.TargetPointId;
		TargetDistance = other.TargetDistance;

		xSpeed = other.xSpeed;
		ySpeed = other.ySpeed;
		JoystickXSpeed = other.JoystickXSpeed;
		JoystickYSpeed = other.JoystickYSpeed;

		yMinLimit = other.yMinLimit;
		yMaxLimit = other.yMaxLimit;
		
		distanceMin = other.distanceMin;
		distanceMax = other.distanceMax;

		CollisionEnabled = other.CollisionEnabled;
		CollisionMask = other.CollisionMask;
		
		// Shares the same list object with other, so adding to one changes both. CloseMinDist,
		// FarMinDist, CollisionMaskMax and MyBody are left as they are.
		_myColliders = other._myColliders;
	}
}
