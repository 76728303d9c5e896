/*
 * Records and replays a five-link pose driven by one joint value. While gathering, FixedUpdate
 * widens the Watch joint's linear limit step by step up to _max, and a coroutine samples that
 * limit and the five links' rotation angles every 0.1 s, then writes them as a plain text file. On
 * Start, a file of the same name is read from Resources into five AnimationCurves keyed by the
 * limit. UpdateAngles then moves a value along that range and poses each link from its curve.
 */
using SaveSystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimRipper : ITakeAngle
{
    private List<Vector3> _points = new List<Vector3>();

    private List<Vector3> _points2 = new List<Vector3>();

    /// <summary>
    /// ACurve1 to ACurve5 map the Watch limit value, used as key time, to the angle in degrees of
    /// Link1 to Link5; InitCurves fills them once and UpdateAngles evaluates them.
    /// </summary>
    public AnimationCurve ACurve1 = new AnimationCurve();

    public AnimationCurve ACurve2 = new AnimationCurve();

    public AnimationCurve ACurve3 = new AnimationCurve();

    public AnimationCurve ACurve4 = new AnimationCurve();

    public AnimationCurve ACurve5 = new AnimationCurve();

    public string CurveFileName;

    public ConfigurableJoint Watch;

    public Transform Link1;

    public Transform Link2;

    public Transform Link3;

    public Transform Link4;

    public Transform Link5;

    public bool _isactive;

    public float angle;

    /// <summary>
    /// axis1 to axis5 receive each link's rotation axis from ToAngleAxis at every sample, so after
    /// gathering they hold the last sampled axes; UpdateAngles rebuilds rotations about whatever
    /// they hold.
    /// </summary>
    public Vector3 axis1;

    public Vector3 axis2;

    public Vector3 axis3;

    public Vector3 axis4;

    public Vector3 axis5;

    public string Folder;

    public bool _gathering;

    public float _max;

    public float _currValue;
    
    public AnimRipper()
    {
    }

    public override void GatherCurve()
    {
        // The flag must be true before the coroutine starts, because GatherC samples only while it
        // stays true, and FixedUpdate clears it when the sweep ends.
        this._gathering = true;
        base.StartCoroutine(this.GatherC());
    }

    private void FixedUpdate()
    {
        if (!this._gathering)
        {
            return;
        }
        SoftJointLimit linearLimit = this.Watch.linearLimit;
        if (linearLimit.limit >= this._max)
        {
            this._gathering = false;
            return;
        }
        // Grows the limit by one hundredth of _max per physics step: with _max 2 and a limit
        // starting at 0, it reaches 2 after 100 steps, and the next step finds it at 2 and stops
        // gathering.
        linearLimit.limit = linearLimit.limit + this._max / 100f;
        this.Watch.linearLimit = linearLimit;
    }

    private IEnumerator GatherC()
    {
        List<Xmlfloat6> toSerialize = new List<Xmlfloat6>();
        while (this._gathering)
        {

            float watch = this.Watch.linearLimit.limit;
            float angle1;
            float angle2;
            float angle3;
            float angle4;
            float angle5;
            this.Link1.localRotation.ToAngleAxis(out angle1, out this.axis1);
            this.Link2.localRotation.ToAngleAxis(out angle2, out this.axis2);
            this.Link3.localRotation.ToAngleAxis(out angle3, out this.axis3);
            this.Link4.localRotation.ToAngleAxis(out angle4, out this.axis4);
            this.Link5.localRotation.ToAngleAxis(out angle5, out this.axis5);
            toSerialize.Add(new Xmlfloat6()
            {
                f1 = watch,
                f2 = angle1,
                f3 = angle2,
                f4 = angle3,
                f5 = angle4,
                f6 = angle5
            });
            yield return new WaitForSeconds(0.1f);
        }
        // Encryption is turned off just for this write so the file is plain text, then the
        // previous setting is put back.
        bool encryptFiles = SaveManager.EncryptFiles;
        SaveManager.EncryptFiles = false;
        SaveManager.Save<List<Xmlfloat6>>(string.Concat(this.Folder, this.CurveFileName, ".txt"), toSerialize, string.Empty, false);
        SaveManager.EncryptFiles = encryptFiles;
        yield return null;
    }

    private void Start()
    {
        InitCurves();
    }

    private void InitCurves()
    {
        TextAsset textAsset = Resources.Load<TextAsset>(CurveFileName);
        if (!textAsset)
        {
            this._isactive = false;
            return;
        }
        bool encryptFiles = SaveManager.EncryptFiles;
        SaveManager.EncryptFiles = false;
        List<Xmlfloat6> xmlfloat6 = GoldDiggerS.SaveManager.LoadBytes<List<Xmlfloat6>>(textAsset.bytes);
        SaveManager.EncryptFiles = encryptFiles;
        // ClampForever before the first key holds values below the lowest recorded limit at the
        // first sample's angles.
        this.ACurve1.preWrapMode = WrapMode.ClampForever;
        this.ACurve2.preWrapMode = WrapMode.ClampForever;
        this.ACurve3.preWrapMode = WrapMode.ClampForever;
        this.ACurve4.preWrapMode = WrapMode.ClampForever;
        this.ACurve5.preWrapMode = WrapMode.ClampForever;
        foreach (Xmlfloat6 xmlfloat61 in xmlfloat6)
        {
            this.ACurve1.AddKey(xmlfloat61.f1, xmlfloat61.f2);
            this.ACurve2.AddKey(xmlfloat61.f1, xmlfloat61.f3);
            this.ACurve3.AddKey(xmlfloat61.f1, xmlfloat61.f4);
            this.ACurve4.AddKey(xmlfloat61.f1, xmlfloat61.f5);
            this.ACurve5.AddKey(xmlfloat61.f1, xmlfloat61.f6);
        }
        this._isactive = true;
    }

    public void UpdateAngles(float delta)
    {
        if (!this._isactive)
        {
            return;
        }
        // _currValue accumulates deltas and stays inside 0.._max: with _max 2, at 1.95 a delta of
        // 0.1 gives 2.05, clamped to 2.
        this._currValue += delta;
        this._currValue = Mathf.Clamp(this._currValue, 0f, this._max);
        float single = this.ACurve1.Evaluate(this._currValue);
        float single1 = this.ACurve2.Evaluate(this._currValue);
        float single2 = this.ACurve3.Evaluate(this._currValue);
        float single3 = this.ACurve4.Evaluate(this._currValue);
        float single4 = this.ACurve5.Evaluate(this._currValue);
        this.Link1.localRotation = Quaternion.AngleAxis(single, this.axis1);
        this.Link2.localRotation = Quaternion.AngleAxis(single1, this.axis2);
        this.Link3.localRotation = Quaternion.AngleAxis(single2, this.axis3);
        this.Link4.localRotation = Quaternion.AngleAxis(single3, this.axis4);
        this.Link5.localRotation = Quaternion.AngleAxis(single4, this.axis5);
    }
}
