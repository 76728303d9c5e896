using UnityEngine;

// The root of AtmosGator's cloud field: the clouds (EGClouds) read their colours here; the field
// starts turned by StartYRotation.
public class ACF : MonoBehaviour
{
    public float SkyScaleReference;
    public float StartYRotation;
    public Gradient CloudsColorGradient;
    public Color CloudsBaseColor = Color.gray;

    private void Start()
    {
        transform.rotation = Quaternion.Euler(0f, StartYRotation, 0f);
    }
}
