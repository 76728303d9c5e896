/*
 * Drives a wash plant shaker and its sounds from the power and water state set up by
 * WashplantShakerBase. FixedUpdate oscillates the shaker rigidbody on a sine wave while power is
 * on and ShakerStopped is false. It does this either by adding velocity or by placing the body
 * directly relative to the frame. Update switches engine, load and water sounds only when the
 * state changes, tracking each with a flag. It also plays the water VFX and wears the hose and
 * springs. Dirt entering the ShakerIn trigger starts a timed coroutine that shapes the dirt-in and
 * load sound parameters.
 */
using ParticlePlayground;
using UnityEngine;
using System.Collections.Generic;

namespace GoldDigger
{
    public class WashPlantShaker : WashplantShakerBase
    {
        public bool ShakerStopped;
        public Rigidbody WashPlantShakerRigidbody;
        public float GoldInsideWashplant;
        public Vector3 StartPos;
        public Vector3 Force;
        public float Frequency = 6.0f;
        public List<Transform> ParticleSystemsTransform;
        public PlaygroundParticlesC WaterParticles;
        public float ParticlePressure = 1f;
        public CheckAndRepair WaterRopeToBreak;
        public List<RopeWrenchScrewComponent> WaterRopeToBreakWrench;
        public Animation VFXAnim;
        public float time;
        public Vector3 lastForce;
        public CheckAndRepair Hose;
        public bool MoveRigidbody;
        public List<CheckAndRepair> MySpringsCheckAndRepair = new List<CheckAndRepair>();

        private Vector3 ShakerToFrameStartPos;
        public bool up = true;
        public Vector3 LastPos;

        public bool EngineSoundPlayed = false;
        public bool WaterSoundPlayed = false;
        public bool DirtInSoundPlayed = false;
        public bool LoadSoundPlayed = false;

        public FMODUnity.StudioEventEmitter EngineSound;
        public FMODUnity.StudioEventEmitter LoadSound;
        public FMODUnity.StudioEventEmitter WaterJetsSound;
        public FMODUnity.StudioEventEmitter DirtInSound;

        public ContactForwarder ShakerIn;
        private Coroutine ShakerInCorutine;

        protected virtual void Start()
        {
            base.Start();

            // This records the shaker's start point in this object's local space, so the
            // MoveRigidbody path can follow the frame if the frame moves.
            ShakerToFrameStartPos = transform.InverseTransformPoint(WashPlantShakerRigidbody.transform.position);
            
            // ShakerIn must be assigned before Start, or this subscription throws.
            ShakerIn.TriggerEnterEvent += ShakerInDirt;
        }

        private void ShakerInDirt(Collider collider)
        {
            if (collider.GetComponent<VirtualVolumeDirt>())
            {
                if (!DirtInSoundPlayed)
                {
                    DirtInSound.SetParameter("Release", 0);
                    DirtInSound.Play();
                    DirtInSoundPlayed = true;
                }

                if (!LoadSoundPlayed)
                {
                    LoadSound.SetParameter("Load", 1);
                }

                // Each new dirt hit restarts the timer, so a steady stream of dirt keeps the load
                // sound up.
                if (ShakerInCorutine != null)
                    StopCoroutine(ShakerInCorutine);

                ShakerInCorutine = StartCoroutine(DirtInCorutine());
            }
        }

        private System.Collections.IEnumerator DirtInCorutine()
        {
            yield return new WaitForSeconds(0.5f);
            // Half a second after the last hit the dirt sound is released and may play again.
            // After another 5 to 15 s with no new dirt, the load parameter drops back to 0.
            DirtInSound.SetParameter("Release", 1f);
            DirtInSoundPlayed = false;
            yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 15f));
            LoadSound.SetParameter("Load", 0);
        }

        protected override void Update()
        {
            base.Update();

            // The flags make Play and Stop fire only when power or water changes, not every frame.
            if (Power.HavePower && !EngineSoundPlayed)
            {
                EngineSound.SetParameter("Release", 0);
                EngineSound.Play();
                LoadSound.Play();
                EngineSoundPlayed = true;
            }
            else if (!Power.HavePower && EngineSoundPlayed)
            {
                EngineSound.SetParameter("Release", 1);
                LoadSound.Stop();
                EngineSoundPlayed = false;
            }

            if (Water.HaveWater && !WaterSoundPlayed)
            {
                WaterJetsSound.Play();
                WaterSoundPlayed = true;
            }
            else if (!Water.HaveWater && WaterSoundPlayed)
            {
                WaterJetsSound.Stop();
                WaterSoundPlayed = false;
            }

            if (Water.HaveWater && VFXAnim)
            {
                VFXAnim.gameObject.SetActive(true);
                if (!VFXAnim.isPlaying)
                    VFXAnim.Play();

                // Hose wear only builds while water flows and VFXAnim is assigned, because this
                // check sits inside that branch.
                if (Hose)
                {
                    Hose.UpdateDurability(Time.deltaTime, CheckAndRepair.EWearConditions.ArmMoving);
                }
            }
            else if (VFXAnim)
            {
                VFXAnim.gameObject.SetActive(false);
                VFXAnim.Stop();
            }

            if (Power.HavePower)
            {
                // Springs wear by frame time whenever there is power, even if ShakerStopped is
                // set.
                foreach (CheckAndRepair mySpring in MySpringsCheckAndRepair)
                {
                    mySpring.UpdateDurability(Time.deltaTime, CheckAndRepair.EWearConditions.EngineWorking);
                }
            }
        }

        private void FixedUpdate()
        {
            if (!ShakerStopped && Power.HavePower)
            {
                if (!MoveRigidbody)
                {
                    var pos = Mathf.Sin(time) * Force;
                    lastForce = pos;
                    // VelocityChange adds this vector to the velocity each fixed step regardless
                    // of mass. The push therefore follows sin(time), up and down around zero.
                    WashPlantShakerRigidbody.AddForce(pos, ForceMode.VelocityChange);
                }
                else
                {
                    var delta = Mathf.Sin(time) * Force;
                    lastForce = delta;

                    // The offset is applied in this object's local space, on top of the recorded
                    // start point and StartPos, and is then converted to world space.
                    LastPos = transform.TransformPoint(ShakerToFrameStartPos + delta + StartPos);
                    WashPlantShakerRigidbody.transform.position = LastPos;
                }
                // During the negative half of the sine wave, time advances twice per step. For
                // example, with Frequency 6 and a 0.02 s step, the positive half lasts about 0.167
                // s and the negative half about 0.083 s.
                if (Mathf.Sin(time) < 0)
                {
                    time += Time.fixedDeltaTime * Frequency * Mathf.PI;
                }
                time += Time.fixedDeltaTime * Frequency * Mathf.PI;
            }
        }

        private void EmitParticles(Transform transform)
        {
            var direction = transform.transform.up.normalized;
            WaterParticles.initialVelocityMax = direction * ParticlePressure;
            WaterParticles.initialVelocityMin = direction * ParticlePressure;
            WaterParticles.scriptedEmissionPosition = transform.transform.position;
            WaterParticles.Emit();
        }
    }
}
