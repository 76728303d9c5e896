/*
 * Drives a hinged part between a closed and an open angle by reprogramming its HingeJoint's
 * spring, motor, limits and break strength. Start and ActionRelase launch a coroutine that waits
 * 0.3 s and then moves the part in one of two ways: it applies the target at once and waits 1 s,
 * or, with OpenBySteps, it ramps the spring target frame by frame. OnOpenEnd or OnCloseEnd then
 * sets the holding force, break thresholds and limits, and switches an optional repair group on or
 * off. If the joint breaks, or the part drifts too far from its starting spot, the part is
 * detached as a pickable object. Serialize saves the open and broken flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SaveSystem;


namespace GoldDigger
{
    public class OpenableObject : MonoBehaviour, SaveSystem.ISerializableComponent
    {
        public ToggleShifter Shifter;
        public HingeJoint HingeJoint;
        /// <summary>
        /// Closed hinge angle in degrees. It serves as the spring target and as one end of the
        /// limits, and the closing ramp stops on it.
        /// </summary>
        public float TargerPositionClosed;

        public bool UseMotorToOpen;
        public float TargetPositionOpen = -90f;

        public float OpenForce = 10;
        public float CloseForce = 50;
        public float OnOpenForce = 30;
        public float OnCloseForce = 500;

        public bool IsClosed = true;
        public bool SwitchShifter = true;
        public float CloseBreakForce = 10000;
        public float OpenBreakForce = 800;
        public bool UseSpringOnOpen = true;

        /// <summary>
        /// Local position recorded in Awake, used by Update as the reference for detecting that the
        /// part has been knocked loose.
        /// </summary>
        private Vector3 StartLocalPosition;

        public bool ChangeLimits = true;

        public bool HasPartToFix;
        public ObjectsGroupToRepair GroupPartToFix;
        public bool OpenBySteps;

        public Vector3 axis = Vector3.right;

        private bool _jointBroken = false;

        void Awake()
        {
            // This must be captured before any joint motion so the 0.5 unit drift test in Update
            // measures from the resting spot.
            StartLocalPosition = transform.localPosition;
            if (HingeJoint)
            {

                // The fixer component is added only when it is missing, so the joint's object
                // never ends up with two of them.
                HingeJointEnableFixer hjf = HingeJoint.GetComponent<HingeJointEnableFixer>();
                if (hjf == null)
                {
                    HingeJoint.gameObject.AddComponent<HingeJointEnableFixer>();
                }
            }
        }

        void Start()
        {

            // The joint is driven toward whatever state the IsClosed value set in the inspector or
            // restored from a save says, through the same delayed path a player action uses.
            if (IsClosed)
            {
                StartCoroutine(CloseDelayed());
            }
            else
            {
                StartCoroutine(OpenDelayed());
            }
        }

        public void Action()
        {
        }

        void Update()
        {
            Vector3 v = transform.localRotation.eulerAngles;
            v.Scale(axis);

            if (v.sqrMagnitude >= TargerPositionClosed - 5f && v.sqrMagnitude <= TargerPositionClosed + 5f && !IsClosed )
            {

                OnCloseEnd();
            }

            // A move of more than 0.5 units from the starting local position is treated as the
            // joint having broken: the object is detached, and the joint itself is then destroyed.
            if (Vector3.Distance(StartLocalPosition, transform.localPosition) > 0.5f)
            {
                OnJointBreak(0);

                Destroy(HingeJoint);
            }

        }

        /// <summary>
        /// Toggles the linked shifter, then starts the coroutine for the opposite state. IsClosed
        /// changes only when that coroutine finishes, except that Close sets it at once.
        /// </summary>
        public void ActionRelase()
        {
            if (SwitchShifter)
            {
                Shifter.Toggle(this,false);
            }

            if (!IsClosed)
            {
                StartCoroutine(CloseDelayed());
            }
            else
            {
                StartCoroutine(OpenDelayed());
            }
        }

        public void Open()
        {
            // Spring and motor are set as opposites, so exactly one of them drives the opening.
            HingeJoint.useSpring = !UseMotorToOpen;
            SetSpringValuesToJoint(OpenForce, TargetPositionOpen);
            HingeJoint.useMotor = UseMotorToOpen;
            SetMotorValuesToJoint(OpenForce, TargetPositionOpen);
            // Arguments go in as (open, closed). For example, with -90 and 0 the swap in
            // SetLimitsToJoint yields min -90 and max 0.
            SetLimitsToJoint(TargetPositionOpen, TargerPositionClosed);
        }

        IEnumerator Open2()
        {
            JointSpring spring = HingeJoint.spring;
            spring.spring = OpenForce;
            for (; ; )
            {
                // The step per frame is |TargetPositionOpen| degrees times deltaTime. With -90 the
                // target moves 90°/s, so a swing from 0 takes about one second. The loop exits on
                // exact equality, which MoveTowards reaches once it lands on the target.
                spring.targetPosition = Mathf.MoveTowards(spring.targetPosition, TargetPositionOpen, Time.deltaTime * Mathf.Abs(TargetPositionOpen));
                HingeJoint.spring = spring;
                if (spring.targetPosition == TargetPositionOpen)
                {
                    break;
                }
                yield return null;
            }
        }

        IEnumerator Close2()
        {
            JointSpring spring = HingeJoint.spring;
            spring.spring = CloseForce;
            for (; ; )
            {
                // This uses the same rate as opening, based on |TargetPositionOpen|, so both
                // directions take the same time for the same angle span.
                spring.targetPosition = Mathf.MoveTowards(spring.targetPosition, TargerPositionClosed, Time.deltaTime * Mathf.Abs(TargetPositionOpen));
                HingeJoint.spring = spring;
                if (spring.targetPosition == TargerPositionClosed)
                {
                    break;
                }
                yield return null;
            }

            IsClosed = true;
        }

        public void Close()
        {
            // When UseSpringOnOpen is false, OnOpenEnd has switched the spring off, so it must be
            // switched back on before the closing target can pull.
            if (!UseSpringOnOpen)
            {
                HingeJoint.useSpring = true;
            }
            SetSpringValuesToJoint(CloseForce, TargerPositionClosed);

            IsClosed = true;
        }

        private IEnumerator OpenDelayed()
        {
            yield return new WaitForSeconds(0.3f);
            if (OpenBySteps)
            {
                yield return Open2();
            }
            else
            {
                Open();
                yield return new WaitForSeconds(1f);
            }
            OnOpenEnd();
        }

        private IEnumerator CloseDelayed()
        {
            yield return new WaitForSeconds(0.3f);
            if (OpenBySteps)
            {
                yield return Close2();
            }
            else
            {
                Close();
                yield return new WaitForSeconds(1f);
            }
            OnCloseEnd();
        }

        /// <summary>
        /// Locks the part shut. It applies the stronger hold force (OnCloseForce, 500 by default),
        /// raises the break thresholds to CloseBreakForce, and collapses the limits to the single
        /// closed angle. If a repair group is set, it moves to the Default layer, its finish
        /// routine starts, and its box collider is disabled.
        /// </summary>
        private void OnCloseEnd()
        {
            SetSpringValuesToJoint(OnCloseForce, TargerPositionClosed);

            HingeJoint.breakForce = CloseBreakForce;
            HingeJoint.breakTorque = CloseBreakForce;
            SetLimitsToJoint(TargerPositionClosed, TargerPositionClosed);
            IsClosed = true;

            if (HasPartToFix && GroupPartToFix != null)
            {
                GroupPartToFix.gameObject.layer = LayerMask.NameToLayer("Default");
                StartCoroutine(GroupPartToFix.FinishRepair());
                GroupPartToFix.GetComponent<BoxCollider>().enabled = false;
            }

        }

        /// <summary>
        /// Settles the open state with spring drive only, sets the lower OpenBreakForce thresholds
        /// (800 by default), and makes the repair group usable again. The spring values are written
        /// first and the spring is disabled afterwards when UseSpringOnOpen is false, which leaves
        /// the part hanging within its limits.
        /// </summary>
        private void OnOpenEnd()
        {
            HingeJoint.useSpring = true;
            HingeJoint.useMotor = false;
            SetSpringValuesToJoint(OnOpenForce, TargetPositionOpen);
            IsClosed = false;

            HingeJoint.breakForce = OpenBreakForce;
            HingeJoint.breakTorque = OpenBreakForce;

            if (HasPartToFix && GroupPartToFix != null)
            {
                GroupPartToFix.gameObject.layer = LayerMask.NameToLayer("Usable");
                GroupPartToFix.GetComponent<BoxCollider>().enabled = true;
            }


            if (!UseSpringOnOpen)
            {
                HingeJoint.useSpring = false;
            }
        }

        /// <summary>
        /// A freshly built JointSpring replaces the whole struct, so the damper goes back to 0 on
        /// every call.
        /// </summary>
        private void SetSpringValuesToJoint(float springVal, float targetPosition)
        {
            JointSpring spring;
            spring = new JointSpring();
            spring.spring = springVal;
            spring.targetPosition = targetPosition;
            HingeJoint.spring = spring;
        }
        private void SetMotorValuesToJoint(float force, float targetPosition)
        {
            JointMotor motor;
            motor = new JointMotor();
            motor.force = force;
            motor.targetVelocity = targetPosition;
            HingeJoint.motor = motor;
        }

        /// <summary>
        /// Whatever order the two angles arrive in, they are written with min at or below max.
        /// Nothing is written when ChangeLimits is off.
        /// </summary>
        private void SetLimitsToJoint(float max, float min)
        {
            if (ChangeLimits)
            {
                JointLimits limits;
                limits = new JointLimits();

                if (min < max)
                {
                    limits.max = max;
                    limits.min = min;
                }
                else
                {
                    limits.max = min;
                    limits.min = max;
                }


                HingeJoint.limits = limits;
            }
        }

        /// <summary>
        /// Also called from Update with 0. It sets the broken flag, removes the UseAction from the
        /// shifter's transform, moves the object to the Pickable layer, unparents it, and destroys
        /// this component.
        /// </summary>
        void OnJointBreak(float breakForce)
        {
            _jointBroken = true;
            if (Shifter.ShifterTransform != null)
            {
                Destroy(Shifter.ShifterTransform.GetComponent<UseAction>());
            }

            gameObject.layer = LayerMask.NameToLayer("Pickable");
            transform.SetParent(null);
            Destroy(this);
        }

        /// <summary>
        /// Keys are written in a fixed order: the shifter, the enabled state, the broken flag and
        /// the closed flag.
        /// </summary>
        public List<XmlKey> Serialize()
        {
            var list = new List<XmlKey>();
            list.Add(new XmlKey("Shifter", Shifter));
            list.Add(new XmlKey("enabled", enabled));
            list.Add(new XmlKey("_jointBroken", _jointBroken));
            list.Add(new XmlKey("IsClosed", IsClosed));

            return list;
        }

        public void AfterDeserialize()
        {
            enabled = true;
        }
    }
}
