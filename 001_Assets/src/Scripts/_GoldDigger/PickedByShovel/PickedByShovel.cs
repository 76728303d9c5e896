/*
 * Lets a rigidbody be scooped up when it touches both a shovel collider and a shovel-cover
 * collider. Collisions record those two objects. When both are known, Catch makes the body
 * kinematic, parents it to the shovel and turns its collider into a trigger. While it is held,
 * trigger contact keeps countdowns topped up, and once contact lapses the references drop and
 * Release restores normal physics.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class PickedByShovel : MonoBehaviour
{

    [SerializeField]
    GameObject _myShovel;

    [SerializeField]
    GameObject _myCover;

    public bool CollidersClose;
    public bool GotIT;

    private Rigidbody _myRigid;
    private Collider _myCollider;

    private AnimatedJoint _coverJoint;
    private AnimatedJoint _shovelJoint;

    private bool _ignoreOnCollisionExit;

    SForceData[] _Shovel = { new SForceData(), new SForceData() };

    /// <summary>
    /// Physics steps left before a held object forgets the shovel. OnTriggerStay resets this to 10.
    /// Without contact, the 11th decrement reaches -1 and clears the reference.
    /// </summary>
    int ShovelKeep = 10;
    int CoverKeep = 10;


    // Use this for initialization
    void Start()
    {
        _myRigid = GetComponent<Rigidbody>();
        _myCollider = GetComponent<Collider>();
    }

    void FixedUpdate()
    {
        if (GotIT)
        {
            // The countdowns run only while holding, because trigger callbacks refresh them only
            // after Catch has made the collider a trigger.
            ShovelKeep--;
            if (ShovelKeep < 0)
            {
                _myShovel = null;
            }

            CoverKeep--;
            if (CoverKeep < 0)
            {
                _myCover = null;
            }
        }

        // Catching needs both references. Losing either one on any step releases the object.
        CollidersClose = _myShovel != null && _myCover != null;
        if (CollidersClose)
        {
            Catch();
        }
        else
        {
            Release();
        }
    }

    /// <summary>
    /// Undoes every change Catch made, and does so only when something is actually held, so calling
    /// it each physics step without a catch does nothing.
    /// </summary>
    void Release()
    {
        if (GotIT)
        {
            GotIT = false;
            _myRigid.isKinematic = false;
            _myCollider.isTrigger = false;
            _ignoreOnCollisionExit = false;
            transform.parent = null;

            if (_coverJoint)
            {
                _coverJoint.TriggerCollider = false;
            }
            if (_shovelJoint)
            {
                _shovelJoint.TriggerOppCollider = false;
            }
        }
    }

    void Catch()
    {
        if (GotIT)
        {
            return;
        }


        if (_myShovel == null)
        {
            return;
        }

        GotIT = true;
        _myRigid.isKinematic = true;
        transform.parent = _myShovel.transform;
        _myCollider.isTrigger = true;
        // Changing the collider to a trigger can end the current collisions. The ignore flag keeps
        // those exit events from clearing the shovel and cover references.
        _ignoreOnCollisionExit = true;

        if (_coverJoint)
        {
            _coverJoint.TriggerCollider = true;
        }

        if (_shovelJoint)
        {
            _shovelJoint.TriggerOppCollider = true;
        }
    }

    void OnCollisionStay(Collision collision)
    {
        OnCollision(collision);
    }

    void OnCollisionEnter(Collision collision)
    {
        OnCollision(collision);
    }

    void OnCollision(Collision collision)
    {
        // Contacts without any points or with zero impulse are ignored, so a body resting lightly
        // near the tool does not register as touching.
        if (collision.contacts.Length == 0)
        {
            return;
        }

        if (collision.impulse.sqrMagnitude == 0)
        {
            return;
        }

        if (collision.collider.tag == "Shovel")
        {
            if (_myShovel == null)
            {
                // A hit on a child named SideColliders records its parent as the shovel, so the
                // object is parented to the shovel body rather than to the side piece.
                if (collision.collider.transform.name == "SideColliders")
                {
                    _myShovel = collision.collider.transform.parent.gameObject;
                }
                else
                {
                    _myShovel = collision.collider.gameObject;
                }

                // The joint is searched from the hit object upward and may be null. Catch and
                // Release check for it.
                _shovelJoint = _myShovel.GetComponentInParent<AnimatedJoint>();


            }
        }
        else if (collision.collider.tag == "ShovelCover")
        {
            if (_myCover == null)
            {
                _myCover = collision.collider.gameObject;
                _coverJoint = _myCover.GetComponentInParent<AnimatedJoint>();
            }
        }
        else
        {
            return;
        }
    }

    void OnCollisionExit(Collision collision)
    {
        if (_ignoreOnCollisionExit)
        {
            return;
        }


        if (collision.collider.tag == "Shovel")
        {
            _myShovel = null;
        }
        else if (collision.collider.tag == "ShovelCover")
        {
            _myCover = null;
        }
    }

    /// <summary>
    /// While held, only trigger overlap remains, so it is the sole way the countdowns stay topped
    /// up.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (other.tag == "Shovel")
        {
            ShovelKeep = 10;
        }
        else if (other.tag == "ShovelCover")
        {
            CoverKeep = 10;
        }
    }
}
