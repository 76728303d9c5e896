/*
 * Aims a chain of three transforms at each other every frame, using one reusable AnimPiston2
 * helper that is created in Start. Update runs the helper twice: first on the pair Piston1 and
 * PistonLink2, then on the pair PistonLink2 and Piston2.
 */
using UnityEngine;

public class AnimArmLink : MonoBehaviour
{
    public Transform  PistonLink2;
    public Transform LookAt;
    public Transform Piston1;
    public Transform Piston2;

    private Transform _parent;
    private Transform _transform;
    private float _r1;
    private float _r12;
    private float _r2;
    private float _r22;
    private Quaternion _startLocation;
    private float _startAngle;
    private Vector3 _startAxis;
    private Vector3 _startDirection;
	private AnimPiston2 _animPiston;
	
	private void Start () {
	    _animPiston = new AnimPiston2();
	}
	
	private void Update () {
	    _animPiston.ConnectedBody = PistonLink2;
	    _animPiston.ThisTransform = Piston1;
	    _animPiston.Update();
	    // The second pass sets PistonLink2's forward again, replacing the facing the first pass
	    // gave it. PistonLink2 therefore ends up aimed at Piston2, while Piston1 stays aimed at
	    // PistonLink2.
	    _animPiston.ConnectedBody = Piston2;
	    _animPiston.ThisTransform = PistonLink2;
	    _animPiston.Update();
	}
}
