/*
 * Swings a hinged part toward its open or closed angle by easing the joint spring's target each
 * physics step, according to whether the linked shifter is on. Action turns the shifter over and
 * enables the component. FixedUpdate then moves the spring target a bounded step from the current
 * angle until it is within 5° of the goal. At that point it applies the final holding force,
 * updates the use prompt and disables itself until the next Action. A broken joint turns the
 * object into a free pickable one.
 */
using UnityEngine;
using SaveSystem;
using System.Collections.Generic;


namespace GoldDigger
{
    public class OpenableObject2 : MonoBehaviour, SaveSystem.ISerializableComponent
    {
        public ToggleShifter Shifter;
        public float TargetPositionOpen = -90;
        public float MovingForce = 100;
        public float CloseForce = 100;
        public float OpenForce = 100;
        public HingeJoint MyHingeJoint;
        public UseAction MyUseAction;
        public float TargerPositionClosed;
        private float _dist;
        private bool _jointBroken = false;
        void Awake()
        {
            // A rest rotation of identity switches angle reading to the transform's Euler X angle
            // instead of the joint's own angle.
            if (transform.localRotation == Quaternion.identity)
            {
                _takeAngleFromTransform = true;
            }
            // The span between the two angles sets the easing speed. For example, -90 and 0 give
            // 90.
            _dist = Mathf.Abs(TargetPositionOpen - TargerPositionClosed);
            if (MyHingeJoint == null)
            {
                MyHingeJoint = GetComponent<HingeJoint>();
            }
            if (MyUseAction == null)
            {
                MyUseAction = GetComponent<UseAction>();
            }
            MyRigidbody = MyHingeJoint.GetComponent<Rigidbody>();

            if (MyHingeJoint)
            {

                HingeJointEnableFixer hjf = MyHingeJoint.GetComponent<HingeJointEnableFixer>();
                if (hjf == null)
                {
                    MyHingeJoint.gameObject.AddComponent<HingeJointEnableFixer>();
                }
            }
        }

        public void Action()
        {
            enabled = true;
            Shifter.Toggle(this,false);
        }

        /// <summary>
        /// Treats two angles within 5 degrees of each other as equal. This tolerance decides when a
        /// swing counts as finished.
        /// </summary>
        bool Approx(float f1, float f2)
        {
            return Mathf.Abs(f1 - f2) < 5f;
        }
        private bool _takeAngleFromTransform;

        void FixedUpdate()
        {
            if (MyHingeJoint == null)
            {
                return;
            }
            float angl = MyHingeJoint.angle;
            JointSpring spr = MyHingeJoint.spring;

            if (_takeAngleFromTransform)
            {
                angl = transform.localRotation.eulerAngles.x;

                // Euler X falls in 0 to 360, so both X and X-360 are tried against the current
                // spring target and the closer one is kept. For example, with X at 350 and a
                // target of -90, f1 is 440 and f2 is 80, so the angle used is -10.
                float f1 = Mathf.Abs(spr.targetPosition - transform.localRotation.eulerAngles.x);
                float f2 = Mathf.Abs(spr.targetPosition - (transform.localRotation.eulerAngles.x - 360));

                if (f2 < f1)
                {
                    angl = transform.localRotation.eulerAngles.x - 360;
                }
            }

            spr.spring = MovingForce;

            if (Shifter.IsOn())
            {
                // The step is fixedDeltaTime * _dist * 2 degrees. With _dist at 90 that is 180°/s,
                // about half a second for a full swing. MoveTowardsAngle takes the short way round
                // the circle.
                spr.targetPosition = Mathf.MoveTowardsAngle(angl, TargetPositionOpen, Time.fixedDeltaTime * _dist * 2);

                if (Approx(spr.targetPosition, TargetPositionOpen))
                {
                    spr.spring = OpenForce;
                    MyHingeJoint.spring = spr;
                    // The target is snapped exactly after the approximate match, and the spring is
                    // written again at 404, so the snapped target and the final force stay on the
                    // joint.
                    spr.targetPosition = TargetPositionOpen;
                    if (MyUseAction)
                    {
                        MyUseAction.SetLabel(PromptLabel.Close);
                    }
                    // Disabling stops later physics steps only. The current step still runs to its
                    // end, and the closed branch below is skipped because the shifter state has
                    // not changed.
                    enabled = false;
                }
                MyHingeJoint.spring = spr;
            }


            if (!Shifter.IsOn())
            {
                spr.targetPosition = Mathf.MoveTowardsAngle(angl, TargerPositionClosed, Time.fixedDeltaTime * _dist * 2);

                if (Approx(spr.targetPosition, TargerPositionClosed))
                {
                    spr.spring = CloseForce;
                    MyHingeJoint.spring = spr;
                    spr.targetPosition = TargerPositionClosed;
                    if (MyUseAction)
                    {
                        MyUseAction.SetLabel(PromptLabel.Open);
                    }
                    enabled = false;
                }
                MyHingeJoint.spring = spr;
            }
        }

        /// <summary>
        /// It marks the joint broken, drops the UseAction when the shifter has a transform, moves
        /// the object to the Pickable layer, unparents it, and removes this component.
        /// </summary>
        void OnJointBreak(float breakForce)
        {
            _jointBroken = true;
            if (Shifter.ShifterTransform != null)
            {
                Destroy(MyUseAction);
            }

            gameObject.layer = LayerMask.NameToLayer("Pickable");
            transform.SetParent(null);
            Destroy(this);
        }

        Rigidbody MyRigidbody;

        public List<XmlKey> Serialize()
        {
            var list = new List<XmlKey>();
            list.Add(new XmlKey("Shifter", Shifter));
            list.Add(new XmlKey("enabled", enabled));
            list.Add(new XmlKey("_jointBroken", _jointBroken));

            return list;
        }

        public void AfterDeserialize()
        {
            enabled = true;
        }
    }
}
