/*
 * Shakes a sluice body with a sine-wave impulse while the machine has power, and drives engine,
 * load, water-jet and dirt-in sounds from the power and water states. The bool flags record which
 * sounds are on, so Play and Stop are sent only when a state changes, not every frame. Dirt
 * entering the ShakerIn trigger raises the dirt and load sounds. A restartable coroutine then
 * fades the dirt sound after half a second and drops the load sound 5 to 15 seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
    public class GlacierCreek : WashplantShakerBase
    {
        private float time;

        public float Frequency = 6f;

        public Rigidbody ShakerRigidbody;

        public Vector3 lastForce;

        public Vector3 Force;

        public List<GameObject> VFX = new List<GameObject>();

        public bool EngineSoundPlayed;

        public bool WaterSoundPlayed;

        public bool DirtInSoundPlayed;

        public bool LoadSoundPlayed;

        public FMODUnity.StudioEventEmitter EngineSound;

        public FMODUnity.StudioEventEmitter LoadSound;

        public FMODUnity.StudioEventEmitter WaterJetsSound;

        public FMODUnity.StudioEventEmitter DirtInSound;

        public ContactForwarder ShakerIn;

        private Coroutine ShakerInCorutine;

        public override void Start()
        {
            base.Start();
            ShakerIn.TriggerEnterEvent += new ContactForwarder.OnTrigger(ShakerInDirt);
        }

        protected override void Update()
        {
            base.Update();

            if (Power.HavePower && !EngineSoundPlayed)
            {
                // The engine event is released through its "Release" parameter (0 while running, 1
                // when powered off) instead of being stopped. The load sound, by contrast, is
                // stopped outright.
                EngineSound.SetParameter("Release", 0f);
                EngineSound.Play();
                LoadSound.Play();
                EngineSoundPlayed = true;
            }
            else if (!Power.HavePower && EngineSoundPlayed)
            {
                EngineSound.SetParameter("Release", 1f);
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
            // The VFX objects follow the water state every frame, whatever the sound flags say.
            foreach (GameObject gameObject in VFX)
            {
                gameObject.SetActive(Water.HaveWater);
            }
        }

        private void FixedUpdate()
        {
            if (Power.HavePower)
            {
                // The impulse is Force scaled by sin(time), so the body is pushed back and forth
                // along Force. lastForce keeps the latest value.
                Vector3 vector = Mathf.Sin(time) * Force;
                lastForce = vector;
                ShakerRigidbody.AddForce(vector, ForceMode.Impulse);
                // The phase advances twice as fast while the sine is negative, so the backward
                // half of each stroke is shorter. With Frequency 6 and a 0.02 s step, the phase
                // moves about 0.377 rad per step, or about 0.754 on the negative half.
                if (Mathf.Sin(time) < 0f)
                {
                    time += Time.fixedDeltaTime * Frequency * 3.1415927f;
                }

                time += Time.fixedDeltaTime * Frequency * 3.1415927f;
            }
        }

        private void ShakerInDirt(Collider collider)
        {
            if (collider.GetComponent<VirtualVolumeDirt>())
            {
                if (!DirtInSoundPlayed)
                {
                    DirtInSound.SetParameter("Release", 0f);
                    DirtInSound.Play();
                    DirtInSoundPlayed = true;
                }
                if (!LoadSoundPlayed)
                {
                    LoadSound.SetParameter("Load", 1f);
                }
                // Restarting the coroutine on each dirt entry resets its timers, so steady dirt
                // keeps the load sound raised.
                if (ShakerInCorutine != null)
                {
                    StopCoroutine(ShakerInCorutine);
                }
                ShakerInCorutine = StartCoroutine(DirtInCorutine());
            }
        }

        private IEnumerator DirtInCorutine()
        {
            // After 0.5 s the dirt sound is released and its flag cleared, so the next entry can
            // replay it. The load level then drops after a random 5 to 15 s unless new dirt
            // restarts this coroutine.
            yield return new WaitForSeconds(0.5f);
            DirtInSound.SetParameter("Release", 1f);
            DirtInSoundPlayed = false;
            yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 15f));
            LoadSound.SetParameter("Load", 0f);
            yield break;
        }
    }
}
