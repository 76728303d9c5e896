/*
 * Animates a solid axle from the vehicle's wheel state and wears or locks broken wheels. Start
 * caches the axle's rest rotation and the wheelState array from the VPVehicleController on the
 * same object. Each LateUpdate first applies wear: compression above 1.3 lowers durability, and a
 * destroyed wheel is forced to stop. When both fake transforms are set, it places the axle at
 * their mean height and rolls it by the angle between them. It then steers the hubs, spins the
 * wheels, and turns the drive shaft.
 */
using UnityEngine;
using VehiclePhysics;

public class PickupSuspension : MonoBehaviour
{
    public Transform L_Wheel;
    public Transform R_Wheel;

    public Transform Axle;
    public Transform L_FakeTransform;
    public Transform R_FakeTransform;
    public Transform L_Hub;
    public Transform R_Hub;
    public VPWheelCollider WheelCollider_L;
    public VPWheelCollider WheelCollider_R;
    public Transform DriveShaft;
    public Transform DriveShaftLookAt;
    /// <summary>
    /// Roll axis in the axle's own space, because the roll is multiplied onto localRotation from
    /// the right.
    /// </summary>
    public Vector3 AxleRotationAxis = Vector3.forward;
    public bool LockAngle;
    /// <summary>
    /// Marks a mirrored right wheel: it keeps a 180° yaw and its spin is negated.
    /// </summary>
    public bool RightWheelRotate180Y;
    /// <summary>
    /// Indices into wheelState. By default the left wheel is 0 and the right is 1.
    /// </summary>
    public int WheelRIndex = 1;
    public int WheelLIndex;
    public CheckAndRepair L_WheelCheckAndRepair;
    public CheckAndRepair R_WheelCheckAndRepair;
    /// <summary>
    /// Passed to FroceStopWheel for every destroyed wheel.
    /// </summary>
    public float BrokenWheelBreakValue = 10000;

    private Quaternion _startAxleRotation;
    private VehiclePhysics.VehicleBase.WheelState[] wheels;

    private VPVehicleController MyVehicleController;

    void Start()
    {
        // Axle is optional here, but LateUpdate uses it whenever both fake transforms are set.
        if (Axle != null)
            _startAxleRotation = Axle.localRotation;

        wheels = GetComponent<VPVehicleController>().wheelState;
        MyVehicleController = GetComponent<VPVehicleController>();
    }

