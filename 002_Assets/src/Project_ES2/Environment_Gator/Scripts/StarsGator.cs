using UnityEngine;

// The starfield of the legacy Environment Gator: it fades in at the fadeIn hour and out at the
// fadeOut hour of the EG clock (Alpha 0..1, also set on its material's "_Alpha").
public class StarsGator : MonoBehaviour
{
    public float FadeSpeed = 0.5f;
    public float Alpha;

    private int _fadeIn = 20;
    private int _fadeOut = 5;
    private EnvironmentGator _gator;

    public void SetFadeTime(int fadeIn, int fadeOut)
    {
        _fadeIn = fadeIn;
        _fadeOut = fadeOut;
    }

    private void Update()
    {
        if (_gator == null)
            _gator = GetComponentInParent<EnvironmentGator>();
        if (_gator == null)
            return;
        float hour = _gator._InGameClockHour;
        bool night = _fadeIn > _fadeOut ? hour >= _fadeIn || hour < _fadeOut : hour >= _fadeIn && hour < _fadeOut;
        Alpha = Mathf.MoveTowards(Alpha, night ? 1f : 0f, FadeSpeed * Time.deltaTime);
        Renderer starfield = GetComponent<Renderer>();
        if (starfield != null && starfield.material.HasProperty("_Alpha"))
            starfield.material.SetFloat("_Alpha", Alpha);
    }
}
