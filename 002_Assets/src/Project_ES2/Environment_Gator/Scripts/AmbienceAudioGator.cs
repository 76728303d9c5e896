using UnityEngine;

// The weather ambience of the legacy Environment Gator: of its child audio sources only the one
// named after the current weather plays.
public class AmbienceAudioGator : MonoBehaviour
{
    public string CurrentWeather;

    public void SetWeatherMixerSnapShots(string weatherName)
    {
        CurrentWeather = weatherName;
        foreach (AudioSource source in GetComponentsInChildren<AudioSource>(true))
            source.mute = !string.Equals(source.name, weatherName, System.StringComparison.OrdinalIgnoreCase);
    }
}
