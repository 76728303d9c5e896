/*
 * Opens or closes a part driven by an AnimatedJoint by setting the joint's target speed from the
 * linked shifter's state. The speed is set back to 0 once the joint angle passes the goal angle.
 * Action turns the shifter over, re-enables the component and reports a battery door open or
 * closed event to the mission manager. FixedUpdate keeps driving until the goal is passed, then
 * updates the use prompt and disables itself. Serialize stores the shifter and the enabled flag.
 */
using UnityEngine;
using SaveSystem;
using System.Collections.Generic;


namespace GoldDigger
{
    public class OpenableObject3 : MonoBehaviour, SaveSystem.ISerializableComponent
    {
        private AnimatedJoint _myAJoint;
        public ToggleShifter Shifter;
        public float TargetPositionOpen = -90;
        public float Speed = -100f;
        public UseAction MyUseAction;
        public float TargerPositionClosed;
        private float _dist;
        private bool _jointBroken = false;

        void Awake()
        {
            _dist = Mathf.Abs(TargetPositionOpen - TargerPositionClosed);
            if (_myAJoint == null)
            {
                _myAJoint = GetComponent<AnimatedJoint>();
            }
            if (MyUseAction == null)
            {
                MyUseAction = GetComponent<UseAction>();
            }


        }
        public void Action()
        {
            enabled = true;
            Shifter.Toggle(this,false);

            if (Shifter.IsOn())
            {
                Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.BatteryDoorOpen, null, null);
            }
            else
            {
                Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.BatteryDoorClosed, null, null);
            }
        }

        /// <summary>
        /// Tests whether angle a1 has gone past a2 in the direction of travel: greater than a2 for
        /// positive speed, less than a2 otherwise.
        /// </summary>
        bool Compare(float a1, float a2, float speed)
        {
            if (speed > 0)
            {
                return a1 > a2;
            }
            else
            {
                return a1 < a2;
            }
        }

        void FixedUpdate()
        {
            if (_myAJoint == null)
            {
                return;
            }

            if (Shifter.IsOn())
            {
                // Opening uses Speed and stops once the angle passes the open angle. With the
                // defaults Speed -100 and open -90, the joint turns at -100 and stops when Angle
                // drops below -90.
                _myAJoint.TargetSpeed = Speed;
                if (Compare(_myAJoint.Angle, TargetPositionOpen, Speed))
                {
                    _myAJoint.TargetSpeed = 0;
                    if (MyUseAction)
                    {
                        MyUseAction.SetLabel(PromptLabel.Close);
                    }
                    enabled = false;
                }
            }


            if (!Shifter.IsOn())
            {
                // Closing reverses both the speed and the comparison. With Speed -100 the joint
                // turns at +100 and stops once Angle exceeds TargerPositionClosed.
                _myAJoint.TargetSpeed = -Speed;
                if (Compare(_myAJoint.Angle, TargerPositionClosed, - Speed))
                {
                    _myAJoint.TargetSpeed = 0;
                    if (MyUseAction)
                    {
                        MyUseAction.SetLabel(PromptLabel.Open);
                    }
                    enabled = false;
                }
            }
        }

        public List<XmlKey> Serialize()
        {
            var list = new List<XmlKey>();
            list.Add(new XmlKey("Shifter", Shifter));
            list.Add(new XmlKey("enabled", enabled));

            return list;
        }

        public void AfterDeserialize()
        {
        }
    }
}
