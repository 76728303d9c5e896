/*
 * Animates screwing with the wrench. currangle tracks how far the screw has turned. Unscrewing
 * raises it at AngularSpeed degrees per second up to MaxRotate, and Screwing lowers it back to
 * zero. Each frame, the wrench is turned around RotateVector on this transform. Finishing a screw
 * restores the pose saved in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SaveSystem;
namespace GoldDigger
{
    public class WrenchScrewComponent : ToolUseComponent
    {
        public float AngularSpeed = 720f;
        public float Speed = 0.02f;
        public float MaxRotate = 3000;
        public Vector3 RotateVector = Vector3.right;
        public float ScrewSize = 0.07f;
        protected float currangle = 0;
        protected Quaternion _startRot;
        protected Vector3 _startPos;
        public Vector3 AddEulerAngleToTollScrew;
        public Vector3 AddEulerAngleToTollUnScrew;
        public Transform MeshToRotate;
        public override void Awake()
        {
            // Initial local pose is restored by OnFinishScrew.
            _startRot = transform.localRotation;
            _startPos = transform.localPosition;
            base.Awake();
        }

        public override void Start()
        {
            // The type is forced to WRENCH before base.Start looks up the tool, which replaces any
            // inspector value.
            ToolTypeToUnscrew = PlayerTool.EPlayerToolType.WRENCH;
            base.Start();
        }

        protected override IEnumerator Unscrewing()
        {
            float deltaangle = AngularSpeed;
            while (currangle < MaxRotate)
            {
                // At 720°/s with a maximum of 3000, unscrewing lasts about 4.2 s. currangle is not
                // reset, so a stopped turn resumes from where it was.
                currangle += deltaangle * Time.deltaTime;
                if (_myTool)
                {
                    _myTool.GetComponent<Wrench>().ToolAddAngle = AddEulerAngleToTollScrew;
                    _myTool.SnapToScrew(RotateVector, transform, deltaangle * Time.deltaTime);
                    _myTool.GetComponent<Wrench>().MeshToRotate = MeshToRotate;
                    _myTool.GetComponent<Wrench>().isScrewing = false;
                }

                yield return null;
            }
            OnFinishUnscrew();
        }

        protected override IEnumerator Screwing()
        {
            float deltaangle = AngularSpeed;
            // Counts down from wherever Unscrewing stopped. Here the angle is lowered after the
            // tool snaps, while Unscrewing raises it before.
            while (currangle > 0)
            {
                if (_myTool)
                {
                    _myTool.GetComponent<Wrench>().ToolAddAngle = AddEulerAngleToTollUnScrew;
                    _myTool.SnapToScrew(RotateVector, transform, deltaangle * Time.deltaTime);
                    _myTool.GetComponent<Wrench>().MeshToRotate = MeshToRotate;
                    _myTool.GetComponent<Wrench>().isScrewing = true;
                }
                currangle -= deltaangle * Time.deltaTime;
                yield return null;
            }
            OnFinishScrew();
        }

        public override void OnFinishScrew()
        {
            transform.localRotation = _startRot;
            transform.localPosition = _startPos;

            base.OnFinishScrew();
        }

        public override void Screw()
        {
            // The wrench is resized to ScrewSize before turning, which needs _myTool from Start.
            _myTool.GetComponent<Wrench>().SetWrenchSize(ScrewSize);
            base.Screw();
        }

        public override void Unscrew()
        {
            _myTool.GetComponent<Wrench>().SetWrenchSize(ScrewSize);
            base.Unscrew();
        }

        public override List<XmlKey> Serialize()
        {
            List<XmlKey> tmpList = base.Serialize();
            // currangle is saved along with the base keys.
            tmpList.Add(new XmlKey("currangle", currangle));
            return tmpList;
        }
    }
}
