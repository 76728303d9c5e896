using System;
using UnityEngine;


/// <summary>
/// Basic class that gives a way to hook into the resuming and suspending delegates and timing.
/// </summary>
public class PS4LifecycleManager : SelfSpawningSingleton<PS4LifecycleManager>
{
    /// <summary>
    /// Called before the game suspends and goes into the background.
    /// </summary>
    public event Action Suspending;

    /// <summary>
    /// Called whenever the game resumes from the background or resumes from the beginning
    /// </summary>
    public event Action Resuming;

    /// <summary>
    /// Always false, so callers treat the app as running in the foreground. C# lets only this class
    /// raise Suspending and Resuming, and none of its members does.
    /// </summary>
    public bool IsRunningInBackground
    {
        get { return false; }
    }


    private bool _previousInBackground;
}
