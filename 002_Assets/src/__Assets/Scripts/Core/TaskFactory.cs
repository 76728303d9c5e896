/*
 * Runs an action on a new thread and lets a Unity coroutine yield until that thread ends; the
 * second overload then calls OnSave with OK.
 */
using System;
using System.Collections;
using System.Threading;
using UnityEngine;


namespace SaveSystem
{
    public class TaskFactory
    {
		public static IEnumerator RunThread(Action ThreadProc)
		{
			Thread thread = new Thread(ThreadProc.Invoke);
			if (Debug.isDebugBuild)
			{
				Debug.Log("Thread start " + Time.realtimeSinceStartup);
			}
			thread.Start();
			// WaitWhile re-checks IsAlive once per frame, so the coroutine resumes on the main
			// thread on the first frame after the thread finishes.
			yield return new WaitWhile(() => thread.IsAlive);
			if (Debug.isDebugBuild)
			{
				Debug.Log("Thread end " + Time.realtimeSinceStartup);
			}
			thread = null;
		}

		public static IEnumerator RunThread(Action ThreadProc, Action<SaveManager.ERRORS> OnSave)
        {
            Thread thread = new Thread(ThreadProc.Invoke);
			if (Debug.isDebugBuild)
			{
				Debug.Log("Thread start " + Time.realtimeSinceStartup);
			}
			thread.Start();
            yield return new WaitWhile(() => thread.IsAlive);
			if (Debug.isDebugBuild)
			{
				Debug.Log("Thread end " + Time.realtimeSinceStartup);
			}
			if (OnSave != null)
            {
                // Reports OK whenever the thread has ended; ThreadProc passes back no result.
                OnSave(SaveManager.ERRORS.OK);
            }
            thread = null;
        }
    }
}
