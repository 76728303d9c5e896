/*
 * Feeds the current weather into FMOD emitters each frame. It reads the rain, snow and wind
 * sources from the shared WetherReferences instance and sets the RainIntensity, SnowIntensity and
 * WindIntensity parameters on every emitter. It also keeps copies in public fields. Each intensity
 * is a particle emission rate divided by the top of that system's emission range.
 */
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;



public class WeatherSound : MonoBehaviour
{
    public List<StudioEventEmitter> WeatherSounds;

    [HideInInspector]
    public ParticleSystem Rain1;
    [HideInInspector]
    public ParticleSystem Rain2;
    [HideInInspector]
    public ParticleSystem Snow;
    [HideInInspector]
    public WindZone Wind;

    public float SnowIntensity;
    public float RainIntensity;
    public float WindIntensity;
    void Awake()
    {
        
    }
    void Update()
    {
        if (WetherReferences.instance == null)
            return;
        foreach (var item in WeatherSounds)
        {
            // Indices 0, 1 and 2 of WeatherParticles are used as the two rain systems and the snow
            // system.
            Rain1 = WetherReferences.instance.WeatherParticles[0];
            Rain2= WetherReferences.instance.WeatherParticles[1];
            Snow = WetherReferences.instance.WeatherParticles[2];
            Wind= WetherReferences.instance.Wind;
            if (Rain1 && WetherReferences.instance.WeatherParticles[1])
            {                      
                item.SetParameter("RainIntensity", (Rain1.emissionRate/ WetherReferences.instance.Rain1.EmissionRange.y) + (Rain2.emissionRate / WetherReferences.instance.Rain2.EmissionRange.y));
                RainIntensity = (Rain1.emissionRate / WetherReferences.instance.Rain1.EmissionRange.y) + (Rain2.emissionRate / WetherReferences.instance.Rain2.EmissionRange.y)/2;
            }
            if (Snow)
            {
                // For example, an emission rate of 50 with a range top of 200 gives 0.25.
                item.SetParameter("SnowIntensity", Snow.emissionRate / WetherReferences.instance.Snow.EmissionRange.y);
                SnowIntensity = Snow.emissionRate / WetherReferences.instance.Snow.EmissionRange.y;
            }
            if (Wind)
            {
                item.SetParameter("WindIntensity", Wind.windMain);
                WindIntensity = Wind.windMain;
            }
        }
    }

}
