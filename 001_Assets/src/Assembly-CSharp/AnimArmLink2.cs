/*
 * Records, and later plays back, how two linked transforms rotate as a watched joint moves.
 * GatherCurve drives the joint downward and samples both links every 0.1 s until the joint reaches
 * its minimum. It saves the samples unencrypted as (negated joint angle, link1 angle, link2
 * angle). At Start, InitCurves loads a resource with the same name into two AnimationCurves keyed
 * by the negated joint angle. Update then sets both links from those curves each frame, but only
 * when loading succeeded.
 */
using System.Collections;
using SaveSystem;
using UnityEngine;
using System.Collections.Generic;

public class AnimArmLink2 : ITakeAngle
{
    public string CurveFileName;
    public AnimatedJoint  Watch;
    public Transform Link1;
    public Transform Link2;
    private float starty;
    private float startz;
    private float starty2;
    private float startz2;
    public bool _isactive;
    public bool IsAxisAngle;
    public AnimationCurve ACurve1 = new AnimationCurve();
    public AnimationCurve ACurve2 = new AnimationCurve();
    private List<Vector2> _points = new List<Vector2>();
    public float angle;
    public Vector3 axis1;
    public Vector3 axis2;
    public override void GatherCurve()
    {
        // A negative target speed drives the joint toward Min, and the loop in GatherC waits for
        // that to happen.
        Watch.TargetSpeed = -10;
        StartCoroutine(GatherC());

    }

    IEnumerator GatherC()
    {
        var toSerialize = new List<XmlVector3>();
        // Sampling stops only once Angle is no longer above Min. If the joint never gets there,
        // the coroutine never saves.
        while (Watch.Angle > Watch.Min)
        {
            if (this.IsAxisAngle)
            {
                float a,b;
                Link1.localRotation.ToAngleAxis(out a, out axis1);
                Link2.localRotation.ToAngleAxis(out b, out axis2);
                // The angle from ToAngleAxis is never negative, so it takes the sign of the axis's
                // x component. Rotations about opposite x directions therefore stay distinct, for
                // example 30° about -x is stored as -30.
                toSerialize.Add(new XmlVector3(new Vector3(-Watch.Angle,a*Mathf.Sign(axis1.x),b*Mathf.Sign(axis2.x))));
            }
            else
            {
                var a1 = Link1.localEulerAngles.x;
                var a2 = Link2.localEulerAngles.x;
                a1 = FixEuler(a1);
                a2 = FixEuler(a2);
                toSerialize.Add(new XmlVector3(new Vector3(-Watch.Angle, a1, a2)));
            }
            
            yield return new WaitForSeconds(0.1f);
        }
        // The encryption flag is global, so it is switched off only for this save and then
        // restored.
        var _old = SaveSystem.SaveManager.EncryptFiles;
        SaveSystem.SaveManager.EncryptFiles = false;
        SaveSystem.SaveManager.Save(CurveFileName + ".txt", toSerialize);
        SaveSystem.SaveManager.EncryptFiles = _old;
        yield return null;
    }

    /// <summary>
    /// Maps Unity's 0..360 Euler output into -180..180 so the curve has no jump at zero, for
    /// example 350 becomes -10.
    /// </summary>
    private float FixEuler(float a1)
    {
        if (a1 > 180.0f)
        {
            return a1 - 360.0f;
        }
        return a1;
    }


    private void Start ()
    {
        InitCurves();
    }

    private  void InitCurves()
    {
        // The resource is looked up by CurveFileName alone. If it is missing, _isactive stays
        // false and Update does nothing.
        var curve = Resources.Load<TextAsset>(CurveFileName);
        if (!curve)
        {
            _isactive = false;
            return;
        }
        var _old = SaveSystem.SaveManager.EncryptFiles;
        SaveSystem.SaveManager.EncryptFiles = false;
        var list = GoldDiggerS.SaveManager.LoadBytes<List<XmlVector3>>(curve.bytes);
        SaveSystem.SaveManager.EncryptFiles = _old;
        // With ClampForever before the first key, joint angles earlier than any recorded sample
        // keep the first sampled link angle.
        ACurve1.preWrapMode = WrapMode.ClampForever;
        ACurve2.preWrapMode = WrapMode.ClampForever;
        foreach (var vector3 in list)
        {
            ACurve1.AddKey(vector3.x, vector3.y);
            ACurve2.AddKey(vector3.x, vector3.z);
        }
        _isactive = true;
    }

    private void Update()
    {
        if (!_isactive)
        {
            return;
        }
        var angle1 = ACurve1.Evaluate(-Watch.Angle);
        var angle2 = ACurve2.Evaluate(-Watch.Angle);

        if (this.IsAxisAngle)
        {
            // axis1 and axis2 are public fields. They are written only while gathering, so
            // playback uses whatever values they currently hold.
            Link1.localRotation = Quaternion.AngleAxis(angle1, axis1);
            Link2.localRotation = Quaternion.AngleAxis(angle2, axis2);
        }
        else
        {
            Link1.localEulerAngles = new Vector3(angle1, 0, 0);
            Link2.localEulerAngles = new Vector3(angle2, 0, 0);
        }
    }

    /// <summary>
    /// Treats one circle of radius radius0 at the origin and one of radius radius1 at (cx1, cy1).
    /// K2 is the distance from the second centre to their common chord, and KK2 is the cosine of
    /// the angle at that centre. For example, with radii 3 and 4 and centre (5,0), A=5, K2=3.2 and
    /// KK2=0.8, which gives 36.87° and 53.13°. If the circles do not meet, KK2 lies outside ±1 and
    /// the angles are NaN. The method always returns 1.
    /// </summary>
    private int FindAngle(float radius0, float cx1, float cy1, float radius1, out float angle1, out float angle2)
    {
        // Find the distance between the centers.

        float A = Mathf.Sqrt(cx1 * cx1 + cy1 * cy1);
        float B = 1f / A;
        float K = (radius0*radius0 - radius1*radius1 + A*A)/(2*A);
        float K2 = (radius1 * radius1 - radius0 * radius0 + A * A) / (2 * A);

        float KK2 = K2 / radius1;
        angle1 = Mathf.Acos(KK2) * Mathf.Rad2Deg;
        angle2 = Mathf.Asin(KK2) * Mathf.Rad2Deg;
        return 1;
    }
}
