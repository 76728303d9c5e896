using UnityEngine;

// The height fog image effect on the first EG camera; the curves module drives its settings.
public class PGlobalFog : MonoBehaviour
{
    [System.Serializable]
    public class AdvancedSettings
    {
        public float WorldScale;
        public float ScatteringSize;
        public float contrast;
        public float Turbidity;
    }

    public float GFogHeight;
    public float heightDensity;
    public AdvancedSettings Advanced;
}
