// Stand-in for the engine's coroutine scheduler and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Runs coroutines by stepping each enumerator itself: Start advances a routine at once, and
    /// each Scheduler.Run, made per phase, resumes those whose wait has ended. A yielded
    /// IEnumerator that is not a custom yield instruction becomes a child coroutine, and the
    /// child's finish resumes its parent. A routine that throws is logged and ended, and a
    /// destroyed owner ends it on the next pass.
    /// </summary>
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal object wait;
        internal int yieldFrame, yieldTick;
        internal float resumeTime;
        internal Coroutine parent;
    }

    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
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
        internal bool m_IsDone;
        internal float m_Progress;
        bool m_AllowActivation = true;
        public bool isDone { get { return m_IsDone; } }
        public float progress { get { return m_Progress; } }
        public int priority { get; set; }
        public bool allowSceneActivation { get { return m_AllowActivation; } set { m_AllowActivation = value; } }
    }

    internal enum Phase { Update, Fixed, EndOfFrame }

    internal static class Scheduler
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        static int tick;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var co = new Coroutine { owner = owner, routine = routine, methodName = name };
            running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var co in running.Where(c => c.owner == (object)owner && !c.done && match(c)).ToList()) co.done = true;
            running.RemoveAll(c => c.done);
        }

        static void Advance(Coroutine co)
        {
            if (co.done) return;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (co.done) return;
            if (!more) { Finish(co); return; }
            var w = co.routine.Current;
            co.yieldFrame = Time.frameCount;
            co.yieldTick = tick;
            var ws = w as WaitForSeconds;
            if (ws != null) co.resumeTime = Time.time + ws.seconds;
            var child = w as IEnumerator;
            if (child != null && !(w is CustomYieldInstruction))
            {
                var cc = new Coroutine { owner = co.owner, routine = child };
                running.Add(cc);
                co.wait = cc;
                cc.parent = co;
                Advance(cc);
                return;
            }
            var cw = w as Coroutine;
            if (cw != null)
            {
                co.wait = cw;
                if (cw.done) { co.wait = null; }
                else { cw.parent = co; }
                return;
            }
            co.wait = w;
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            running.Remove(co);
            var p = co.parent;
            if (p != null && !p.done && p.wait == co) { p.wait = null; Advance(p); }
        }

        internal static void Run(Phase phase)
        {
            tick++;
            foreach (var co in running.ToArray())
            {
                // A routine advanced earlier in this same pass waits for the next pass, such as a
                // parent resumed when its child finished.
                if (co.done || co.yieldTick >= tick) continue;
                if (co.owner.destroyed) { co.done = true; continue; }
                var w = co.wait;
                bool go;
                if (phase == Phase.EndOfFrame) go = w is WaitForEndOfFrame;
                else if (phase == Phase.Fixed) go = w is WaitForFixedUpdate;
                else if (w == null) go = co.yieldFrame < Time.frameCount;
                else if (w is WaitForSeconds) go = Time.time >= co.resumeTime && co.yieldFrame < Time.frameCount;
                else if (w is CustomYieldInstruction) go = !((CustomYieldInstruction)w).keepWaiting;
                else if (w is AsyncOperation) go = ((AsyncOperation)w).isDone;
                else if (w is Coroutine) go = false;
                else if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) go = false;
                else go = co.yieldFrame < Time.frameCount;
                if (go) Advance(co);
            }
            running.RemoveAll(c => c.done);
        }

        internal static void Clear() { running.Clear(); }
    }
}
