/*
 * Parks a spring-driven hinge at its initial local rotation while its object is inactive, and puts
 * the real rotation back on reactivation, zeroing velocities both times. When a SaveMe sits in its
 * parents, it also hooks checkpoint saves so the real rotation is in place during the save and
 * parked again afterwards.
 */
using SaveMe = SaveSystem.SaveMe;
using GoldDiggerS;
using SaveSystem;
using System;
using UnityEngine;

[RequireComponent(typeof(HingeJoint))]
public class HingeJointDisableFixerOld : MonoBehaviour
{
    private Quaternion initialLocalRotation;

    private Quaternion localRotationOnDisable;

    /// <summary>
    /// hasDisabled marks that a parked rotation is waiting in localRotationOnDisable.
    /// </summary>
    private bool hasDisabled;

    private HingeJoint _myHinge;

    private SaveMe MySaveMe;

    private Rigidbody MyRigidbody;

    private void Awake()
    {
        this.MySaveMe = base.GetComponentInParent<SaveMe>();
        this.MyRigidbody = base.GetComponent<Rigidbody>();
        this._myHinge = base.GetComponent<HingeJoint>();
        this.initialLocalRotation = base.transform.localRotation;
        // Events are hooked only when a SaveMe exists, and OnDestroy unhooks under the same test
        // so the pair stays matched.
        if (this.MySaveMe)
        {
            Singleton<CheckPointManagerBase>.Instance.PreSave += new Action(this.PreSave);
            Singleton<CheckPointManagerBase>.Instance.PostSave += new Action(this.PostSave);
        }
    }

    private void OnDestroy()
    {
        if (this.MySaveMe)
        {
            Singleton<CheckPointManagerBase>.Instance.PreSave -= new Action(this.PreSave);
            Singleton<CheckPointManagerBase>.Instance.PostSave -= new Action(this.PostSave);
        }
    }

    private void OnDisable()
    {
        // activeInHierarchy false means the object itself was deactivated, not just this
        // component; a hinge whose spring is off is left alone.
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

    private void PreSave()
    {
        if (this.hasDisabled)
        {
            base.transform.localRotation = this.localRotationOnDisable;
        }
    }
}
