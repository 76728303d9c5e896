/*
 * Each frame copies the HingeJoint's current angle into the public Angle field; Start caches the
 * joint and its connected body.
 */
using UnityEngine;

public class ReadAngle : MonoBehaviour
{
    public HingeJoint MyJoint;

    public float Angle;

    public Rigidbody connected;

    public Transform RotateAnchor;

    private void Start()
    {
        this.MyJoint = base.GetComponent<HingeJoint>();
        this.connected = this.MyJoint.connectedBody;
    }

    private void Update()
    {
        this.Angle = this.MyJoint.angle;
    }
}
