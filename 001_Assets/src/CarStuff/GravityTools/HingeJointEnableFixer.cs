/*
 * Keeps a hinge-jointed body stable across deactivation. Awake records the object's starting local
 * rotation. When the GameObject is deactivated and its hinge uses a spring, OnDisable saves the
 * current rotation, resets to the start pose and zeroes velocities. OnEnable then puts the saved
 * rotation back once.
 */
using UnityEngine;

public class HingeJointEnableFixer : MonoBehaviour
{

    public HingeJoint MyHingeJoint;
    Rigidbody MyRigidbody;

    Quaternion initialLocalRotation;
    Quaternion localRotationOnDisable;

    bool hasDisabled;

    void Awake()
    {
        if (MyHingeJoint == null)
            MyHingeJoint = GetComponent<HingeJoint>();

        // The rigidbody is read from the joint's own object, which can differ from this one when
        // MyHingeJoint is assigned in the inspector.
        MyRigidbody = MyHingeJoint.GetComponent<Rigidbody>();

        initialLocalRotation = transform.localRotation;

    }

    void OnDisable()
    {
        // Doing this only works when useSpring is set to true.
        if (MyRigidbody && MyHingeJoint && MyHingeJoint.useSpring && !gameObject.activeInHierarchy)
        {
            // This branch runs only when the GameObject is deactivated, not when just this
            // component is disabled.
            localRotationOnDisable = transform.localRotation;
            transform.localRotation = initialLocalRotation;
            MyRigidbody.velocity = Vector3.zero;
            MyRigidbody.angularVelocity = Vector3.zero;
            hasDisabled = true;
        }
    }

    void OnEnable()
    {
        if (hasDisabled && MyRigidbody && MyHingeJoint)
        {
            // Cleared first so each recorded disable is restored once.
            hasDisabled = false;
            transform.localRotation = localRotationOnDisable;
            MyRigidbody.velocity = Vector3.zero;
            MyRigidbody.angularVelocity = Vector3.zero;
        }
    }
}
