/*
 * Rotates a transform about RotateAxis by script rather than by physics. Each FixedUpdate,
 * AnimatedJoint moves its angle at TargetSpeed, scaled down by the torque that forces recorded in
 * Root put on its colliders; when TargetSpeed returns to zero after motion, a
 * JointSpringDamperSolver turns the leftover speed into a damped oscillation around the stopping
 * angle, then snaps there. Limits clamp the angle, and only the change since the last applied
 * angle goes to Transform.Rotate.
 */
using GoldDiggerS;
using SaveSystem;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class JointSpringDamperSolver
{
    public float MaxTime = 2f;

    public bool IsEnabled;

    public float MinV = 0.5f;

    public float omega = 15f;

    public float damp = 0.3f;

    public bool IsWorking;

    public float x;

    public float v;

    [HideInInspector]
    public float oldangle;

    [HideInInspector]
    public float T;

    private float x1;

    private float v1;

    private float omegaZeta;

    private float alpha;

    private float expTerm;

    private float cosTerm;

    private float sinTerm;

    private float inv_alpha;

    public JointSpringDamperSolver()
    {
    }

    public void init()
    {
        if (!this.IsEnabled)
        {
            return;
        }
        // With the defaults omega 15 and damp 0.3: omegaZeta 4.5 and alpha = 15·√0.91 ≈ 14.31; at
        // a 0.02 s step expTerm ≈ 0.914. damp must stay below 1 for alpha to be positive.
        this.omegaZeta = this.omega * this.damp;
        this.alpha = this.omega * Mathf.Sqrt(1f - this.damp * this.damp);
        this.inv_alpha = 1f / this.alpha;
        // The coefficients use Time.fixedDeltaTime as it is when init runs, so Step's deltaT only
        // advances T and does not change the step size of the motion.
        this.expTerm = Mathf.Exp(-this.omegaZeta * Time.fixedDeltaTime);
        this.cosTerm = Mathf.Cos(this.alpha * Time.fixedDeltaTime);
        this.sinTerm = Mathf.Sin(this.alpha * Time.fixedDeltaTime);
    }

    public void start(float X, float V)
    {
        if (!this.IsEnabled)
        {
            return;
        }
        this.x = X;
        this.v = V;
        this.T = 0f;
        this.IsWorking = true;
    }

    public void Stop()
    {
        this.x = 0f;
        this.v = 0f;
        this.T = 0f;
        this.IsWorking = false;
    }

    public void Step(float deltaT)
    {
        if (!this.IsEnabled)
        {
            return;
        }
        float single = this.x;
        // single1 is the sine coefficient (v + omegaZeta·x)/alpha of the analytic solution; the
        // next two statements evaluate x(t) and its derivative one step later.
        float single1 = (this.v + this.omegaZeta * this.x) * this.inv_alpha;
        this.x = this.expTerm * (single * this.cosTerm + single1 * this.sinTerm);
        this.v = -this.expTerm * ((single * this.omegaZeta - single1 * this.alpha) * this.cosTerm + (single * this.alpha + single1 * this.omegaZeta) * this.sinTerm);
        this.T += deltaT;
        this.CheckWorking();
    }

    private void CheckWorking()
    {
        if (this.T > this.MaxTime)
        {
            this.Stop();
        }
    }
}

public class AnimatedJoint : MonoBehaviour, ISerializableComponent
{
    public float MaxTorque = 100000f;

    public JointSpringDamperSolver JSpring;

    private Transform _transform;

    public Vector3 RotateAxis;

    public float TargetSpeed;

    public bool UseLimits;

    public float Min;

    public float Max;

    /// <summary>
    /// When limits are on, AdditionalLimit's angle acts as an extra lower bound on this joint's
    /// angle.
    /// </summary>
    public AnimatedJoint AdditionalLimit;

    /// <summary>
    /// Root supplies ForcesData, looked up by collider instance ID; without Root no torque scaling
    /// happens and CheckSelfCollision reports false.
    /// </summary>
    public ForceForward Root;

    public Transform CheckForcesFrom;

    private Quaternion _startrot;

    [Header("Read Only")]
    [SerializeField]
    internal float _angle;

    private float _lastangle;

    [SerializeField]
    private Vector3 F;

    [SerializeField]
    private float FMagnitude;

    private float _cSpeed;

    /// <summary>
    /// _sign is the sign of TargetSpeed; Mathf.Sign(0) is 1, so during a spring phase forces are
    /// judged against positive motion.
    /// </summary>
    private float _sign;

    private int[] _colliderlist;

    private CheckSelfCollision[] _selfColliders;

    private bool _movedinlastframe;

    [SerializeField]
    private bool _isColliding;

    public bool TriggerCollider;

    public bool TriggerOppCollider;

    /// <summary>
    /// _lastangle2 is the angle already applied to the transform; Rotate receives only the
    /// difference from it.
    /// </summary>
    private float _lastangle2;

    private Rigidbody _myRigidbody;

    public float Angle
    {
        get
        {
            return this._angle;
        }
    }

    private bool CheckSelfCollision()
    {
        if (Root == null)
        {
            return false;
        }
        this._isColliding = false;
        CheckSelfCollision[] selfColliders = this._selfColliders;
        for (int i = 0; i < selfColliders.Length; i++)
        {
            this._isColliding = this._isColliding | selfColliders[i].IsColliding;
        }
        if (this._isColliding)
        {
            this._angle = this._lastangle;
            this._transform.localRotation = this._startrot;
            this._transform.Rotate(this.RotateAxis, this._angle);
        }
        return this._isColliding;
    }
    
