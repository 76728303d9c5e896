using UnityEngine;

// Fades the first EG camera in from black when enabled (Alpha 1 = black, 0 = clear).
public class CameraFade : MonoBehaviour
{
    public float FadeTime = 2f;
    public float Alpha;

    private void OnEnable()
    {
        Alpha = 1f;
    }

    private void Update()
    {
        if (Alpha > 0f)
            Alpha = Mathf.Max(0f, Alpha - Time.deltaTime / Mathf.Max(FadeTime, 0.0001f));
    }
}
