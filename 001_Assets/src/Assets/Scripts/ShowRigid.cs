/*
 * Mirrors a Rigidbody's velocities, inertia tensor and centre of mass into inspector fields and
 * draws them as a magenta gizmo.
 */
using UnityEngine;

public class ShowRigid : MonoBehaviour
{
    public Rigidbody RigidBody;

    public Vector3 inertiaTensor;
    public Vector3 centreOfMass;

    public Vector3 velocity;
    public Vector3 angularVelocity;

    // Start is called before the first frame update
    void Start()
    {
        RigidBody = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        velocity = RigidBody.velocity;
        angularVelocity = RigidBody.angularVelocity;
    }

    private void LateUpdate()
    {
        inertiaTensor = RigidBody.inertiaTensor;
        centreOfMass = RigidBody.centerOfMass;
    }

    private void OnDrawGizmos()
    {
        if (RigidBody == null)
        {
            return;
        }

        Gizmos.color = Color.magenta;  

        // The origin uses the cached centreOfMass, which stays at the local origin until
        // LateUpdate has run.
        Vector3 m3_vCenterOfMassWS = RigidBody.transform.TransformPoint(centreOfMass);

        // The inertia tensor is rotated into world space, scaled to length 5, and drawn as three
        // lines along world X, Y and Z, each as long as the matching component. For example, a
        // tensor of (1,1,0) gives lines of about 3.5, 3.5 and 0.
        Vector3 V_ = RigidBody.transform.TransformDirection(RigidBody.inertiaTensor);
        V_.Normalize();
        V_ *= 5;
        Vector3 V = new Vector3(V_.x,0,0);
        Vector3 Y = new Vector3(0, V_.y, 0);
        Vector3 X = new Vector3(0, 0, V_.z);

        Gizmos.DrawLine(m3_vCenterOfMassWS, m3_vCenterOfMassWS + V);
        Gizmos.DrawLine(m3_vCenterOfMassWS, m3_vCenterOfMassWS + Y);
        Gizmos.DrawLine(m3_vCenterOfMassWS, m3_vCenterOfMassWS + X);
    }
}
