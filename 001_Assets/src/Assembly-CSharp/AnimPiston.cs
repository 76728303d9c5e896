/*
 * Makes this transform and a connected body face each other, like the two halves of a piston. This
 * runs in LateUpdate, after animation has moved them. The up vector for LookRotation comes from
 * Reference when one is assigned, and otherwise from this transform's own current up. Optional
 * Euler offsets are then applied in each transform's local space.
 */
using UnityEngine;

public class AnimPiston : MonoBehaviour
{
    public Transform ConnectedBody;
    private Quaternion _startLoc1;
    private Quaternion _startLoc2;
    private Quaternion _startrot;
    private Quaternion _startrot2;
    private Vector3 _Tangent1;
    private Vector3 _Tangent2;
    private Transform _transform;
    public bool ControlConnectedBody = true;
    public Transform Reference;

    public Vector3 Piston1Adjust;
    public Vector3 Piston2Adjust;

	private void Start () {
        _transform = this.transform;
	    _startrot = _transform.localRotation;
	    // ConnectedBody must be assigned before Start, because its rotation is read here.
	    _startrot2 = ConnectedBody.localRotation;
	}
	
	private void LateUpdate ()
	{
	    var p1P = ConnectedBody.position - _transform.position;
        p1P.Normalize();
        Vector3 up;
	    if (Reference == null)
	    {
	        // Without a Reference, up comes from this transform's rotation as it stands, including
	        // last frame's Piston1Adjust.
	        up = _transform.TransformDirection(Vector3.up);
	    }
	    else
	    {
	        up = Reference.up;
	    }
        _transform.rotation = Quaternion.LookRotation(p1P, up);
	    _transform.Rotate(Piston1Adjust);
        if (ControlConnectedBody)
        {
            // The connected body looks back along the opposite direction with the same up, so the
            // two axes stay collinear.
            ConnectedBody.rotation = Quaternion.LookRotation(-p1P, up);
            ConnectedBody.Rotate(Piston2Adjust);
        }
    }
}
