/*
 * Records and replays the rotations of two links against a watched joint, like the arm-link
 * recorder, but always in angle-axis form. Gathering drives the joint toward its minimum, takes a
 * sample every 0.1 s and saves the list unencrypted under Folder plus CurveFileName. Playback
 * loads a resource named by CurveFileName only, builds one curve per link keyed by the negated
 * joint angle, and applies both curves each Update once loading has succeeded.
 */
using UnityEngine;
using System.Collections;
using SaveSystem;
using System.Collections.Generic;

public class AnimDoozerPiston : ITakeAngle
{
    public string CurveFileName;
    public AnimatedJoint Watch;
    public Transform Link1;
    public Transform Link2;
    private float starty;
    private float startz;
    private float starty2;
    private float startz2;
    public bool _isactive;
    public AnimationCurve ACurve1 = new AnimationCurve();
    public AnimationCurve ACurve2 = new AnimationCurve();
    private List<Vector2> _points = new List<Vector2>();
    public float angle;
    public Vector3 axis1;
    public Vector3 axis2;
    public string Folder;

    public override void GatherCurve()
    {
        // The negative target speed moves the joint down, so the loop below ends once Angle
        // reaches Min.
        Watch.TargetSpeed = -10;
        StartCoroutine(GatherC());

    }

    IEnumerator GatherC()
    {
        var toSerialize = new List<XmlVector3>();
        while (Watch.Angle > Watch.Min)
        {
                float a1;
                Link1.localRotation.ToAngleAxis(out a1, out axis1);
                float a2;
                Link2.localRotation.ToAngleAxis(out a2, out axis2);
                // Each sample is (-Angle, signed link1 angle, signed link2 angle). The signs come
                // from the axes' x components because ToAngleAxis never returns a negative angle.
                toSerialize.Add(new XmlVector3(new Vector3(-Watch.Angle, a1 * Mathf.Sign(axis1.x), a2 * Mathf.Sign(axis2.x))));
            yield return new WaitForSeconds(0.1f);
        }
        // The global encryption flag is turned off only around this save and then restored.
        var _old = SaveSystem.SaveManager.EncryptFiles;
        SaveSystem.SaveManager.EncryptFiles = false;
        SaveSystem.SaveManager.Save(Folder+CurveFileName + ".txt", toSerialize);
        SaveSystem.SaveManager.EncryptFiles = _old;
        yield return null;
    }

    void Start()
    {
        InitCurves();
    }

    void InitCurves()
    {
        // The loader does not add Folder, so the saved file must be reachable under the bare
        // CurveFileName.
        var curve = Resources.Load<TextAsset>(CurveFileName);
        if (!curve)
        {
            _isactive = false;
            return;
        }
        var _old = SaveSystem.SaveManager.EncryptFiles;
        SaveSystem.SaveManager.EncryptFiles = false;
        // Decoding runs with the SaveSystem encryption flag temporarily cleared, then the previous
        // value is restored.
        var list = GoldDiggerS.SaveManager.LoadBytes<List<XmlVector3>>(curve.bytes);
        SaveSystem.SaveManager.EncryptFiles = _old;
        // ClampForever before the first key makes joint angles below the recorded range hold the
        // first sample.
        ACurve1.preWrapMode = WrapMode.ClampForever;
        ACurve2.preWrapMode = WrapMode.ClampForever;
        foreach (var vector3 in list)
        {
            ACurve1.AddKey(vector3.x, vector3.y);
            ACurve2.AddKey(vector3.x, vector3.z);
        }
        _isactive = true;
    }

    void Update()
    {
        if (!_isactive)
        {
            return;
        }
        // The curves are keyed on the negated joint angle, matching what GatherC stored.
        var angle1 = ACurve1.Evaluate(-Watch.Angle);
        var angle2 = ACurve2.Evaluate(-Watch.Angle);

            // The rotation axes come from the public axis1 and axis2 fields, which only gathering
            // writes.
            Link1.localRotation = Quaternion.AngleAxis(angle1, axis1);
            Link2.localRotation = Quaternion.AngleAxis(angle2, axis2);
    }
}
