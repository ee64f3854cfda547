// Stands in for Unity's coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal AsyncOperation() { }

        /// <summary>True once the work has finished.</summary>
        public bool isDone => Poll();

        /// <summary>
        /// This base class reports done at once unless a subclass overrides Poll, whereas Unity's
        /// AsyncOperation is done only when its work completes and also gives progress and a
        /// completed event.
        /// </summary>
        internal virtual bool Poll() => true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        static bool inEndOfFrame;

        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        double waitUntil;
        int waitFrame;
        bool waitedInEndOfFrame;
        bool done;

        Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            owner.m_Coroutines.Add(c);
            running.Add(c);
            c.Advance();
            return c;
        }

        internal void Stop()
        {
            if (done) return;
            done = true;
            running.Remove(this);
            owner.m_Coroutines.Remove(this);
        }

        /// <summary>Steps the innermost enumerator until it yields something to wait for; nested enumerators run at once.</summary>
        void Advance()
        {
            wait = null;
            while (!done)
            {
                if (stack.Count == 0) { Finish(); return; }
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e, owner);
                    Finish();
                    return;
                }
                if (done) return;
                if (!moved) { stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                wait = current;
                waitFrame = Time.frameCount;
                waitedInEndOfFrame = inEndOfFrame;
                if (current is WaitForSeconds w) waitUntil = Time.timeD + w.m_Seconds;
                return;
            }
        }

        void Finish()
        {
            Stop();
            foreach (Coroutine c in running.ToArray())
                if (c.wait == this && !c.done) c.Advance();
        }

        bool Ready()
        {
            if (Time.frameCount <= waitFrame) return false;
            switch (wait)
            {
                case WaitForSeconds _: return Time.timeD >= waitUntil - 1e-9;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                case WaitForEndOfFrame _: return false;
                default: return true;
            }
        }

        internal static void RunAll()
        {
            foreach (Coroutine c in running.ToArray())
                if (!c.done && c.Ready()) c.Advance();
        }

        internal static void RunEndOfFrame()
        {
            inEndOfFrame = true;
            try
            {
                foreach (Coroutine c in running.ToArray())
                    if (!c.done && c.wait is WaitForEndOfFrame && (!c.waitedInEndOfFrame || Time.frameCount > c.waitFrame)) c.Advance();
            }
            finally { inEndOfFrame = false; }
        }

        internal static void Clear()
        {
            foreach (Coroutine c in running.ToArray()) c.Stop();
            running.Clear();
        }
    }
}
