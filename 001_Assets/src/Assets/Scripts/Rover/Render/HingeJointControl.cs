/*
 * Works alongside a physics HingeJoint with a spring. GetDamperedSpeed turns a requested speed
 * into an allowed one: zero when the spring target already leads the measured hinge angle by more
 * than MaxDiff in that direction, with the target pulled halfway back, otherwise the speed scaled
 * by how much torque the forces in Root put against the motion. When the object is deactivated
 * with its spring on, its rotation is parked at the initial value and restored on reactivation;
 * checkpoint saves briefly put the real rotation back.
 */
using SaveMe = SaveSystem.SaveMe;
using GoldDiggerS;
using SaveSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HingeJointControl : MonoBehaviour
{
    public ForceForward Root;

    public Transform CheckForcesFrom;

    public float MaxTorque = 100000f;

    /// <summary>
    /// MaxDiff is in degrees: how far the spring target may lead the measured angle before GoToFar
    /// stops motion.
    /// </summary>
    public float MaxDiff = 5f;

    private int[] _colliderlist;

    [SerializeField]
    private float FMagnitude;

    private CheckSelfCollision[] _selfColliders;

    [SerializeField]
    private bool _isColliding;

    [SerializeField]
    private Vector3 F;

    private HingeJoint _myHinge;

    public Vector3 RotateAxis;

    private float _sign;

    private Transform _myTransform;

    private float _startAngle;

    private float _angleDiff;

    [SerializeField]
    private float _hingeAngle;

    /// <summary>
    /// _startRotInv measures later rotations relative to the Awake pose, so the hinge angle starts
    /// at 0.
    /// </summary>
    private Quaternion _startRot;

    private Quaternion _startRotInv;

    [SerializeField]
    private float _totalDiff;

    private Quaternion initialLocalRotation;

    private Quaternion localRotationOnDisable;

    /// <summary>
    /// hasDisabled is true between an OnDisable that parked the rotation and the next OnEnable;
    /// PreSave and PostSave act only then.
    /// </summary>
    private bool hasDisabled;

    private Rigidbody MyRigidbody;

    private SaveMe MySaveMe;

    public float Angle
    {
        get
        {
            return this._hingeAngle;
        }
    }

    private bool CheckSelfCollision()
    {
        if (this.Root == null)
        {
            return false;
        }
        this._isColliding = false;
        CheckSelfCollision[] selfColliders = this._selfColliders;
        for (int i = 0; i < selfColliders.Length; i++)
        {
            this._isColliding = this._isColliding | selfColliders[i].IsColliding;
        }
        return this._isColliding;
    }

    public void ApplySpringAtCurrentPos()
    {
    }

    private void Awake()
    {
        this.initialLocalRotation = base.transform.localRotation;
        this._myHinge = base.GetComponent<HingeJoint>();
        this._myTransform = base.GetComponent<Transform>();
        this._startRot = this._myTransform.localRotation;
        this._startRotInv = Quaternion.Inverse(this._startRot);
        // _colliderlist is built only when CheckForcesFrom is set; CalculateForces reads it
        // whenever Root is set and MaxTorque is positive.
        if (this.CheckForcesFrom)
        {
            Collider[] componentsInChildren = this.CheckForcesFrom.GetComponentsInChildren<Collider>();
            this._colliderlist = new int[componentsInChildren.Length];
            for (int i = 0; i < componentsInChildren.Length; i++)
            {
                this._colliderlist[i] = componentsInChildren[i].GetInstanceID();
            }
        }
        if (this.Root)
        {
            this._selfColliders = this.Root.GetComponentsInChildren<CheckSelfCollision>();
        }
        this.MyRigidbody = base.GetComponent<Rigidbody>();
        // Subscribed here and removed in OnDestroy; -= with a new Action matches because delegates
        // compare by target and method.
        Singleton<CheckPointManagerBase>.Instance.PreSave += new Action(this.PreSave);
        Singleton<CheckPointManagerBase>.Instance.PostSave += new Action(this.PostSave);
        this.MySaveMe = base.GetComponentInParent<SaveMe>();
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
        // Positive when the force's moment about RotateAxis, taken in CheckForcesFrom's space,
        // opposes the direction in _sign; F keeps the tangential part of the force.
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
    
    private void OnDestroy()
    {
        Singleton<CheckPointManagerBase>.Instance.PreSave -= new Action(this.PreSave);
        Singleton<CheckPointManagerBase>.Instance.PostSave -= new Action(this.PostSave);
    }

    private void OnDisable()
    {
        // Only a real deactivation counts (activeInHierarchy false), not merely disabling this
        // component; the live rotation is kept and the initial one set, with velocities zeroed.
        if (this._myHinge.useSpring && !base.gameObject.activeInHierarchy)
        {
            this.localRotationOnDisable = base.transform.localRotation;
            base.transform.localRotation = this.initialLocalRotation;
            this.MyRigidbody.velocity = Vector3.zero;
            this.MyRigidbody.angularVelocity = Vector3.zero;
            this.hasDisabled = true;
        }
    }

    private void OnEnable()
    {
        if (this.hasDisabled)
        {
            this.hasDisabled = false;
            base.transform.localRotation = this.localRotationOnDisable;
            this.MyRigidbody.velocity = Vector3.zero;
            this.MyRigidbody.angularVelocity = Vector3.zero;
        }
    }

    private void PostSave()
    {
        if (this.hasDisabled)
        {
            this.localRotationOnDisable = base.transform.localRotation;
            base.transform.localRotation = this.initialLocalRotation;
        }
    }

    /// <summary>
    /// Before a save the kept real rotation is put back so the saved transform holds it; PostSave
    /// stores it again and re-parks the initial rotation.
    /// </summary>
    private void PreSave()
    {
        if (this.hasDisabled)
        {
            base.transform.localRotation = this.localRotationOnDisable;
        }
    }

    /// <summary>
    /// Hands the body back to physics 0.1 s after the coroutine starts.
    /// </summary>
    private IEnumerator ThereMustBeSomeWay()
    {
        yield return new WaitForSeconds(0.1f);
        this.MyRigidbody.isKinematic = false;
        yield break;
    }
    
    public float GetDamperedSpeed(float speed)
    {
        if (speed != 0f)
        {
            if (this.GoToFar(speed))
            {
                return 0f;
            }
            this._sign = Mathf.Sign(speed);
            // The factor lies in 0..1, so speed drops to 0 when torque exceeds MaxTorque.
            float single = this.ApplyExternalTorue();
            if (single >= 0f)
            {
                speed = speed * single;
            }
        }
        return speed;
    }

    public float GetCurrEulerRot()
    {
        Quaternion quaternion = this._myTransform.localRotation;
        Quaternion quaternion1 = this._startRotInv * quaternion;
        Vector3 vector3 = quaternion1.eulerAngles;
        // GetEuler reads one Euler component chosen by the hinge axis and wraps it into 0..360.
        this._hingeAngle = this.GetEuler(vector3, this._myHinge.axis);
        return this._hingeAngle;
    }

    private bool GoToFar(float speed)
    {
        this._hingeAngle = this.GetCurrEulerRot();
        JointSpring spring = this._myHinge.spring;
        float single = Mathf.Repeat(spring.targetPosition, 360f);
        // DeltaAngle(target, angle) is angle − target within −180..180, so the negation is how far
        // the target leads. Example: angle 10, target 20, MaxDiff 5 give 10; a positive speed then
        // halves it, moves the target to 15 and returns true, while a negative speed returns
        // false.
        this._totalDiff = -this.DiffEuler(single, this._hingeAngle);
        if (Mathf.Abs(this._totalDiff) <= this.MaxDiff)
        {
            return false;
        }
        if (Mathf.Sign(speed) != Mathf.Sign(this._totalDiff))
        {
            return false;
        }
        this._totalDiff = this._totalDiff * 0.5f;
        spring.targetPosition = spring.targetPosition - this._totalDiff;
        this._myHinge.spring = spring;
        return true;
    }

    private float DiffEuler(float a, float b)
    {
        return Mathf.DeltaAngle(a, b);
    }

    private float GetEuler(Vector3 eulers, Vector3 axis)
    {
        float single = 0f;
        if (axis.x == 1f)
        {
            single = eulers.x;
        }
        else if (axis.y == 1f)
        {
            single = eulers.y;
        }
        else if (axis.z == 1f)
        {
            single = eulers.z;
        }
        return Mathf.Repeat(single, 360f);
    }

    private float ApplyExternalTorue()
    {
        float single;
        float single1 = 1f;
        if (this.Root != null && this.MaxTorque > 0f)
        {
            single = this.CalculateForces();
            // Above MaxTorque the factor is 0; otherwise it is 1 − torque/MaxTorque clamped to
            // 0..1.
            if (single > this.MaxTorque)
            {
                return 0f;
            }
            single1 = 1f - single / this.MaxTorque;
            single1 = Mathf.Clamp01(single1);
        }
        return single1;
    }
}
