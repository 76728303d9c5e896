/*
 * Drives a machine's Backhoe arms and makes one transform hierarchy copy another. Start gives
 * every arm the machine controller and sets it up. FixedUpdate steps the arms only while the
 * machine is controlled and its engine runs, and calls Stop on them once when that ends.
 * SetupVirtual pairs each transform under VirtualReference with the same-named transform under
 * MyTransforms. After that, every fixed step copies the joint poses across in UpdateVirtual.
 * Without a SetupVirtual call the pair lists stay empty and UpdateVirtual changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class JointsController : Controller
{
    /// <summary>
    /// The hierarchy that poses are read from. When null, SetupVirtual returns early and
    /// FixedUpdate skips UpdateVirtual.
    /// </summary>
    [XmlIgnore]
    public Transform VirtualReference;

    /// <summary>
    /// Root of the hierarchy that receives the poses. Transforms are matched to it by name.
    /// </summary>
    [XmlIgnore]
    public Transform MyTransforms;

    public Backhoe[] Arms;
    /// <summary>
    /// When false, SetupVirtual detaches VirtualReference from its parent.
    /// </summary>
    public bool ApplyInertia;
    private Transform[] _allTransforms;
    /// <summary>
    /// Parallel to _transformsMain: entry i here is copied onto entry i there, and both are always
    /// appended together.
    /// </summary>
    private List<Transform> _transformsRef = new List<Transform>();
    private List<Transform> _transformsMain = new List<Transform>();
    /// <summary>
    /// Reference transforms that carry a ReadAngle go here, not into the plain rotation-copy lists.
    /// </summary>
    private List<AdvancedConnection> _advanced = new List<AdvancedConnection>();

    struct AdvancedConnection
    {
        public Transform Ref;
        public Transform Main;
        public ReadAngle AngleSource;
        public Quaternion StartRot;
        public Vector3 StartPos;
    }

    public override void Start()
    {
        base.Start();

        foreach (var arm in Arms)
        {
            // Each arm receives the machine controller before SetUp is called on it.
            arm.Parent = MyMachineController;
            arm.SetUp();
        }
    }

    // Drops the scene references ([XmlIgnore]) of a copy read back from a save.
    public void ClearIgnores() { foreach (var f in GetType().GetFields()) if (!f.FieldType.IsValueType && f.IsDefined(typeof(XmlIgnoreAttribute), true)) f.SetValue(this, null); }

    public void SetupVirtual()
    {
        if (!VirtualReference)
        {
            return;
        }

        // Must be filled before AddTotransformlist runs, because that method looks up namesakes in
        // this array.
        _allTransforms = MyTransforms.GetComponentsInChildren<Transform>();
        // GetComponentsInChildren includes VirtualReference itself, so the root is paired too.
        AddTotransformlist(VirtualReference.GetComponentsInChildren<Transform>());

        //jesli masz watpliwosci co do sluszosci stosowania transofrmacji - wiedz, ze w pierwszej wersji fizyki, ruchy glownych elementow dyna i bashu
        //nie zawieraly w sobie inercji (fizyki), to jest rotacje byly idelanie prostopadle wzgledem osi rotacji
        if (!ApplyInertia)
        {
            var cashedRot = VirtualReference.localRotation;
            // Unparenting keeps the world pose, so localRotation then equals the old world
            // rotation. Restoring the cached value drops the former parent's tilt, and the
            // reference no longer follows the parent.
            VirtualReference.parent = null;
            VirtualReference.localRotation = cashedRot;
        }
    }

    void AddTotransformlist<T>(T[] hingejoints) where T : Component
    {
        foreach (var item in hingejoints)
        {
            var t = item.transform;

            // Skips transforms that are already paired, so calling SetupVirtual twice adds no
            // duplicate rotation pairs.
            if (_transformsRef.Exists(d => d == t))
            {
                continue;
            }

            var angleSource = t.GetComponent<ReadAngle>();

            // Takes the first transform with the same name in GetComponentsInChildren order. A
            // reference transform with no namesake is skipped.
            Transform mainTransform = _allTransforms.FirstOrDefault(d => d.name == t.name);
            if (mainTransform == null)
            {
                continue;
            }

            if (angleSource)
            {
                // StartRot and StartPos hold the main transform's rest pose at setup time.
                // UpdateVirtual rebuilds the pose from them on every step.
                var ad = new AdvancedConnection
                {
                    Ref = t,
                    Main = mainTransform,
                    StartRot = mainTransform.localRotation,
                    AngleSource = angleSource,
                    StartPos = mainTransform.localPosition
                };

                _advanced.Add(ad);
            }
            else
            {
                _transformsRef.Add(t);
                _transformsMain.Add(mainTransform);
            }
        }
    }

    /// <summary>
    /// Starts true so the first uncontrolled step calls Stop, then latches false until control
    /// resumes.
    /// </summary>
    bool _shouldStop = true;

    public override void FixedUpdate()
    {
        base.Update();

        if (MyMachineController.IsControlled() && MyMachineController.IsEngineStarted)
        {
            foreach (var arm in Arms)
            {
                arm.DoFixedUpdate(Time.fixedDeltaTime);
            }

            // Re-armed on every controlled step, so Stop runs once per change to the idle state.
            _shouldStop = true;
        }
        else
        {
            if (_shouldStop)
            {
                foreach (var arm in Arms)
                {
                    arm.Stop();
                }

                _shouldStop = false;
            }
        }

        // Runs whether or not the machine is controlled.
        if (VirtualReference)
        {
            UpdateVirtual();
        }
    }

    void UpdateVirtual()
    {
        for (int i = 0; i < _transformsRef.Count; i++)
        {
            // Unity's null check skips main transforms that have been destroyed.
            if (_transformsMain[i])
            {
                _transformsMain[i].localRotation = _transformsRef[i].localRotation;
            }
        }

        for (int i = 0; i < _advanced.Count; i++)
        {
            if (_advanced[i].Main)
            {
                // Resetting first keeps the rotation from piling up. With Angle 30 on every step,
                // Main sits 30° from StartRot, not 30° further each step.
                _advanced[i].Main.localPosition = _advanced[i].StartPos;
                _advanced[i].Main.localRotation = _advanced[i].StartRot;

                // Pivots in world space about the anchor's position and its right axis, by Angle
                // in degrees.
                _advanced[i].Main.RotateAround(
                    _advanced[i].AngleSource.RotateAnchor.position,
                    _advanced[i].AngleSource.RotateAnchor.right,
                    _advanced[i].AngleSource.Angle
                );
            }
        }
    }
}
