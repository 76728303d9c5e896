using DalvoDor.EGSystem;
using UnityEngine;

// The weather particle systems and wind of the scene, for the weather sounds (WeatherSound).
// WeatherParticles: 0 rain, 1 heavy rain, 2 snow; taken from the elements when not set.
public class WetherReferences : MonoBehaviour
{
    public static WetherReferences instance;

    public ParticleSystem[] WeatherParticles;
    public WindZone Wind;
    public GElement Rain1;
    public GElement Rain2;
    public GElement Snow;

    private void Awake()
    {
        instance = this;
        if (WeatherParticles == null || WeatherParticles.Length < 3)
            WeatherParticles = new[] { Particles(Rain1), Particles(Rain2), Particles(Snow) };
    }

    private void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    private static ParticleSystem Particles(GElement element)
    {
        return element != null ? element.ParticleSystem : null;
    }
}
