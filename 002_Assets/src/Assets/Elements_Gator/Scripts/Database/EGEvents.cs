/*
 * A static event is declared for each of four timed slots, weather changes, day-phase changes,
 * precipitation changes and thunder light spawning, and each is raised through a matching Trig
 * method. Because the events are static, subscribers attach to the type itself, and any EGEvents
 * instance raises the same subscriber lists. Instance lazily creates one shared ScriptableObject,
 * so callers need no asset. Each Trig method checks for null first, because invoking an event with
 * no subscribers would throw.
 */
using UnityEngine;

namespace DalvoDor.EGSystem
{
    public class EGEvents : ScriptableObject
    {
        public delegate void TimedEvent ();
        public delegate void WexChanged ();
        public delegate void DayPhaseChanged ( EGPreset.DayPhases currentPhase );
        public delegate void SetCurrentPrecipitation ( ElementsGator.Precipitations precipitation );
        public delegate void SpawnThunderLights ();
        public static event TimedEvent OnTimedEvent_1;
        public static event TimedEvent OnTimedEvent_2;
        public static event TimedEvent OnTimedEvent_3;
        public static event TimedEvent OnTimedEvent_4;
        public static event WexChanged OnWexChanged;
        public static event DayPhaseChanged OnDayPhaseChanged;
        public static event SetCurrentPrecipitation OnSetCurrentPrecipitation;
        public static event SpawnThunderLights OnSpawnThunderLights;
        /// <summary>
        /// Holds the cached shared instance. Instance creates it with CreateInstance on first
        /// access, and it stays cached until DestroyInstance clears the reference.
        /// </summary>
        static EGEvents instance = null;
        public static EGEvents Instance
        {
            get
            {
                if ( instance == null )
                {
                    instance = ScriptableObject.CreateInstance<EGEvents> ();
                }
                return instance;
            }
        }
        void OnApplicationQuit ()
        {
            DestroyInstance ();
        }

        /// <summary>
        /// Only drops the cached reference, so the next Instance call builds a new object. Static
        /// event subscriptions are untouched and stay attached.
        /// </summary>
        void DestroyInstance ()
        {
            instance = null;
        }

        /// <summary>
        /// Maps slot numbers 1 to 4 onto OnTimedEvent_1 through OnTimedEvent_4. Any other value,
        /// including 0, falls through the switch and raises nothing.
        /// </summary>
        public void TrigTimedEvent ( uint pEventIndex )
        {
            switch ( pEventIndex )
            {
                case 1:
                    if ( OnTimedEvent_1 != null )
                    {
                        OnTimedEvent_1 ();
                    }
                    break;
                case 2:
                    if ( OnTimedEvent_2 != null )
                    {
                        OnTimedEvent_2 ();
                    }
                    break;
                case 3:
                    if ( OnTimedEvent_3 != null )
                    {
                        OnTimedEvent_3 ();
                    }
                    break;
                case 4:
                    if ( OnTimedEvent_4 != null )
                    {
                        OnTimedEvent_4 ();
                    }
                    break;
            }
        }
        public void TrigDayPhaseChanged ( EGPreset.DayPhases currentPhase )
        {
            if ( OnDayPhaseChanged != null )
            {
                OnDayPhaseChanged ( currentPhase );
            }
        }
        public void TrigWeatherIsChanged ()
        {
            if ( OnWexChanged != null )
            {
                OnWexChanged ();
            }
        }
        public void TrigSetCurrentPrecipitation ( ElementsGator.Precipitations precipitation )
        {
            if ( OnSetCurrentPrecipitation != null )
            {
                OnSetCurrentPrecipitation ( precipitation );
            }
        }
        public void TrigSpawnThunderLights ()
        {
            if ( OnSpawnThunderLights != null )
            {
                OnSpawnThunderLights ();
            }
        }
    }
}
