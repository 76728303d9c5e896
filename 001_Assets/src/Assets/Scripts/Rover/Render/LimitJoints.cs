/*
 * Drives a ConfigurableJoint's target position along local y as a sliding spring. Move integrates
 * the position from a speed, scaled down by the torque that forces in Root put on colliders under
 * CheckForcesFrom, and keeps it between MinSpring and the joint's linear limit. When
 * angleReference is set, both bounds come from curves evaluated at that joint's negated angle
 * before each move.
 */
using UnityEngine;

public class LimitJoint : MonoBehaviour
{
    private ConfigurableJoint _myjoint;

    private float _springpos;

    public float MinSpring = -0.1f;

    public Transform CheckForcesFrom;

    public ForceForward Root;

    private Transform _transform;

    private int[] _colliderlist;

    private float FMagnitude;

    private float _sign;

    public Vector3 RotateAxis;

    private Vector3 F;

    /// <summary>
    /// MaxTorque defaults to 0, which turns torque scaling off.
    /// </summary>
    public float MaxTorque;

    public AnimationCurve LinearLimitFunction = new AnimationCurve();

    public AnimationCurve MinLinearLimitFunction = new AnimationCurve();

    public AnimatedJoint angleReference;

    /// <summary>
    /// _oldMin remembers MinSpring from the last full Move, so a curve-driven change of the lower
    /// bound still forces one pass at zero speed.
    /// </summary>
    private float _oldMin;

    private void Start()
    {
        this._transform = base.transform;
        this._myjoint = base.GetComponent<ConfigurableJoint>();
        if (this.CheckForcesFrom == null)
        {
            this.CheckForcesFrom = this._transform;
        }
        Collider[] componentsInChildren = this.CheckForcesFrom.GetComponentsInChildren<Collider>();
        this._colliderlist = new int[componentsInChildren.Length];
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            this._colliderlist[i] = componentsInChildren[i].GetInstanceID();
        }
    }

    public float Move(float Speed)
    {
        this.SetLinearLimit();
        if (Speed == 0f && this._oldMin == this.MinSpring)
        {
            return this._springpos;
        }
        this._oldMin = this.MinSpring;
        this._sign = Mathf.Sign(Speed);
        float single = this.ApplyExternalTorue();
        // Example: _springpos 0.2, Speed 1, factor 0.5 and a 0.02 s step give 0.21.
        this._springpos = this._springpos + single * Speed * Time.fixedDeltaTime;
        // Upper clamp first, lower second: if MinSpring exceeds the limit, MinSpring wins.
        if (this._springpos > this._myjoint.linearLimit.limit)
        {
            this._springpos = this._myjoint.linearLimit.limit;
        }
        if (this._springpos < this.MinSpring)
        {
            this._springpos = this.MinSpring;
        }
        this._myjoint.targetPosition = new Vector3(0f, this._springpos, 0f);
        // Both bodies are woken so a sleeping rigidbody reacts to the new target.
        this._myjoint.GetComponent<Rigidbody>().WakeUp();
        this._myjoint.connectedBody.WakeUp();
        return this._springpos;
    }

    private void SetLinearLimit()
    {
        if (this.angleReference)
        {
            SoftJointLimit linearLimit = this._myjoint.linearLimit;
            // The curves are keyed by minus the reference joint's angle, so an Angle of −30 reads
            // both curves at 30.
            linearLimit.limit = this.LinearLimitFunction.Evaluate(-this.angleReference.Angle);
            this._myjoint.linearLimit = linearLimit;
            this.MinSpring = this.MinLinearLimitFunction.Evaluate(-this.angleReference.Angle);
            if (this._springpos < this.MinSpring)
            {
                this._springpos = this.MinSpring;
            }
        }
    }

    private float ApplyExternalTorue()
    {
        float single;
        float single1 = 1f;
        if (this.Root != null && this.MaxTorque > 0f)
        {
            single = this.CalculateForces();
            if (single > this.MaxTorque)
            {
                return 0f;
            }
            single1 = 1f - single / this.MaxTorque;
            single1 = Mathf.Clamp01(single1);
        }
        return single1;
    }

    private float CalculateForce(SForceData forcedata)
    {
        if (forcedata.Force == Vector3.zero)
        {
            return 0f;
        }
        Vector3 vector3 = this.CheckForcesFrom.InverseTransformDirection(forcedata.Force);
        Vector3 vector31 = this.CheckForcesFrom.InverseTransformPoint(forcedata.Position);
        Vector3 vector32 = Vector3.ProjectOnPlane(vector3, this.RotateAxis);
        Vector3 vector33 = Vector3.ProjectOnPlane(vector31, this.RotateAxis);
        // Positive when the force's moment about RotateAxis opposes the direction in _sign;
        // Mathf.Sign(0) is 1.
        Vector3 vector34 = Vector3.Cross(vector33.normalized, this.RotateAxis * this._sign);
        this.F = Vector3.Project(vector3, vector34);
        return Vector3.Dot(vector34, vector32) * vector33.magnitude;
    }

    private float CalculateForces()
    {
        this.FMagnitude = 0f;
        int[] numArray = this._colliderlist;
        for (int i = 0; i < numArray.Length; i++)
        {
            SForceData item = this.Root.ForcesData[numArray[i]];
            this.FMagnitude = this.FMagnitude + this.CalculateForce(item);
        }
        return this.FMagnitude;
    }
}
