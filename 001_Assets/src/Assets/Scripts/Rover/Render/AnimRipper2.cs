/*
 * Keeps each Obj aimed at its LookObject while letting only its local x rotation change, and
 * places Riper along two curves by a progress value in 0..1. It also runs in edit mode, and Update
 * re-aims every frame without advancing progress.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class AnimRipper2 : MonoBehaviour
{
    public List<Transform> Obj;

    public List<Transform> LookObject;

    public List<Vector3> LookUp;

    public List<Vector3> StartAngles = new List<Vector3>();

    public bool Paused;

    public Transform Riper;

    public AnimationCurve RiperY;

    public AnimationCurve RiperZ;

    public float CurrentProgress;
    
    public AnimRipper2()
    {
    }
    
    private void Awake()
    {
        foreach (Transform obj in this.Obj)
        {
            StartAngles.Add(obj.localRotation.eulerAngles);
        }
    }

    public void Update()
    {
        UpdateAngles(0f);
    }

    public void UpdateAngles(float delta)
    {
        // Progress moves by eight times delta and stays in 0..1: a delta of 0.05 adds 0.4.
        this.CurrentProgress += delta * 8f;
        this.CurrentProgress = Mathf.Clamp(this.CurrentProgress, 0f, 1f);
        for (int i = 0; i < this.Obj.Count; i++)
        {
            this.Obj[i].LookAt(this.LookObject[i], this.LookUp[i]);
            // After LookAt, local y and z are reset to the values recorded in Awake, so only the
            // pitch about x follows the target.
            this.Obj[i].localRotation = Quaternion.Euler(this.Obj[i].localRotation.eulerAngles.x, this.StartAngles[i].y, this.StartAngles[i].z);
        }
        if (this.Paused)
        {
            return;
        }
        this.Riper.localPosition = new Vector3(0f, this.RiperY.Evaluate(this.CurrentProgress), this.RiperZ.Evaluate(this.CurrentProgress));
    }

    private float AngleBetweenVector2(Vector2 vec1, Vector2 vec2)
    {
        Vector2 vector2 = vec2 - vec1;
        float single = (vec2.y < vec1.y ? -1f : 1f);
        return Vector2.Angle(Vector2.right, vector2) * single;
    }
    
}
