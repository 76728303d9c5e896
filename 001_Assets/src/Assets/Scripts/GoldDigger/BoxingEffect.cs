/*
 * Deforms terrain under a vehicle. While its MachineController is controlled, each vehicle update
 * passes wheel footprints, and optionally blade boxes, to the TerrainDeformer on the ground the
 * wheels touch. Awake derives the smoothing radii from the first custom box or from a wheel
 * collider. UpdateVehicle hands the radii to SROptions on the first controlled update and reads
 * them back afterwards, so values edited there apply while driving. ComputeBox does the per-wheel
 * work and picks smoothing or box deformation based on SmoothEffect.
 */
using System;
using UnityEngine;
using VehiclePhysics;

namespace GoldDigger
{
    public class BoxingEffect : VehicleBehaviour
    {

        public MeshFilter SizeReferenceMesh;
        public float radius;
        public float radiusmin;
        public Vector3 halfsize;
        public bool SmoothEffect = true;
        MachineController MyMachineController;
        public BoxCollider[] CustomBoxes;
        public int[] CustomWheels;

        bool first = true;

        private void Awake()
        {

 

            if (SizeReferenceMesh)
            {
                // The mesh's local bounds extents become the half length and half width of each
                // wheel footprint.
                halfsize = SizeReferenceMesh.mesh.bounds.extents;
            }
            
            MyMachineController = GetComponent<MachineController>();
            if (CustomBoxes != null && CustomBoxes.Length > 0)
            {
                // With boxes, the first box's height sets radius and a tenth of it sets radiusmin.
                // Without boxes, a wheel radius of 0.4 gives radius 0.5 and radiusmin 0.1.
                radius = CustomBoxes[0].size.y;
                radiusmin = radius * 0.1f;
            } else
            {
                VPWheelCollider vPW = GetComponentInChildren<VPWheelCollider>();
                radius = vPW.radius * 1.25f;
                radiusmin = vPW.radius * 0.25f;
            }
        }

        public override void UpdateVehicle()
        {
            base.UpdateVehicle();
            if (MyMachineController.IsControlled())
            {
                // first is set again whenever control is lost, so each new controlled session
                // republishes this vehicle's radii.
                if (first)
                {
                    SROptions.Current.SmoothTerrainMaxHeight = radius;
                    SROptions.Current.SmoothTerrainMinHeight = radiusmin;
                    SROptions.Current.OnPropertyChanged("SmoothTerrainMaxHeight");
                    SROptions.Current.OnPropertyChanged("SmoothTerrainMinHeight");
                    first = false;
                } else
                {
                    radius = SROptions.Current.SmoothTerrainMaxHeight;
                    radiusmin = SROptions.Current.SmoothTerrainMinHeight;
                }

                if (CustomBoxes.Length > 0)
                {
                    // Any exception, such as a grounded wheel with no hit collider, abandons the
                    // rest of this update's deformation silently.
                    try
                    {

                        TerrainDeformer DigInstance = null;
                        // The deformer is taken only from the first grounded wheel's hit; blades
                        // are skipped when no wheel is grounded.
                        for (int i = 0, c = vehicle.wheelState.Length; i < c; ++i)
                        {
                            VehicleBase.WheelState w = vehicle.wheelState[i];
                            if (w.grounded)
                            {
                                DigInstance = w.wheelCol.visualHit.collider.GetComponent<TerrainDeformer>();
                                break;
                            }
                        }
                        if (DigInstance)
                        {
                            foreach (BoxCollider blade in CustomBoxes)
                            {
                                // The smoothing point is the bottom centre of the blade box, with
                                // half its depth and half its width as footprint axes and zero
                                // slip.
                                Vector3 v = blade.transform.TransformPoint(blade.center) - blade.size.y * blade.transform.up * 0.5f;
                                DigInstance.CalculateSmooth(v, blade.transform.forward * blade.size.z * 0.5f, blade.transform.right * blade.size.x * 0.5f, 0, radius, radiusmin);
                            }
                        }

                        for (int i = 0; i < CustomWheels.Length; i++)
                        {
                            // CustomWheels holds wheel indices, and indices beyond the wheel count
                            // are skipped.
                            if (CustomWheels[i] < vehicle.wheelState.Length)
                            {
                                VehicleBase.WheelState wheel = vehicle.wheelState[CustomWheels[i]];
                                ComputeBox(wheel, i);
                            }

                        }



                    } catch (Exception)
                    {

                    }



                } else
                {
                    for (int i = 0; i < vehicle.wheelState.Length; i++)
                    {
                        VehicleBase.WheelState wheel = vehicle.wheelState[i];
                        ComputeBox(wheel, i);
                    }
                }

           
            } else
            {
                first = true;
            }
        }

        private void ComputeBox(VehicleBase.WheelState ws, int id)
        {
            // Wheels that are not grounded leave the terrain untouched.
            if (!ws.grounded)
            {
                return;
            }

            try
            {
                TerrainDeformer DigInstance = ws.wheelCol.visualHit.collider.GetComponent<TerrainDeformer>();
                if (DigInstance == null)
                {
                    return;
                }

                Vector3 position = ws.wheelCol.visualHit.point;
                Vector3 forward = ws.wheelCol.cachedTransform.forward * (halfsize.z);
                Vector3 right = ws.wheelCol.cachedTransform.right * (halfsize.x);
                // Tyre slip is passed to the deformer along with the footprint, which lies along
                // the wheel's own forward and right axes.
                float slip = ws.combinedTireSlip;


                if (SmoothEffect)
                {
                    DigInstance.CalculateSmooth(position, forward, right, slip, radius, radiusmin);
                }
                else
                {
                    DigInstance.CalculateBox(position, forward, right, slip, halfsize.z, 0.1f);
                }

            }
            catch (Exception)
            {

            }
        }
    }
}
