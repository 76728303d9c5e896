// Builder of EnvironmentGatorDemo (helper "env"): the legacy Environment Gator v1 demo scene with AtmosGator, the
// global ElementsGator (rain, snow, mist, thunder, wind zone), clouds, its GUI and sounds.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static partial void LegacyEnvironmentGator()
        {
            var camera = Obj("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioListener>();
            RenderSettings.skybox = Mat();

            var elements = Obj("ElementsGator");
            elements.tag = "ElementsG";
            elements.SetActive(false);
            Obj("EGTLSystem", elements.transform).AddComponent<EGTLSystem>();
            foreach (var name in new[] { "PS_Rain", "PS_Snow", "PS_MistP", "Fluffy_Snow", "Fast_Snow" })
            {
                var ps = Obj(name, elements.transform);
                ps.AddComponent<ParticleSystem>();
                ps.AddComponent<ParticleSystemRenderer>().sharedMaterial = Mat();
                if (name == "PS_MistP")
                {
                    var mist = Obj("GroundMist", ps.transform);
                    mist.AddComponent<ParticleSystem>();
                    mist.AddComponent<ParticleSystemRenderer>().sharedMaterial = Mat();
                }
            }
            var wind = Obj("EGWindZone", elements.transform);
            wind.AddComponent<WindZone>();
            wind.AddComponent<EGWindZone>();
            elements.AddComponent<ElementsGator>().Ps_MistPrec_Activations = new bool[4];

            var eg = Obj("EnvironmentGator");
            eg.SetActive(false);
            var geo = Obj("Geo", eg.transform);
            foreach (var name in new[] { "SOP", "Sky", "Ground" }) Obj(name, geo.transform);
            foreach (var name in new[] { "StarsGator", "EGLandScape", "EGGUI", "FPSHUD" }) Obj(name, eg.transform);
            eg.transform.Find("StarsGator").gameObject.AddComponent<StarsGator>();
            foreach (var name in new[] { "EnvG_AudioSource_A", "EnvG_AudioSource_B" }) Obj(name, eg.transform).AddComponent<AudioSource>();
            var sats = new Transform[2];
            for (int i = 0; i < 2; i++)
            {
                var sat = Obj(i == 0 ? "Sun" : "Moon", geo.transform.Find("SOP"));
                sat.AddComponent<Light>().type = LightType.Directional;
                var satellite = sat.AddComponent<Satellite>();
                satellite.cType = i == 0 ? Satellite.CelestialTypes.TheSun : Satellite.CelestialTypes.TheMoon;
                satellite.HasLight = true; satellite.IsMoon = i == 1;
                if (i == 0) sat.AddComponent<LensFlare>();
                sats[i] = sat.transform;
            }
            var atmos = eg.AddComponent<AtmosGator>();
            atmos.AcfSysMode = AtmosGator.ACFSysModes.Custom;
            atmos.ActivateTemperature = true;
            atmos.ACF = Engine.CreatePrefab("ACF"); // the cloud field: two perlin dome cloud layers
            atmos.ACF.AddComponent<ACF>();
            foreach (var purpose in new[] { EGClouds.InGameCloudsFunctions.OCStart, EGClouds.InGameCloudsFunctions.OverCast })
            {
                var cloud = Rendered(purpose.ToString(), atmos.ACF.transform).AddComponent<EGClouds>();
                cloud.CloudType = EGClouds.CloudTypes.PerlinDomeCloud; cloud.CloudPurpose = purpose;
            }
            eg.AddComponent<AmbienceAudioGator>();
            var gator = eg.AddComponent<EnvironmentGator>();
            gator.GameWorldName = "Geo"; gator.DemoMode = true; // its GUI window opens with G
            gator.wexType = AtmosGator.WeatherEngineTypes.Dyn; gator.Variability = AtmosGator.WexChangeProbabilities.Always;
            gator.Satellites = sats;
            // The prefab's light curves over the day (0 midnight, 0.5 noon): the sun up from 6 to 18, the moon at night.
            gator.SunLightCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 0f), new Keyframe(0.5f, 1f), new Keyframe(0.75f, 0f), new Keyframe(1f, 0f));
            gator.SatLightCurve = new AnimationCurve(new Keyframe(0f, 0.3f), new Keyframe(0.25f, 0f), new Keyframe(0.75f, 0f), new Keyframe(1f, 0.3f));
            gator.KGActiveGradients = new bool[7]; gator.KGActiveCurves = new bool[4]; gator.EGProModulesState = new bool[1];
            eg.AddComponent<EnvG_GUI>();
            eg.AddComponent<EGSoundsManager>();
            elements.SetActive(true);
            eg.SetActive(true);
        }
    }
}
