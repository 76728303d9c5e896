/*
 * Drives one machine arm joint from an input axis. SetUp looks for a hinge, configurable, limit,
 * animated or ripper component on the arm's GameObject, stores a matching per-step routine in
 * UpdateJoint, and adds an FMOD emitter to the moving part when ArmSound is set. The owner then
 * calls DoFixedUpdate every physics step. That call reads the axis, applies wear and damage from
 * MyRepair, runs the stored routine, and starts or releases the arm sound. Lock and Stop halt
 * motion and sound. _angle is a running position that several routines accumulate and that
 * DiggingShovelController reads.
 */
using FMODUnity;
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class Backhoe
{
    [XmlIgnore] public GameObject Arm;
    [XmlIgnore] public float AngularSpeed = 2f;
    public float AngularReverseSpeedMultiply = 1f;
    [XmlIgnore] public string Axis;
    [XmlIgnore] public bool Reverse;
    HingeJoint _hjoint;
    ConfigurableJoint _cjoint;
    Quaternion _rotation;
    [XmlIgnore] public CheckAndRepair MyRepair;
    public float _angle;
    AnimatedJoint _ajoint;
    LimitJoint _ljoint;
    AnimRipper2 _ripper;
    /// <summary>
    /// Set to -1 when Reverse is true at SetUp time, which flips the sign of every axis reading;
    /// otherwise it stays 1.
    /// </summary>
    float _reverse = 1;
    
    bool _lock;
    HingeJointControl _hingeControl;
    internal MachineController Parent;
    Rigidbody _myRigidBody;

    FixedJoint _fjoint;
    /// <summary>
    /// Makes the motor hinge add its holding FixedJoint once per stop, not on every step with zero
    /// input.
    /// </summary>
    [HideInInspector] bool _first = true;

    Quaternion _freezeRot;

    private UpdateJointAction UpdateJoint;

    private delegate void UpdateJointAction(float deltaT);

    /// <summary>
    /// Holds the axis after the Reverse sign but before repair and reverse-speed scaling;
    /// DiggingShovelController reads it to tell when the arm is being lowered.
    /// </summary>
    public float AxisValue;


    [XmlIgnore] public StudioEventEmitter SoundEmiter;

    [FMODUnity.EventRef]
    public string ArmSound = String.Empty;
    public Vector2 ArmAttenuation = Vector2.zero;

    private bool SoundStoped = true;

    /// <summary>
    /// With no arm yet, SetUp returns at once, so SetUp has to run again after Arm is assigned
    /// before the arm can move.
    /// </summary>
    public Backhoe()
    {
        SetUp();
    }

    public Backhoe(GameObject arm)
    {
        Arm = arm;
        SetUp();
    }

    public bool Lock
    {
        get
        {
            return _lock;
        }
        // Locking stops the arm and sound at once; unlocking only clears the flag, and motion
        // resumes on the next DoFixedUpdate.
        internal set
        {
            _lock = value;
            if (_lock)
            {
                Stop();
            }
        }
    }

    public void SetUp()
    {
        if (Arm == null)
        {
            return;
        }

        // Reverse is read only here, so changing it later has no effect until SetUp runs again.
        if (Reverse)
        {
            _reverse = -1;
        }



        // Each component found below overwrites UpdateJoint, so the last match wins. The order is
        // ripper, then animated joint, then limit joint, then configurable joint, then hinge.
        // Within one joint, the motor or linear variant beats the spring or angular one.
        _hjoint = Arm.GetComponent<HingeJoint>();
        if (_hjoint != null)
        {
            _myRigidBody = _hjoint.GetComponent<Rigidbody>();
            // 0.017453292 converts degrees to radians. This caps spin at AngularSpeed times the
            // reverse multiplier; with the defaults 2 and 1 that is about 0.035 rad/s.
            _myRigidBody.maxAngularVelocity = 0.017453292f * AngularSpeed * AngularReverseSpeedMultiply;
            // Writing the current centre of mass and inertia tensor back makes Unity keep these
            // values instead of recomputing them from the colliders.
            _myRigidBody.centerOfMass = _myRigidBody.centerOfMass;
            _myRigidBody.inertiaTensor = _myRigidBody.inertiaTensor;
            if (_hjoint.useSpring)
            {
                UpdateJoint = new UpdateJointAction(HingeJointUpdate);
                _hingeControl = _hjoint.GetComponent<HingeJointControl>();
            }
            if (_hjoint.useMotor)
            {
                UpdateJoint = new UpdateJointAction(HingeMotorJointUpdate);
                _hingeControl = _hjoint.GetComponent<HingeJointControl>();
            }
            if (!string.IsNullOrEmpty(ArmSound))
            {
                SoundEmiter = _hjoint.gameObject.AddComponent<StudioEventEmitter>();
                SoundEmiter.SetEvent(ArmSound);
                SoundEmiter.SetAttenuation(ArmAttenuation);
            }
        }
        _cjoint = Arm.GetComponent<ConfigurableJoint>();
        if (_cjoint != null)
        {
            if (_cjoint.angularXMotion != ConfigurableJointMotion.Locked)
            {
                _rotation = _cjoint.targetRotation;
                _angle = _rotation.eulerAngles.x;
                UpdateJoint = new UpdateJointAction(ConfigurableJointUpdate);
            }
            if (_cjoint.yMotion != ConfigurableJointMotion.Locked)
            {
                UpdateJoint = new UpdateJointAction(ConfigurableLinearJointUpdate);
            }
        }
        _ljoint = Arm.GetComponent<LimitJoint>();
        if (_ljoint != null)
        {
            UpdateJoint = new UpdateJointAction(LinearJointUpdate);
            if (!string.IsNullOrEmpty(ArmSound))
            {
                // The sound goes on the body whose forces the joint checks, if one is set, and
                // otherwise on the joint's own object.
                if (_ljoint.CheckForcesFrom != null)
                {
                    SoundEmiter = _ljoint.CheckForcesFrom.gameObject.AddComponent<StudioEventEmitter>();
                }
                else
                {
                    SoundEmiter = _ljoint.gameObject.AddComponent<StudioEventEmitter>();
                }
                SoundEmiter.SetEvent(ArmSound);
                SoundEmiter.SetAttenuation(ArmAttenuation);
            }
        }
        _ajoint = Arm.GetComponent<AnimatedJoint>();
        if (_ajoint != null)
        {
            UpdateJoint = new UpdateJointAction(AnimatedJointUpdate);
            if (!string.IsNullOrEmpty(ArmSound))
            {
                if (_ajoint.CheckForcesFrom != null)
                {
                    SoundEmiter = _ajoint.CheckForcesFrom.gameObject.AddComponent<StudioEventEmitter>();
                }
                else
                {
                    SoundEmiter = _ajoint.gameObject.AddComponent<StudioEventEmitter>();
                }
                SoundEmiter.SetEvent(ArmSound);
                SoundEmiter.SetAttenuation(ArmAttenuation);
            }
        }
        _ripper = Arm.GetComponent<AnimRipper2>();
        if (_ripper != null)
        {
            UpdateJoint = new UpdateJointAction(AnimatedRipperUpdate);
            if (!string.IsNullOrEmpty(ArmSound))
            {
                SoundEmiter = _ripper.gameObject.AddComponent<StudioEventEmitter>();
                SoundEmiter.SetEvent(ArmSound);
                SoundEmiter.SetAttenuation(ArmAttenuation);
            }
        }
    }

    void HingeMotorJointUpdate(float axisValue)
    {
        // Sets the motor speed from the axis. At zero input, a FixedJoint to the same connected
        // body holds the arm's pose under load, and it is destroyed as soon as input returns.
        JointMotor jm = _hjoint.motor;
        jm.targetVelocity = axisValue * AngularSpeed;
        _hjoint.motor = jm;
        if (axisValue == 0)
        {
            if (_first)
            {
                _fjoint = _hjoint.gameObject.AddComponent<FixedJoint>();
                _fjoint.connectedBody = _hjoint.connectedBody;
                _first = false;
            }
        } else
        {
            _first = true;
            if (_fjoint)
            {
                UnityEngine.Object.Destroy(_fjoint);
                _fjoint = null;
            }
        }
    }

    void AnimatedRipperUpdate(float axisValue)
    {
        // The ripper receives an angle step for this physics tick, not a speed.
        _ripper.UpdateAngles(axisValue * AngularSpeed * Time.fixedDeltaTime);
    }

    void LinearJointUpdate(float axisValue)
    {
        // Move returns the joint's resulting position, which is kept in _angle.
        _angle = _ljoint.Move(axisValue * AngularSpeed);
    }

    internal void Stop()
    {
        if (_ajoint)
        {
            _ajoint.TargetSpeed = 0;
        }
        if (_hjoint != null && _hjoint.useMotor)
        {
            HingeMotorJointUpdate(0);
        }
        if(SoundEmiter != null && !SoundStoped)
        {
            SoundEmiter.Stop();
            // Setting Release to 1 together with SoundStoped lets DoFixedUpdate restart the event
            // on the next input.
            SoundEmiter.SetParameter("Release", 1);
            SoundStoped = true;
        }
    }

    void ConfigurableLinearJointUpdate(float axisValue)
    {
        // _angle is the target slide along y, clamped between 0 and the joint's linear limit. For
        // example, with limit 1.5, _angle 1.48 and a step of 0.05, the result is 1.5. Both bodies
        // are woken so a sleeping rigidbody reacts to the new target.
        if (axisValue > 0)
        {
            _angle += (axisValue * AngularSpeed * Time.fixedDeltaTime);
            if (_angle > _cjoint.linearLimit.limit)
            {
                _angle = _cjoint.linearLimit.limit;
            }
            _cjoint.GetComponent<Rigidbody>().WakeUp();
            _cjoint.connectedBody.WakeUp();
        } else if (axisValue < 0)
        {
            _angle += (axisValue * AngularSpeed * Time.fixedDeltaTime);
            if (_angle < 0)
            {
                _angle = 0;
            }
            _cjoint.GetComponent<Rigidbody>().WakeUp();
            _cjoint.connectedBody.WakeUp();
        }
        _cjoint.targetPosition = new Vector3(0, _angle, 0);
    }

    void ConfigurableVJointUpdate(float axisValue)
    {
        _cjoint.targetAngularVelocity = new Vector3(axisValue * AngularSpeed * 0.017453292f, 0, 0);
    }
    void AnimatedJointUpdate(float axisValue)
    {
        _ajoint.TargetSpeed = axisValue * AngularSpeed;
        _angle = _ajoint._angle;
    }

    void HingeJointUpdate(float axisValue)
    {
        // The step is in degrees. For example, axis 1, AngularSpeed 2 and a 0.02 s step give 0.04;
        // HingeJointControl may then damp it before it is added to the spring target.
        float angle = axisValue * AngularSpeed * Time.fixedDeltaTime;
        if (_hingeControl)
        {
            angle = _hingeControl.GetDamperedSpeed(angle);
        }
        // JointSpring is a struct, so it is copied, edited and assigned back; the target is
        // clamped to the hinge limits only when limits are enabled.
        JointSpring cjoint = _hjoint.spring;
        cjoint.targetPosition += angle;
        if (_hjoint.useLimits)
        {
            cjoint.targetPosition = Mathf.Clamp(cjoint.targetPosition, _hjoint.limits.min, _hjoint.limits.max);
        }
        _hjoint.spring = cjoint;
    }

    void ConfigurableJointUpdate(float axisValue)
    {
        // Unlike the linear variant, this angle is not clamped; it starts from the joint's initial
        // target rotation, read in SetUp.
        _angle += axisValue * AngularSpeed * Time.fixedDeltaTime;
        _cjoint.targetRotation = Quaternion.Euler(_angle, 0, 0);
    }

    /// <summary>
    /// deltaT only scales wear; the joint routines use Time.fixedDeltaTime themselves, so this
    /// belongs in a FixedUpdate path.
    /// </summary>
    public void DoFixedUpdate(float deltaT)
    {
        if (Arm == null || Lock)
        {
            return;
        }
        if (UpdateJoint != null)
        {

            float axisValue = InputManager.GetAxisRaw(Axis) * _reverse;

            AxisValue = axisValue;


            // Example: a raw 0.5 with Reverse gives -0.5, a destroyed part cuts it to -0.05, and
            // AngularReverseSpeedMultiply 2 sends -0.1 to the joint. If the part is not in place,
            // the joint gets 0 but wear still counts.
            if (MyRepair)
            {
                if (InputManager.GetAxisRaw(Axis) != 0)
                {
                    MyRepair.UpdateDurability(Mathf.Abs(axisValue) * deltaT, CheckAndRepair.EWearConditions.ArmMoving);
                }

                if (MyRepair.IsDestroyed)
                {
                    axisValue *= 0.1f;
                }

                if (!MyRepair.IsInPlace)
                {
                    axisValue = 0;
                }
            }

            if (axisValue < 0)
            {
                axisValue *= AngularReverseSpeedMultiply;
            }

            UpdateJoint(axisValue);

            // Sound follows the raw axis and ignores Reverse and repair scaling. Input within 0.01
            // of zero releases it, and it restarts only when it is not playing or after a release.
            if (SoundEmiter != null)
            {
                SoundEmiter.SetParameter("Speed", Mathf.Abs(InputManager.GetAxisRaw(Axis)));
                if (Mathf.Abs(InputManager.GetAxisRaw(Axis)) > 0.01f)
                {
                    if (!SoundEmiter.IsPlaying() || SoundStoped)
                    {
                        SoundEmiter.SetParameter("Release", 0);
                        SoundEmiter.Play();
                        SoundStoped = false;
                    }
                }
                if (Mathf.Abs(InputManager.GetAxisRaw(Axis)) <= 0.01f)
                {
                    SoundEmiter.SetParameter("Release", 1);
                    SoundStoped = true;
                }
            }
        }
    }
}
