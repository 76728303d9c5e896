using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// Provides helper methods for the Monobehaviour and Transform classes.
/// </summary>
public static class MethodExtensionForMonoBehaviourTransform
{
    /// <summary>
    /// Checks for a component of that type on the child object. If there isn't one, one is added.
    /// </summary>
    /// <typeparam name="T">The type of object to return.</typeparam>
    /// <param name="child"></param>
    /// <returns>An object of the specified type</returns>
    public static T GetOrAddComponent<T>(this Component child) where T : Component
    {
        T result = child.GetComponent<T>();
        if (result == null)
        {
            result = child.gameObject.AddComponent<T>();
        }
        return result;
    }

    /// <summary>
    /// Checks for a component of that type on the child object. If there isn't one, one is added.
    /// </summary>
    /// <typeparam name="T">The type of object to return.</typeparam>
    /// <param name="child"></param>
    /// <returns>An object of the specified type</returns>
    public static T GetOrAddComponent<T>(this GameObject child) where T : Component
    {
        T result = child.GetComponent<T>();
        if (result == null)
        {
            result = child.gameObject.AddComponent<T>();
        }
        return result;
    }

    public static List<T> GetOrAddComponent<T, K>(this List<K> collection) where T : Component where K : Component
    {
        List<T> result = new List<T>();

        foreach (var item in collection)
        {
            result.Add(item.GetOrAddComponent<T>());
        }

        return result;
    }

    public static void SetActive(this GameObject[] collection, bool value)
    {
        foreach (var item in collection)
        {
            item.SetActive(value);
        }
    }

    /// <summary>
    /// Calls an action after an amount of time using Unity's StartCoroutine and WaitForSeconds
    /// </summary>
    /// <param name="caller"></param>
    /// <param name="action"></param>
    /// <param name="seconds"></param>
    public static void DoAfterSeconds(this MonoBehaviour caller, System.Action action, float seconds)
    {
        caller.StartCoroutine(DoAfterSecondsCoroutine(action, seconds));
    }

    /// <summary>
    /// Calls an action after an amount of realtime that is not scaled by the timescale seconds using Unity's Corutine and WaitForSecondsRealtime
    /// </summary>
    public static void DoAfterSecondsRealtime(this MonoBehaviour caller, System.Action action, float seconds)
    {
        caller.StartCoroutine(DoAfterSecondsIndependantCoroutine(action, seconds));
    }

    /// <summary>
    /// Calls an action after an number of frames using Unity's Corutine and WaitForEndOfFrame
    /// </summary>
    public static void DoAfterFrames(this MonoBehaviour caller, System.Action action, int frames)
    {
        caller.StartCoroutine(DoAfterFramesCoroutine(action, frames));
    }

    static IEnumerator DoAfterFramesCoroutine(System.Action action, int number)
    {
        for (int i = 0; i < number; i++)
        {
            yield return new WaitForEndOfFrame();
        }

        if(action != null)
        {
            action();
        }
    }


    public static IEnumerator DoAfterSecondsCoroutine(System.Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);

        if(action != null)
        {
            action();
        }
    }

    static IEnumerator DoAfterSecondsIndependantCoroutine(System.Action action, float seconds)
    {
        yield return new WaitForSecondsRealtime(seconds);
        if (action != null)
        {
            action();
        }
    }


    /// <summary>
    /// Calls an action once the condition is true using Unity's Corutine and WaitUntil
    /// </summary>
    /// <param name="caller"></param>
    /// <param name="action"></param>
    /// <param name="condition"></param>
    public static void DoAfterCondition(this MonoBehaviour caller, System.Action action, System.Func<bool> condition)
    {
        caller.StartCoroutine(DoAfterConditionCoroutine(action, condition));
    }

    /// <summary>
    /// Calls an action every set number of seconds using Unity's StartCoroutine and WaitForSeconds Returns the IEnumerator, This can be passed into the StopCoroutine function to stop when needed.
    /// </summary>
    /// <param name="caller"></param>
    /// <param name="action"></param>
    /// <param name="seconds"></param>
    public static IEnumerator DoEverySeconds(this MonoBehaviour caller, System.Action action, float seconds)
    {
        IEnumerator temp = DoEverySecondsCoroutine(action, seconds);
        caller.StartCoroutine(temp);
        return temp;
    }

    static IEnumerator DoEverySecondsCoroutine(System.Action action, float seconds)
    {
        while(true)
        {
            if (action != null) { action(); }
            yield return new WaitForSeconds(seconds);
        }
    }

    static IEnumerator DoAfterConditionCoroutine(System.Action action, System.Func<bool> condition)
    {
        yield return new WaitUntil(condition);

        if (action != null)
        {
            action();
        }
    }

    public static void Lerp(this MonoBehaviour caller, Transform start, Vector3 end, float speed, bool localPosition = false)
    {
        caller.StartCoroutine(LerpCoroutine2(start, end, speed, localPosition));
    }

    public static void Lerp(this MonoBehaviour caller, Transform start, Transform end, float speed, bool localPosition = false)
    {
        caller.StartCoroutine(LerpCoroutine(start, end, speed, localPosition));
    }

    public static IEnumerator LerpCoroutine(Transform _start, Transform _end, float _lerpSpeed, bool local = false)
    {
        //Set up for lerp
        float startTime = Time.time;
        float journeyLength = Vector3.Distance(GetVector3(_start, local), GetVector3(_end, local));
        Vector3 startPos = GetVector3(_start, local);

        while (Vector3.Distance(GetVector3(_start, local), GetVector3(_end, local)) > Mathf.Epsilon)
        {
            float distCovered = (Time.time - startTime) * _lerpSpeed;
            float fracJourney = distCovered / journeyLength;
            if (local)
            {
                _start.localPosition = Vector3.Lerp(startPos, GetVector3(_end, local), fracJourney);
            }
            else
            {
                _start.position = Vector3.Lerp(startPos, GetVector3(_end, local), fracJourney);
            }
            if (fracJourney >= 1f) { yield break; }
            yield return null;
        }
    }

    /// <summary>
    /// Gets a Vector3 from a transform, either it's world or local position
    /// </summary>
    /// <param name="t"></param>
    /// <param name="local"></param>
    /// <returns></returns>
    static Vector3 GetVector3(Transform t, bool local)
    {
        return (local) ? t.localPosition : t.position;
    }

    public static IEnumerator LerpCoroutine2(Transform _start, Vector3 _end, float _lerpSpeed, bool local = false)
    {
        //Set up for lerp
        float startTime = Time.time;
        float journeyLength = Vector3.Distance(GetVector3(_start, local), _end);
        Vector3 startPos = (local) ? _start.localPosition : _start.position;

        while (Vector3.Distance(GetVector3(_start, local), _end) > Mathf.Epsilon)
        {
            float distCovered = (Time.time - startTime) * _lerpSpeed;
            float fracJourney = distCovered / journeyLength;
            if (local)
            {
                _start.localPosition = Vector3.Lerp(startPos, _end, fracJourney);
            }
            else
            {
                _start.position = Vector3.Lerp(startPos, _end, fracJourney);
            }
            if (fracJourney >= 1f) { yield break; }
            yield return null;
        }
    }
}
