using System;
using UnityEngine;

// Events of the legacy Environment Gator (v1): weather and time-of-day changes, timed events,
// a new day, thunder-and-lightning flashes.
public class EGEventsManager
{
    public delegate void WexChanged();
    public delegate void ElementsGatorSet(Transform parent);
    public delegate void ToDChanged();
    public delegate void TLActive();

    public static event WexChanged OnWexChanged;
    public static event ElementsGatorSet OnElementsGatorSet;
    public static event ToDChanged OnToDChanged;
    public static event TLActive OnTLActive;
    public static event Action<int> OnTimeEvent;
    public static event Action OnNewDay;

    private static EGEventsManager _instance;

    public static EGEventsManager Instance
    {
        get { return _instance ?? (_instance = new EGEventsManager()); }
    }

    public bool Initialized { get; private set; }

    public void Initialize()
    {
        Initialized = true;
    }

    public void TriggerOnToDChanged()
    {
        if (OnToDChanged != null)
            OnToDChanged();
    }

    public void TrigTimeEvent(int eventIndex)
    {
        if (OnTimeEvent != null)
            OnTimeEvent(eventIndex);
    }

    public void TrigOnNewDay()
    {
        if (OnNewDay != null)
            OnNewDay();
    }

    public void TrigOnWexChanged()
    {
        if (OnWexChanged != null)
            OnWexChanged();
    }

    public void TrigTLActive()
    {
        if (OnTLActive != null)
            OnTLActive();
    }
}
