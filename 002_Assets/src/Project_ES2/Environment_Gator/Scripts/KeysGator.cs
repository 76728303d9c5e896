using UnityEngine;

// Seasonal correction of the legacy Environment Gator's day gradients and curves: in summer the
// keys before noon move earlier and those after noon later (longer days), in winter the reverse.
public class KeysGator
{
    private static KeysGator _instance;

    public static KeysGator Instance
    {
        get { return _instance ?? (_instance = new KeysGator()); }
    }

    public void Initialize()
    {
    }

    public void AdjustGradientKeys(Gradient gradient, float shcInCents, AtmosGator.Seasons season)
    {
        if (gradient == null)
            return;
        GradientColorKey[] colors = gradient.colorKeys;
        GradientAlphaKey[] alphas = gradient.alphaKeys;
        for (int i = 0; i < colors.Length; i++)
            colors[i].time = Shift(colors[i].time, shcInCents, season);
        for (int i = 0; i < alphas.Length; i++)
            alphas[i].time = Shift(alphas[i].time, shcInCents, season);
        gradient.SetKeys(colors, alphas);
    }

    public void AdjustCurveKey(AnimationCurve curve, float shcInCents, AtmosGator.Seasons season)
    {
        if (curve == null)
            return;
        Keyframe[] keys = curve.keys;
        for (int i = 0; i < keys.Length; i++)
            keys[i].time = Shift(keys[i].time, shcInCents, season);
        curve.keys = keys;
    }

    public void DestroyInstance()
    {
        _instance = null;
    }

    private static float Shift(float time, float shcInCents, AtmosGator.Seasons season)
    {
        float shift = season == AtmosGator.Seasons.Summer ? shcInCents : season == AtmosGator.Seasons.Winter ? -shcInCents : 0f;
        if (time <= 0f || time >= 1f || Mathf.Approximately(time, 0.5f))
            return time;
        return Mathf.Clamp(time < 0.5f ? time - shift : time + shift, 0.001f, 0.999f);
    }
}
