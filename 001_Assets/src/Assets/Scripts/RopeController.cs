/*
 * Tows a picked body behind the machine on a rope. On each physics step the "Pick" button removes
 * the current joint, or, if the parent PickBodyController has a nearby object, makes it the picked
 * object and joins it to the machine's rigidbody with a ConfigurableJoint limited to the distance
 * at pick time. While the joint exists, any stretch past that limit adds a pulling force to the
 * machine's ForceForward data, and the rope visual's ends follow both anchors. Without a joint,
 * the visual is destroyed and the body's anchor is freed. SetParent must be called before the
 * first FixedUpdate, since UpdateRope reads RopeParent on every step.
 */
using GoldDigger;
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class RopeController : Controller
{
    public ConfigurableJoint NewJoint;

    /// <summary>
    /// Stretch beyond the joint limit from the last step; it is negative when the rope is slack.
    /// </summary>
    public float Distance;
    /// <summary>
    /// Force gain: pull = direction × stretch × picked mass × k.
    /// </summary>
    public float k = 10;
    [NonSerialized]
    PickBodyController RopeParent;

    [HideInInspector]
    public bool JointIsBroken;
    Transform _myRope;
    public Transform Anchor; // punkt zaczepienia liny w wozie
    RopeAnchors RopeAnchors;
    /// <summary>
    /// Index of the anchor Closest chose in RopeAnchors; it is used to mark that anchor's Taken
    /// entry and clear it again.
    /// </summary>
    public int PickedBodyAnchorID;
    Transform PickedBodyAnchor;
    Transform _ropeUp;
    Transform _ropeDown;


    public override void FixedUpdate()
    {
        base.FixedUpdate();
        UpdateRope();
    }

    private void UpdateRope()
    {
        bool command = InputManager.GetButtonDown("Pick");
        if (command)
        {
            if (NewJoint)
            {
                // Pressing Pick while attached releases the rope, and the return skips the force
                // step for this frame.
                UnityEngine.Object.Destroy(NewJoint);
                NewJoint = null;
                return;
            }
            else
            {
                if (RopeParent.CloseObject) // jeśli mam cel
                {
                    RopeParent.PickedObject = RopeParent.CloseObject; // odczytuję go
                    NewJoint = CreateRopeJoint(RopeParent.PickedObject);
                }


            }
        }
        if (NewJoint)
        {
            // If the picked object is gone, the joint is removed.
            if (!RopeParent.PickedObject)
            {
                UnityEngine.Object.Destroy(NewJoint);
                NewJoint = null;
                return;
            }
            // The connected anchor is recomputed every step in machine-local space from the
            // current Anchor position.
            NewJoint.connectedAnchor = MyMachineController.transform.InverseTransformPoint(Anchor.position);
            Vector3 d = RopeParent.PickedObject.position - Anchor.position; // odległość między
            // Example: the body is 7 m from the anchor and the limit is 5 m, so Distance is 2.
            // With mass 100 and k 10, the machine receives a 2000 force toward the body.
            Distance = d.magnitude - NewJoint.linearLimit.limit;

            ForceForward ff = MyMachineController.GetComponent<ForceForward>();
            if (Distance >= 0f)
            {
                // Force is added into the ForceForward slot at RopeParent.BoxID, and the force's
                // point is set to the anchor.
                ff.ForcesData[RopeParent.BoxID].Force += d.normalized * Distance * RopeParent.PickedObject.mass * k;
                ff._hastocleardata = true;
                ff.ForcesData[RopeParent.BoxID].Position = Anchor.position;
            }
            JointIsBroken = false;

            if (_myRope)
            {
                _ropeDown.position = PickedBodyAnchor.position;
                _ropeUp.position = Anchor.position;
            }


        }
        else
        {
            if (RopeParent.PickedObject) // jak zaczepiłem jakiś obiekt
            {
                JointIsBroken = true;
            }
            if (_myRope)
            {

                UnityEngine.Object.Destroy(_myRope.gameObject);
                _myRope = null;
                if (RopeAnchors)
                {
                    RopeAnchors.Taken[PickedBodyAnchorID] = false;
                }
                
            }
        }
    }

    internal float GetRopeLength()
    {
        if (NewJoint)
        {
            return NewJoint.linearLimit.limit;
        }
        // Returns 0 when no rope is attached.
        return 0;
    }

    internal void SetRopeLength(float distance)
    {
        if (NewJoint)
        {
            // Does nothing without a joint. A new SoftJointLimit leaves its other fields at their
            // defaults.
            NewJoint.linearLimit = new SoftJointLimit() { limit = distance };
        }
    }

    internal void SetParent(PickBodyController pickBodyController)
    {
        RopeParent = pickBodyController;
    }

    private ConfigurableJoint CreateRopeJoint(Rigidbody pickedObject)
    {
        // ChooseAnchor sets RopeAnchors and PickedBodyAnchorID, so it must run before the Taken
        // entry is marked.
        PickedBodyAnchor = ChooseAnchor(pickedObject);
        if (RopeAnchors)
        {
            RopeAnchors.Taken[PickedBodyAnchorID] = true;
        }

   
        ConfigurableJoint newJoint = pickedObject.gameObject.AddComponent<ConfigurableJoint>();

        newJoint.xMotion = ConfigurableJointMotion.Limited;
        newJoint.yMotion = ConfigurableJointMotion.Limited;
        newJoint.zMotion = ConfigurableJointMotion.Limited;

        // The body-side anchor is in the body's local space. The connected anchor is in the
        // machine's space because the machine's rigidbody is the connected body. Auto-configure is
        // off so Unity keeps the anchor set here.
        newJoint.anchor = pickedObject.transform.InverseTransformPoint(PickedBodyAnchor.position);

        newJoint.autoConfigureConnectedAnchor = false;
        newJoint.connectedAnchor = MyMachineController.transform.InverseTransformPoint(Anchor.position);
        newJoint.connectedBody = MyMachineController.GetComponent<Rigidbody>();

        // The limit is the current distance from Anchor to the body's position, so the rope starts
        // exactly taut.
        float Distance = (Anchor.position - pickedObject.position).magnitude;

        newJoint.linearLimit = new SoftJointLimit { limit = Distance };
        newJoint.enableCollision = true;
        newJoint.breakForce = 100000;

        _myRope = UnityEngine.Object.Instantiate(RopeParent.RopePrefab).transform;
        _myRope.parent = pickedObject.transform;

        // The rope prefab must contain children with these names; UpdateRope moves them onto the
        // two anchors.
        _ropeDown = _myRope.Find("Rope Point Down");
        _ropeUp = _myRope.Find("Rope Point Up");

        return newJoint;
    }

    Transform ChooseAnchor(Rigidbody pickedObject)
    {
        // A body without RopeAnchors uses its own transform, and PickedBodyAnchorID keeps its
        // previous value.
        RopeAnchors = pickedObject.GetComponent<RopeAnchors>();

        if (RopeAnchors)
        {
            // When every anchor is taken, the nearest of all is reused; otherwise taken anchors
            // are skipped.
            if (RopeAnchors.Taken.All (d => d))
            {
                return Closest (RopeAnchors.Anchors, false, RopeAnchors.Taken);
            }
            else
            {
                return Closest (RopeAnchors.Anchors, true, RopeAnchors.Taken);
            }
        }
        else
        {
            return pickedObject.transform;
        }

    }

    /// <summary>
    /// Returns the anchor nearest the machine Anchor by squared distance and records its index in
    /// PickedBodyAnchorID. Anchors must have at least one entry.
    /// </summary>
    Transform Closest (Transform[] anchors, bool test, bool[] taken)
    {
        float f = Mathf.Infinity;
        Transform bestone = anchors[0];
        for (int i = 0; i < anchors.Length; i++)
        {
            if (test)
            {
                if (taken[i])
                {
                    continue;
                }
            }
            float q = (anchors[i].position - Anchor.position).sqrMagnitude;
            if (q < f)
            {
                bestone = anchors[i];
                f = q;
                PickedBodyAnchorID = i;
            }
        }
        return bestone;
    }
}
