using UnityEngine;
using UnityStandardAssets.ImageEffects;

// The "pro" extras of the legacy Environment Gator: sun shafts on the first camera, shown only
// under a clear or partly cloudy sky.
public class EGPro_Features : MonoBehaviour
{
    private SunShafts _shafts;

    public void ShaftsInit()
    {
        EnvironmentGator gator = GetComponent<EnvironmentGator>();
        Camera cam = gator.Cameras != null && gator.Cameras.Count > 0 ? gator.Cameras[0] : Camera.main;
        _shafts = cam != null ? cam.GetComponent<SunShafts>() : null;
        if (_shafts == null)
            return;
        foreach (Transform body in gator.Satellites)
        {
            Satellite satellite = body.GetComponent<Satellite>();
            if (satellite != null && satellite.cType == Satellite.CelestialTypes.TheSun)
                _shafts.sunTransform = body;
        }
        WexChanges();
    }

    public void WexChanges()
    {
        if (_shafts == null)
            return;
        AtmosGator.WeatherStatuses weather = GetComponent<AtmosGator>().WeatherNow;
        _shafts.enabled = weather == AtmosGator.WeatherStatuses.clear || weather == AtmosGator.WeatherStatuses.partlyCloudy;
    }
}
