/*
 * Lifecycle flag held in Current; each setter jumps straight to its state without checking the one
 * before. The readiness checks compare by enum order, so SETUPPED, RUNNING, PAUSED and ENDED all
 * count as set up. Setuppable adds only a NewInstance that returns its own type.
 */
using System;

namespace OL
{
    [Serializable]
    public class State
    {
        /// <summary>
        /// Declaration order matters: IsSetupped and IsNotReady use &gt;= and &lt;, so inserting a
        /// state changes which ones count as ready.
        /// </summary>
        public enum StateConst
        {
            TO_BE_SETUPPED, SETUPPING, SETUPPED, RUNNING, PAUSED, ENDED
        }

        public StateConst Current;

        public static State NewInstance()
        {
            return new State();
        }

        public bool IsToBeSetupped()
        {
            return Current == StateConst.TO_BE_SETUPPED;
        }

        public bool NotSetuppedNorSetupping()
        {
            return Current == StateConst.TO_BE_SETUPPED;
        }

        public void Setupping()
        {
            Current = StateConst.SETUPPING;
        }

        public bool IsSetupping()
        {
            return Current == StateConst.SETUPPING;
        }

        /// <summary>
        /// With andRun the state goes straight to RUNNING, so IsReadyToRun is never true in
        /// between.
        /// </summary>
        public void SetupCompleted(bool andRun = false)
        {
            Current = andRun ? StateConst.RUNNING : StateConst.SETUPPED;
        }

        public bool IsSetupped()
        {
            return Current >= StateConst.SETUPPED;
        }

        public bool IsNotReady()
        {
            return Current < StateConst.SETUPPED;
        }

        public bool IsReadyToRun()
        {
            // Unlike IsSetupped, this is true only for SETUPPED itself, not once running or
            // paused.
            return Current == StateConst.SETUPPED;
        }

        public void Run()
        {
            Current = StateConst.RUNNING;
        }

        public bool IsRunning()
        {
            return Current == StateConst.RUNNING;
        }

        public void Pause()
        {
            Current = StateConst.PAUSED;
        }

        public bool IsPaused()
        {
            return Current == StateConst.PAUSED;
        }

        public void End()
        {
            Current = StateConst.ENDED;
        }

        public bool IsEnded()
        {
            return Current == StateConst.ENDED;
        }

        public override string ToString()
        {
            return Current.ToString();
        }
    }

    [Serializable]
    public class Setuppable : State
    {
        public new static Setuppable NewInstance()
        {
            return new Setuppable();
        }
    }
}
