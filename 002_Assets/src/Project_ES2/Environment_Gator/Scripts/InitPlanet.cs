using UnityEngine;

// The world set-up script of the legacy Environment Gator; EnvironmentGator only holds a field of it.
public class InitPlanet : MonoBehaviour
{
}
