/*
 * Drives a sluice's water surface, particles and sound from the dirt box in the pan it is attached
 * to. Attach and Detach set or clear the pan. Each frame Update picks the current box and fades
 * the water material toward a dirty, clean or empty look. It starts the sound when water arrives
 * and releases it as water stops.
 */
using System.Collections.Generic;
using UnityEngine;


namespace GoldDigger
{
    public class HogPanSluice : Holdable
    {
        public Renderer Water;
        public Material WaterMaterial;
        public HogPan MyHogPan;
        public HogPanDirtBox Box;
        public List<ParticleSystem> WaterParticles;
        public FMODUnity.StudioEventEmitter WaterSound;
        public bool SoundIsPlaying = false;
        public Holder Moss1;
        public Holder Moss2;

        /// <summary>
        /// Renderer.material gives this renderer its own material instance, so the fades change
        /// only this sluice's water.
        /// </summary>
        public void Awake()
        {
            WaterMaterial = Water.material;
        }

        public override void Attach(GameObject obj)
        {
            base.Attach(obj);
            // While no pan is found above the attached object, Update switches everything off.
            MyHogPan = obj.GetComponentInParent<HogPan>();
        }
        public override void Detach()
        {
            base.Detach();
            MyHogPan = null;
        }

        public void Update()
        {
            if (MyHogPan)
            {
                // MudBox takes precedence when both holders are filled.
                if (MyHogPan.MudBox.ObjectInHolder != null)
                    Box = MyHogPan.MudBox.ObjectInHolder.GetComponent<HogPanDirtBox>();
                else if (MyHogPan.MudBox2.ObjectInHolder != null)
                    Box = MyHogPan.MudBox2.ObjectInHolder.GetComponent<HogPanDirtBox>();
                else
                    Box = null;
                if (Box != null)
                {
                    if (Box.HaveWater)
                    {
                        Water.enabled = true;
                        // Lerping by Time.deltaTime moves each value a frame-sized share of the
                        // remaining distance. For example, _Dirtiness at 1 with a 0.02 s frame
                        // moves to 0.98 toward 0. Dirty water aims for dirtiness 1 and foam 0.2;
                        // clean water aims for 0 and 1.
                        WaterMaterial.SetFloat("_Dirtiness", Mathf.Lerp(WaterMaterial.GetFloat("_Dirtiness"), Box.HaveDirtWater ? 1f : 0f, Time.deltaTime));
                        WaterMaterial.SetFloat("_FoamOpacity", Mathf.Lerp(WaterMaterial.GetFloat("_FoamOpacity"), Box.HaveDirtWater ? .2f : 1f, Time.deltaTime));
                        WaterMaterial.SetFloat("_NormalPower", Mathf.Lerp(WaterMaterial.GetFloat("_NormalPower"), 1f, Time.deltaTime));
                        // The flag keeps Play from restarting the emitter every frame.
                        if (!SoundIsPlaying && WaterSound)
                        {
                            WaterSound.SetParameter("Release", 0f);
                            WaterSound.Play();
                            SoundIsPlaying = true;
                        }
                    }
                    else if (WaterMaterial.GetFloat("_Dirtiness") > .01f || WaterMaterial.GetFloat("_FoamOpacity") > .01f)
                    {
                        WaterMaterial.SetFloat("_Dirtiness", Mathf.Lerp(WaterMaterial.GetFloat("_Dirtiness"), 0f, Time.deltaTime));
                        WaterMaterial.SetFloat("_FoamOpacity", Mathf.Lerp(WaterMaterial.GetFloat("_FoamOpacity"), 0f, Time.deltaTime));
                        WaterMaterial.SetFloat("_NormalPower", Mathf.Lerp(WaterMaterial.GetFloat("_NormalPower"), 0f, Time.deltaTime));
                        if (SoundIsPlaying && WaterSound)
                        {
                            WaterSound.SetParameter("Release", 1f);
                        }
                    }
                    else
                    {
                        Water.enabled = false;
                        if (SoundIsPlaying && WaterSound)
                        {
                            WaterSound.SetParameter("Release", 1f);
                            SoundIsPlaying = false;
                        }
                    }
                    foreach (var p in WaterParticles)
                    {
                        // Emission follows HaveWater at once, with no fade.
                        p.enableEmission = Box.HaveWater;
                    }
                }
                else
                {
                    Water.enabled = false;
                    foreach (var p in WaterParticles)
                    {
                        p.enableEmission = false;
                    }
                    if (SoundIsPlaying && WaterSound)
                    {
                        WaterSound.SetParameter("Release", 1f);
                        SoundIsPlaying = false;
                    }
                }
            }
            else
            {
                Water.enabled = false;
                foreach (var p in WaterParticles)
                {
                    p.enableEmission = false;
                }
                if (SoundIsPlaying && WaterSound)
                {
                    WaterSound.SetParameter("Release", 1f);
                    SoundIsPlaying = false;
                }
            }
        }
    }
}
