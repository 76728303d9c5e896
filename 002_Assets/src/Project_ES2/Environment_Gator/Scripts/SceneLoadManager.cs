using UnityEngine;

// Carries the legacy Environment Gator's hour, season and weather from one scene to the next.
public class SceneLoadManager : MonoBehaviour
{
    public float startAt;
    public string season;
    public string currentWex;
    public string forecast;

    private static SceneLoadManager _instance;

    public static SceneLoadManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<SceneLoadManager>();
            if (_instance == null)
                _instance = new GameObject("SceneLoadManager").AddComponent<SceneLoadManager>();
            return _instance;
        }
    }

    public void Initialize()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void StoreValues(float hour, string season, string wexNow, string forecast)
    {
        startAt = hour;
        this.season = season;
        currentWex = wexNow;
        this.forecast = forecast;
    }
}
