/*
 * Orients the two end bones of a skinned rope every frame according to Bends. A value of 0 aims
 * the bones straight at each other, and 1 restores their starting local rotations. Values in
 * between blend each straight-facing rotation toward its hook's rotation combined with the
 * starting pose. While the object is outlined, the bones are forced straight.
 */
using UnityEngine;

public class SkinnedMeshRopePointsControler : MonoBehaviour
{
    public Transform RopePointDown;
    public Transform RopePointUp;
    public Transform HookDown;
    public Transform HookUp;
    public ConfigurableJoint MyJoint;
    [Range(0f, 1f)]
    public float Bends;

    Quaternion StartRorDown;
    Quaternion StartRotUp;
    OutlineData _myOutlineData;
    private void Awake()
    {
        StartRorDown = RopePointDown.localRotation;
        StartRotUp = RopePointUp.localRotation;
        _myOutlineData = GetComponent<OutlineData>();
    }

    void Update()
    {
        float bendsAmount = Bends;
        Vector3 DirVector = RopePointDown.position - RopePointUp.position;
        if (_myOutlineData.IsOutlined || _myOutlineData.IsOutlinedHolder)
            bendsAmount = 0f;
        DirVector.Normalize();
        // These are exact float comparisons, so only the slider's end values take the shortcuts.
        if (bendsAmount == 0)
        {
            RopePointDown.LookAt(RopePointUp);
            RopePointUp.LookAt(RopePointDown);
        }
        else if (bendsAmount == 1)
        {
            RopePointDown.localRotation = StartRorDown;
            RopePointUp.localRotation = StartRotUp;
        }
        else
        {
            // A faces the down bone toward the up bone and B the reverse, and at Bends 0.5 each
            // rotation lies halfway toward its hook's rotation times the start pose.
            Quaternion A = Quaternion.LookRotation(-DirVector, RopePointUp.up);
            Quaternion B = Quaternion.LookRotation(DirVector, RopePointDown.up);
            A = Quaternion.Lerp(A, HookDown.rotation * StartRorDown, bendsAmount);
            B = Quaternion.Lerp(B, HookUp.rotation * StartRotUp, bendsAmount);
            RopePointDown.rotation = A;
            RopePointUp.rotation = B;
        }
    }
}
