// Stand-in for Unity's coroutine scheduler and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal float progressField;
        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : progressField; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Finish() { done = true; completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitingOn;
        internal float resumeAt;
        internal bool finished;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
    }

    internal static class Coroutines
    {
        internal enum Phase { Update, Fixed, EndOfFrame }
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            running.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (true)
            {
                bool more;
                try { more = co.routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (!more || co.finished) { Finish(co); return; }
                var y = co.routine.Current;
                co.waitingOn = y;
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                else if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    var sub = new Coroutine(co.owner, nested);
                    running.Add(sub);
                    co.waitingOn = sub;
                    Advance(sub);
                    if (sub.finished) continue;
                }
                else if (y is Coroutine c && c.finished) continue;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.finished = true;
            running.Remove(co);
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            var y = co.waitingOn;
            switch (y)
            {
                case WaitForFixedUpdate _: return phase == Phase.Fixed;
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForSeconds _: return phase == Phase.Update && Time.time + 1e-5f >= co.resumeAt;
                case CustomYieldInstruction cy: return phase == Phase.Update && !cy.keepWaiting;
                case Coroutine c: return c.finished;
                case AsyncOperation op: return phase == Phase.Update && op.isDone;
                default: return phase == Phase.Update;
            }
        }

        internal static void Step(Phase phase)
        {
            foreach (var co in running.ToArray())
            {
                if (co.finished || !running.Contains(co)) continue;
                if (co.owner.destroyed) { Finish(co); continue; }
                if (co.waitingOn is Coroutine c && !c.finished) continue;
                if (Ready(co, phase)) Advance(co);
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine co)
        {
            if (co != null && co.owner == (object)owner) Finish(co);
        }
        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in running.ToArray()) if (co.owner == (object)owner && co.routine == routine) Finish(co);
        }
        internal static void Stop(MonoBehaviour owner, string method)
        {
            foreach (var co in running.ToArray())
                if (co.owner == (object)owner && co.routine.GetType().Name.Contains("<" + method + ">")) Finish(co);
        }
        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in running.ToArray()) if (co.owner == (object)owner) Finish(co);
        }
        internal static void Clear() { running.Clear(); }
    }
}
