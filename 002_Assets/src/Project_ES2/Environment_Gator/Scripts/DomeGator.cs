using UnityEngine;

// The sky dome of the legacy Environment Gator; only its quality setting is used.
public class DomeGator : MonoBehaviour
{
    public enum GDomeQualityModes
    {
        High,
        Medium,
        Low
    }
}