    private float ApplyExternalTorue()
    {
        float single;
        float single1 = 1f;
        if (Root != null && this.MaxTorque > 0f)
        {
            single = this.CalculateForces();
            if (single > this.MaxTorque)
            {
                return 0f;
            }
            // Example: torque 25000 with MaxTorque 100000 gives factor 0.75; a negative torque
            // would give more than 1 and is clamped to 1, and above MaxTorque the factor is 0.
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
        // Tangent of motion at the force's point; the result equals −_sign times the moment (r ×
        // F)·RotateAxis in CheckForcesFrom's space, so it is positive when the force's moment
        // opposes the commanded direction.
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
    
    private void Awake()
    {
        this._transform = base.transform;
        this._startrot = this._transform.localRotation;
        this._cSpeed = 0f;
        if (this.CheckForcesFrom == null)
        {
            this.CheckForcesFrom = this._transform;
        }
        // Instance IDs of every collider under CheckForcesFrom, including its own, are the keys
        // read from Root.ForcesData.
        Collider[] componentsInChildren = this.CheckForcesFrom.GetComponentsInChildren<Collider>();
        this._colliderlist = new int[componentsInChildren.Length];
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            this._colliderlist[i] = componentsInChildren[i].GetInstanceID();
        }
        if (this.Root)
        {
            this._selfColliders = this.Root.GetComponentsInChildren<CheckSelfCollision>();
        }
        this.JSpring.init();
        this._myRigidbody = base.GetComponent<Rigidbody>();
        this._lastangle = this._angle;
    }
    
    private void CalculateSpring()
    {
        // The current speed, already scaled by torque, is fed in as the solver velocity each step.
        this.JSpring.v = this._cSpeed;
        this.JSpring.Step(Time.fixedDeltaTime);
        if (this.JSpring.IsWorking)
        {
            this._cSpeed = this.JSpring.v;
            return;
        }
        this._cSpeed = 0f;
        this._angle = this.JSpring.oldangle;
    }
    
    private void FixedUpdate()
    {
        // Each trigger flag blocks motion in one direction only: TriggerCollider stops negative
        // speeds, TriggerOppCollider positive ones.
        if (this.TriggerCollider && this.TargetSpeed < 0f)
        {
            return;
        }
        if (this.TriggerOppCollider && this.TargetSpeed > 0f)
        {
            return;
        }
        if (this.TargetSpeed == 0f)
        {
            // Only the first zero-speed step after motion starts the spring, with the last step's
            // speed as its initial velocity.
            if (this._movedinlastframe)
            {
                this.StartSpring();
            }
            if (this.JSpring.IsWorking)
            {
                this.CalculateSpring();
            }
            else
            {
                this._cSpeed = 0f;
            }
            this._movedinlastframe = false;
        }
        else
        {
            this._movedinlastframe = true;
            this._cSpeed = this.TargetSpeed;
            this.JSpring.Stop();
        }
        this._sign = Mathf.Sign(this.TargetSpeed);
        if (this._cSpeed != 0f)
        {
            float single = this.ApplyExternalTorue();
            if (single > 0f)
            {
                this._cSpeed = this._cSpeed * single;
                this._lastangle = this._angle;
                if (!this.JSpring.IsWorking)
                {
                    this._angle = this._angle + this._cSpeed * Time.fixedDeltaTime;
                }
                else
                {
                    // During the spring phase the angle is the rest angle plus the solver offset,
                    // not an integration of speed.
                    this._angle = this.JSpring.x + this.JSpring.oldangle;
                }
            }
        }
        if (this.UseLimits)
        {
            if (this.AdditionalLimit && this._angle < this.AdditionalLimit.Angle)
            {
                this._angle = this.AdditionalLimit.Angle;
                // Reaching a limit clears the moved flag so no spring bounce starts against the
                // stop.
                this._movedinlastframe = false;
            }
            if (this._angle < this.Min)
            {
                this._angle = this.Min;
                this._movedinlastframe = false;
            }
            if (this._angle > this.Max)
            {
                this._angle = this.Max;
                this._movedinlastframe = false;
            }
        }
        if (this._angle != this._lastangle2)
        {
            this._transform.Rotate(this.RotateAxis, this._angle - this._lastangle2);
            this._lastangle2 = this._angle;
        }
    }

    public List<XmlKey> Serialize()
    {
        List<XmlKey> xmlKeys = new List<XmlKey>();
        xmlKeys.Add(new XmlKey("Angle", this._angle));
        xmlKeys.Add(new XmlKey("_lastangle", this._lastangle));
        xmlKeys.Add(new XmlKey("_lastangle2", this._lastangle2));
        // The solver goes in as JSON; _lastangle2 is stored too because FixedUpdate rotates the
        // transform by the difference between _angle and it.
        xmlKeys.Add(new XmlKey("JointSpringDamperSolver", JsonUtility.ToJson(this.JSpring)));
        xmlKeys.Add(new XmlKey("Transform", new XmlChildTransform(base.transform)));
        return xmlKeys;
    }

    public void AfterDeserialize()
    {
    }

    private void StartSpring()
    {
        this.JSpring.start(0f, this._cSpeed);
        this.JSpring.oldangle = this._angle;
    }
}
