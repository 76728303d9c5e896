using System.Collections;
using UnityEngine;

/// <summary>
/// Provides static methods to call start coroutines. This is necessary because static functions can not 
/// call StartCoroutine directly.
/// </summary>
public class CoroutineContainer : SelfSpawningSingleton<CoroutineContainer> {

    /// <summary>
    /// Runs a routine asyncronously. This will create an instance of the Behaviour if there isn't one already.
    /// </summary>
    /// <param name="routine">The routine to start</param>
    /// <returns></returns>
    public static Coroutine RunCoroutine(IEnumerator routine) {
        // Reading Instance creates a host GameObject on first use, so callers need no scene setup
        // before starting a coroutine.
        return Instance.StartCoroutine(routine);
    }

    /// <summary>
    /// Cancel a running coroutine
    /// </summary>
    /// <param name="coroutine">The coroutine to cancel</param>
    public static void CancelCoroutine(Coroutine coroutine) {
        Instance.StopCoroutine(coroutine);
    }

    /// <summary>
    /// Runs a coroutine asynchronously with a callback to execute a method when the coroutine is finished.
    /// </summary>
    /// <param name="routine">The coroutine to run</param>
    /// <param name="coroutineCompletedCallback">Callback for when the coroutine is finished</param>
    /// <returns></returns>
    public static Coroutine RunCoroutineWithCallback(IEnumerator routine, System.Action coroutineCompletedCallback) {
        return RunCoroutine(RunMonitoredCorutine(routine, coroutineCompletedCallback));
    }

    /// <summary>
    /// Waits for the passed in coroutine to finish then calls the coroutineCompletedCallback
    /// </summary>
    /// <param name="routine">The coroutine to wait for</param>
    static IEnumerator RunMonitoredCorutine(IEnumerator routine, System.Action coroutineCompletedCallback) {
        // Yielding the inner Coroutine suspends this wrapper until the inner routine finishes.
        // Only then does the callback run.
        yield return RunCoroutine(routine);
        // SafeInvoke lets callers pass a null callback.
        coroutineCompletedCallback.SafeInvoke();
    }
}
