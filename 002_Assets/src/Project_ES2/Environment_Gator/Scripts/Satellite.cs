using UnityEngine;

// A celestial body of the legacy Environment Gator (sun, moon); EnvironmentGator turns it
// through the day starting from its midnight position.
public class Satellite : MonoBehaviour
{
    public enum CelestialTypes
    {
        TheSun,
        TheMoon,
        Other
    }

    public enum RotationTypes
    {
        Revolution,
        Orbit
    }

    public CelestialTypes cType;
    public RotationTypes RotationType;
    public float moonStartRot;
    public bool HasLight;
    public bool IsMoon;

    // At midnight a revolving light points straight up and an orbiting body is straight under the world.
    public void ResetToMidnightPos(float worldRadius, float distGroundAtmos)
    {
        if (RotationType == RotationTypes.Revolution)
        {
            transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
            return;
        }
        transform.localPosition = new Vector3(0f, -(worldRadius + distGroundAtmos), 0f);
        transform.localRotation = Quaternion.identity;
    }
}
