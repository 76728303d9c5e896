using UnityEngine;

// Picks the fog colour from the skybox of the legacy Environment Gator: the tint of its cubemap,
// blended with the second and third cubemaps by the skybox's "_Blend".
public class CubeMapColorGrabber
{
    public bool Initialized;

    private int _cubemapCount;

    public void Initialize(int cubemapCount)
    {
        _cubemapCount = cubemapCount;
        Initialized = RenderSettings.skybox != null;
    }

    public Color PickColorAtSpot()
    {
        Material sky = RenderSettings.skybox;
        if (sky == null || !sky.HasProperty("_Tint"))
            return RenderSettings.fogColor;
        Color color = sky.GetColor("_Tint");
        float blend = sky.HasProperty("_Blend") ? sky.GetFloat("_Blend") : 0f;
        for (int i = 2; i <= _cubemapCount; i++)
        {
            string tint = "_Tint" + i;
            if (sky.HasProperty(tint))
                color = Color.Lerp(color, sky.GetColor(tint), Mathf.Clamp01(blend - (i - 2)));
        }
        return color;
    }
}
