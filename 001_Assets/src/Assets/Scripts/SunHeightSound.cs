/*
 * Feeds the sun's position and the game hour into every listed FMOD emitter each frame. The Time
 * parameter is the sun's height on EGSpace's curve, rescaled so that noon reads 1, the progress-0
 * minimum reads 3, and the morning climbs through 4 and wraps to 0. The Hour parameter is the game
 * clock modulo 12.
 */
using System.Collections.Generic;
using UnityEngine;
using DalvoDor.EGSystem;
using GoldDigger;


public class SunHeightSound : MonoBehaviour {

    public List<FMODUnity.StudioEventEmitter> SunHeightSounds;

    public float TimeNow;

    EGEngine engine;
    EGSpace space;

    float sunMax;
    float sunMin;

    private void Awake()
    {
        engine = FindObjectOfType<EGEngine>();
        space = FindObjectOfType<EGSpace>();
    }
    private void Update()
    {
        if (space && engine)
        {

            sunMax = space.SunHeightCurve.Evaluate(0.5f);
            sunMin = space.SunHeightCurve.Evaluate(0%1);
            float time = 0;
            float timeOfDay = engine.TimeModule.GetDayProgress;

            if(timeOfDay < 0.5f)
            {
                // In the morning half, heights from the progress-0 minimum to the noon maximum map
                // to -1..1, and negatives wrap to 3..4. For example, a height a quarter of the way
                // up gives -0.5, which is stored as 3.5.
                time = Mathf.InverseLerp(sunMin, sunMax, space.SunHeightCurve.Evaluate(timeOfDay)) * 2 - 1;
                if (time < 0)
                    time = 4 + time;
            }
            else
            {
                // In the afternoon half, heights from the noon maximum back down to the minimum
                // map to 1..3.
                time = Mathf.InverseLerp(sunMax, sunMin, space.SunHeightCurve.Evaluate(timeOfDay)) * 2 + 1;
            }

            foreach (var SunHeightSound in SunHeightSounds)
                SunHeightSound.SetParameter("Time", time);

            TimeNow = time;


            foreach(var SunHeightSound in SunHeightSounds)
            {
                // Within 0.03 of an hour past the hour, Hour snaps to the whole hour; for example,
                // GameTime 14.02 sends 2, while 14.5 sends 2.5.
                if (Singleton<GameStateManager>.Instance.GameTime % 1 < 0.03f)
                    SunHeightSound.SetParameter("Hour", Mathf.RoundToInt(Singleton<GameStateManager>.Instance.GameTime) % 12);
                else
                    SunHeightSound.SetParameter("Hour", Singleton<GameStateManager>.Instance.GameTime % 12);

            }

        }
    }
}
