/*
 * Runs a rope pick body. Start records BoxID, hands each RopeController the machine controller and
 * this body, then starts it. It also subscribes to trigger events that ContactForwarder components
 * raise on two colliders. The trigger collider tracks one nearby "Pickable" body and tints it
 * blue. The rubber detector tracks the nearest "Rubber" body. FixedUpdate steps the ropes, runs
 * CheckIntegrity, and, while a rubber is near, lets the "Pick" button toggle holding it. Both
 * checks read the same Pick press in one step.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class PickBodyController : Controller
{
    private int _BoxID;
    [HideInInspector]
    public int BoxID
    {
        get
        {
            return _BoxID;
        }
    }

    public RopeController[] Ropes;
    public Rigidbody PickedObject;
    public Rigidbody CloseObject;
    /// <summary>
    /// Gain on the pull toward the anchors' midpoint.
    /// </summary>
    float PickedObjectPositionTweenSpeed = 5000;
    private Renderer COrenderer;
    private Color _startColor;

    public Collider MyForceCollider;
    public Collider MyTriggerCollider;

    public GameObject RopePrefab;



    //rubber
    public Collider RubberDetector;
    public GameObject ShovelAnchor;
    public GameObject CoverShovelAnchor;
    SpringJoint _shovelAnchorSpring;
    SpringJoint _covershovelAnchorSpring;
    public Rigidbody _pickedRubber;
    public Rigidbody _nearestRubber;

    public override void Start()
    {
        base.Start();
        _BoxID = MyForceCollider.GetInstanceID();
        foreach (RopeController rc in Ropes)
        {
            rc.SetController(MyMachineController);
            rc.SetParent(this);
            rc.Start();
        }

        var cf = MyTriggerCollider.GetComponent<ContactForwarder>();
        if (cf)
        {
            // Events come from the trigger collider's forwarder, not from this object's own
            // colliders.
            cf.TriggerEnterEvent += OnTriggerEnter;
            cf.TriggerExitEvent += OnTriggerExit;
        }

        // The rubber detector uses separate handlers, so rubber tracking is kept apart from
        // Pickable tracking.
        cf = RubberDetector.GetComponent<ContactForwarder>();
        if (cf)
        {
            cf.TriggerEnterEvent += OnTriggerEnter2;
            cf.TriggerExitEvent += OnTriggerExit2;

            _shovelAnchorSpring = ShovelAnchor.GetComponent<SpringJoint>();
            _covershovelAnchorSpring = CoverShovelAnchor.GetComponent<SpringJoint>();
        }
    }

    private void OnTriggerExit2(Collider collider)
    {
        base.OnTriggerExit(collider);
        if (collider.gameObject.tag == "Rubber")
        {
            // Leaving any Rubber clears the nearest one, even if another is still inside.
            _nearestRubber = null;
        }
    }

    private void OnTriggerEnter2(Collider collider)
    {
        base.OnTriggerEnter(collider);
        if (collider.gameObject.tag == "Rubber")
        {
            _nearestRubber = collider.gameObject.GetComponent<Rigidbody>();
        }
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        foreach (RopeController rp in Ropes)
        {
            rp.FixedUpdate();
        }
        CheckIntegrity();
        // Toggling and pulling happen only while a rubber is in range. Once it leaves,
        // _pickedRubber is kept but gets no force.
        if (_nearestRubber)
        {
            bool picking = InputManager.GetButtonDown("Pick");


            if (picking)
            {
                // A press with nothing held takes the nearest rubber. A press while holding drops
                // it.
                if (_pickedRubber == null)
                {
                    _pickedRubber = _nearestRubber;
                }
                else
                {
                    _pickedRubber = null;
                }
            }

            if (_pickedRubber)
            {
                // Pulls in proportion to the distance from the midpoint. Example: anchors at
                // (0,2,0) and (0,4,0) give midpoint (0,3,0). A rubber at (0,1,0) gets
                // (0,2,0)×5000×0.02 = (0,200,0).
                Vector3 force = (ShovelAnchor.transform.position + CoverShovelAnchor.transform.position) * 0.5f - _pickedRubber.position;
                _pickedRubber.AddForce(force * PickedObjectPositionTweenSpeed * Time.fixedDeltaTime);
            }
        }
    }

    void CheckIntegrity()
    {
        //fail clear check
        if (Ropes.All(d => d.JointIsBroken))
        {
            PickedObject = null;
        }

        bool picking = InputManager.GetButtonDown("Pick");

        if (picking && PickedObject)
        {
            // Pressing Pick while holding an object sets every rope to the longest current length.
            // For lengths 3 and 5, both become 5.
            float maxRopeLenght = 0;
            foreach (RopeController rp in Ropes)
            {
                float posibbleNewLenght = rp.GetRopeLength();

                if (posibbleNewLenght > maxRopeLenght)
                {
                    maxRopeLenght = posibbleNewLenght;
                }
            }

            foreach (RopeController rp in Ropes)
            {
                rp.SetRopeLength(maxRopeLenght);
            }
        }
    }

    public override void OnTriggerEnter(Collider collider)
    {
        base.OnTriggerEnter(collider);
        if (collider.gameObject.tag == "Pickable")
        {
            // Only one pickable is tracked. A later entry replaces CloseObject, COrenderer and
            // _startColor.
            CloseObject = collider.gameObject.GetComponent<Rigidbody>();
            COrenderer = CloseObject.GetComponent<Renderer>();
            // The original colour is kept so that OnTriggerExit can restore it.
            _startColor = COrenderer.material.color;
            COrenderer.material.color = Color.blue;
        }
    }

    public override void OnTriggerExit(Collider collider)
    {
        base.OnTriggerExit(collider);
        if (collider.gameObject.tag == "Pickable")
        {
            COrenderer.material.color = _startColor;
            CloseObject = null;
        }
    }
}
