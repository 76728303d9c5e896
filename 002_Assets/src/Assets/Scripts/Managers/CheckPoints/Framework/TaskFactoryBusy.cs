/*
 * Runs one action at a time on a new thread and reports completion through a callback. Ready is
 * false from the start until the thread ends. With a live MonoBehaviour sender, a coroutine polls
 * the thread each frame and then calls the stored callback on the main thread; a null or destroyed
 * sender makes StartThread block on Join instead. OK is reported whenever the thread ends.
 */
using SaveSystem;
using System;
using System.Collections;
using System.Threading;
using UnityEngine;

namespace SaveSystem
{
    public class TaskFactoryBusy
    {
        public bool Ready = true;
        Action<SaveManager.ERRORS> OnSave = null;
        public TaskFactoryBusy()
        {
        }

        public void StartThread(MonoBehaviour sender, Action ThreadProc, Action<SaveManager.ERRORS> onSave)
        {
            // A call made while busy gets IS_BUSY and leaves the running call's callback in place.
            if (!Ready)
            {
                if (onSave != null)
                    onSave(SaveManager.ERRORS.IS_BUSY);

                if (Debug.isDebugBuild)
                    Debug.Log("Is busy");

                return;
            }

            OnSave = onSave;
            Thread t = new Thread(new ThreadStart(ThreadProc));
            if (Debug.isDebugBuild)
                Debug.Log("Thread start " + Time.realtimeSinceStartup);
            
            // Set before Start so that any call arriving before the thread ends sees it busy.
            Ready = false;
            
            t.Start();
            if(sender)
                sender.StartCoroutine(CheckIfDone(t));
            else
            {
                t.Join();
                Ready = true;
                if (OnSave != null)
                    OnSave(SaveManager.ERRORS.OK);
            }
        }
        
        IEnumerator CheckIfDone(Thread t)
        {
            yield return new WaitWhile(() => t.IsAlive);
            Ready = true;
            if (Debug.isDebugBuild)
                Debug.Log("Thread end " + Time.realtimeSinceStartup);

            if (OnSave != null)
                OnSave(SaveManager.ERRORS.OK);

            t = null;
        }
    }
}
