/*
 * A drill screw driven by coroutines. Unscrewing turns and moves it along RotateVector until the
 * accumulated angle reaches MaxRotate, and screwing reverses that until the angle is back to zero,
 * then snaps it to its starting pose. The tool's sound scale follows the progress, and currangle
 * is saved through Serialize. Unscrew is also subscribed to the OnUnscrew event of
 * SROptions.Current. ScrewdriverComponent behaves the same but requires the screwdriver.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using SaveSystem;

namespace GoldDigger
{
    public class ScrewComponent : ToolUseComponent
    {
        private float currangle = 0.0f;
        private Quaternion _startRot;
        private Vector3 _startPos;

        public float AngularSpeed = 720.0f;
        public float Speed = 0.02f;
        public float MaxRotate = 3000.0f;
        public Vector3 RotateVector = Vector3.right;

        public override void Awake()
        {
            // Tag, tool type and hold behaviour are set before base.Awake runs, and the start pose
            // is stored for later snapping.
            tag = "Fix";
            ToolTypeToUnscrew = PlayerTool.EPlayerToolType.DRILL;
            _startRot = transform.localRotation;
            _startPos = transform.localPosition;
            GetComponent<UseAction>().MyUseBehaviour = UseBehaviour.Hold;
            base.Awake();
        }

        public override void Start()
        {
            SROptions.Current.OnUnscrew += Unscrew;
            base.Start();
        }
        private void OnDestroy()
        {
            // Unsubscribing keeps the event from calling a destroyed component.
            SROptions.Current.OnUnscrew -= Unscrew;
        }

        protected override IEnumerator Unscrewing()
        {
            Vector3 deltarotate = RotateVector * AngularSpeed;
            float deltaangle = AngularSpeed;
            Vector3 deltamove = RotateVector * Speed;

            // With the defaults of 720 degrees per second and MaxRotate 3000, unscrewing takes
            // about 4.2 seconds and moves about 0.083 along RotateVector in local space.
            while (currangle < MaxRotate)
            {
                transform.Rotate(deltarotate * Time.deltaTime);
                transform.Translate(deltamove * Time.deltaTime);
                currangle = currangle + deltaangle * Time.deltaTime;
                if (_myTool)
                {
                    _myTool.SnapToScrew(RotateVector, this.transform, deltaangle * Time.deltaTime);
                    // The sound scale rises from 0 toward 1 as the screw comes out and can pass 1
                    // slightly on the last frame.
                    _myTool.SoundScale = currangle / MaxRotate;
                }
                yield return null;
            }
            OnFinishUnscrew();
        }

        protected override IEnumerator Screwing()
        {
            Vector3 deltarotate = -RotateVector * AngularSpeed;
            float deltaangle = -AngularSpeed;
            Vector3 deltamove = -RotateVector * Speed;

            while (currangle > 0)
            {
                transform.Rotate(deltarotate * Time.deltaTime);
                transform.Translate(deltamove * Time.deltaTime);
                currangle = currangle + deltaangle * Time.deltaTime;
                if (_myTool)
                {
                    _myTool.SnapToScrew(RotateVector, this.transform, deltaangle * Time.deltaTime);
                    _myTool.SoundScale = currangle / MaxRotate;
                }
                yield return null;
            }
            OnFinishScrew();
        }

        public override void OnFinishScrew()
        {
            // Restoring the stored pose removes any drift left by the per-frame rotation and
            // translation.
            transform.localRotation = _startRot;
            transform.localPosition = _startPos;
            base.OnFinishScrew();
        }

        public override List<XmlKey> Serialize()
        {
            List<XmlKey> xmlKeys = base.Serialize();
            xmlKeys.Add(new XmlKey("currangle", currangle));
            return xmlKeys;
        }
    }

    public class ScrewdriverComponent : ScrewComponent
    {
        public override void Awake()
        {
            base.Awake();
            // Runs after base.Awake so it replaces the DRILL type set there.
            ToolTypeToUnscrew = PlayerTool.EPlayerToolType.SCREWDRIVER;
        }
    }
}