    private void LateUpdate()
    {
        // Wear grows with the extra compression. At 1.5 the call is UpdateDurability(0.5,
        // DrivingThroughHoles). At 1.3 or less there is no wear. Once destroyed, the wheel is
        // forced to stop on every frame.
        if (L_WheelCheckAndRepair != null && wheels[WheelLIndex].suspensionCompression > 1.3f && !L_WheelCheckAndRepair.IsDestroyed)
        {
            L_WheelCheckAndRepair.UpdateDurability(wheels[WheelLIndex].suspensionCompression - 1, CheckAndRepair.EWearConditions.DrivingThroughHoles);
        }
        else if (L_WheelCheckAndRepair != null && L_WheelCheckAndRepair.IsDestroyed)
        {
            MyVehicleController.FroceStopWheel(WheelLIndex, BrokenWheelBreakValue);
        }

        if (R_WheelCheckAndRepair != null && wheels[WheelRIndex].suspensionCompression > 1.3f && !R_WheelCheckAndRepair.IsDestroyed)
        {
            R_WheelCheckAndRepair.UpdateDurability(wheels[WheelRIndex].suspensionCompression - 1, CheckAndRepair.EWearConditions.DrivingThroughHoles);
        }
        else if (R_WheelCheckAndRepair != null && R_WheelCheckAndRepair.IsDestroyed)
        {
            MyVehicleController.FroceStopWheel(WheelRIndex, BrokenWheelBreakValue);
        }

        if (L_FakeTransform != null && R_FakeTransform != null)
        {
            Vector3 myPositionL = L_FakeTransform.localPosition;
            Vector3 myPositionR = R_FakeTransform.localPosition;
            // Angle in degrees of the line from R to L. Example: L at (-1, 0.1) and R at (1, -0.1)
            // give atan2(0.2, -2) ≈ 174.3°. Adding 180 gives 354.3°, which is a tilt of about
            // -5.7°.
            float AngleBetween = Mathf.Atan2(myPositionL.y - myPositionR.y, myPositionL.x - myPositionR.x) * 180 / Mathf.PI;

            // Only the height changes: the axle's x and z stay put.
            Axle.localPosition = new Vector3(Axle.localPosition.x, (myPositionR.y + myPositionL.y) / 2, Axle.localPosition.z);

            // Rebuilding from the rest rotation keeps the roll from adding up across frames.
            Axle.localRotation = _startAxleRotation;
            Axle.localRotation *= Quaternion.AngleAxis(AngleBetween + 180f, AxleRotationAxis);

            if (L_Hub != null)
            {
                // The hub yaws by the collider's steer angle.
                L_Hub.localRotation = Quaternion.Euler(0, WheelCollider_L.steerAngle, 0);

                if (L_WheelCheckAndRepair != null && L_WheelCheckAndRepair.IsDestroyed)
                {
                    // A destroyed wheel shows no spin and is forced to stop again.
                    L_Wheel.localRotation = Quaternion.Euler(0, 0, 0);

                    MyVehicleController.FroceStopWheel(WheelLIndex, BrokenWheelBreakValue);
                }
                else
                {
                    // 57.29578 converts the collider's angular position from radians to degrees.
                    L_Wheel.localRotation = Quaternion.Euler(WheelCollider_L.angularPosition * 57.29578f, 0, 0);
                }
            }
            else
            {
                // Without a hub, the wheel is updated the same way but not steered.
                if (L_WheelCheckAndRepair != null && L_WheelCheckAndRepair.IsDestroyed)
                {
                    L_Wheel.localRotation = Quaternion.Euler(0, 0, 0);

                    MyVehicleController.FroceStopWheel(WheelLIndex, BrokenWheelBreakValue);
                }
                else
                {
                    L_Wheel.localRotation = Quaternion.Euler(WheelCollider_L.angularPosition * 57.29578f, 0, 0);
                }
            }


            if (R_Hub != null)
            {
                R_Hub.localRotation = Quaternion.Euler(0, WheelCollider_R.steerAngle, 0);
                if (R_WheelCheckAndRepair != null && R_WheelCheckAndRepair.IsDestroyed)
                {
                    // A destroyed right wheel keeps its mirror yaw.
                    R_Wheel.localRotation = Quaternion.Euler(0, RightWheelRotate180Y ? 180 : 0, 0);

                    MyVehicleController.FroceStopWheel(WheelRIndex, BrokenWheelBreakValue);
                }
                else
                {
                    R_Wheel.localRotation = Quaternion.Euler(WheelCollider_R.angularPosition * 57.29578f * (RightWheelRotate180Y ? -1 : 1), RightWheelRotate180Y ? 180 : 0, 0);
                }
            }
            else
            {
                if (R_WheelCheckAndRepair != null && R_WheelCheckAndRepair.IsDestroyed)
                {
                    R_Wheel.localRotation = Quaternion.Euler(0, RightWheelRotate180Y ? 180 : 0, 0);

                    MyVehicleController.FroceStopWheel(WheelRIndex, BrokenWheelBreakValue);
                }
                else
                {
                    R_Wheel.localRotation = Quaternion.Euler(WheelCollider_R.angularPosition * 57.29578f * (RightWheelRotate180Y ? -1 : 1), RightWheelRotate180Y ? 180 : 0, 0);
                }
            }

            if (DriveShaft != null)
            {
                DriveShaft.LookAt(DriveShaftLookAt);
                // The shaft aims at DriveShaftLookAt, then spins by the sum of both wheel angles.
                // Two wheels at 1 rad each give about 114.6°.
                DriveShaft.Rotate(Vector3.forward, WheelCollider_R.angularPosition * 57.29578f + WheelCollider_L.angularPosition * 57.29578f);
            }
        }
    }
}
