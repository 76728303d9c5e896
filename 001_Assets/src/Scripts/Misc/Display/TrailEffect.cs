/*
 * Drives the dust particles and trail found under one wheel's collider from that wheel's ground
 * contact. The constructor looks up both components once, and either may be missing, so Update
 * skips it. Smoke emits only while grounded on a surface that has a dust material, whose material
 * it takes; the trail emits whenever the wheel is grounded.
 */
using UnityEngine;
using VehiclePhysics;
using PigeonCoopToolkit.Effects.Trails;

public class TrailEffect
{
    public VehicleBase.WheelState Wheel;
    public ParticleSystem Smoke;
    public ParticleSystemRenderer SmokeRenderer;
    public Trail Trail;

    public TrailEffect(VehicleBase.WheelState wheel)
    {
        Wheel = wheel;
        Smoke = Wheel.wheelCol.GetComponentInChildren<ParticleSystem>();
        Trail = Wheel.wheelCol.GetComponentInChildren<Trail>();

        if (Smoke != null)
        {
            SmokeRenderer = Smoke.GetComponent<ParticleSystemRenderer>();
        }
    }

    public void Update()
    {
        if (Smoke != null)
        {
            if(Wheel.grounded)
            {
                // The dust material is chosen from the physics material of the collider under the
                // wheel.
                Material material = RoadSurfaceManager.GetDustParticleMaterialFor(Wheel.hit.collider.sharedMaterial);

                if (material != null)
                {
                    SmokeRenderer.material = material;
                }

                // With no dust material the previous renderer material is kept but emission is
                // turned off.
                Smoke.enableEmission = material != null;
            }
            else
            {
                Smoke.enableEmission = false;
            }
        }

        if (Trail != null)
        {
            Trail.Emit = Wheel.grounded;
        }
    }
}
