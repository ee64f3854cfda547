// Stands in for DOTween (Demigiant): the tween objects, their settings and controls.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InOutSine, OutQuad, OutExpo, OutBack, InBack, InOutBack, OutBounce }

    public enum LoopType { Restart, Yoyo, Incremental }

    public class Tween
    {
        internal object id, target;
        internal float duration, delay;
        internal double delayLeft;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1, completedLoops, bornFrame;
        internal LoopType loopType;
        internal bool ignoreTimeScale, active = true, started, complete;
        internal double position;
        internal TweenCallback onComplete, onStepComplete;
        internal Action startup;
        internal Action<float> apply;

        internal Tween() { }

        internal void Step(float dt)
        {
            if (TargetGone())
                return;
            if (delayLeft > 0)
            {
                delayLeft -= dt;
                if (delayLeft > 1e-6)
                    return;
                dt = (float)Math.Max(0, -delayLeft);
                delayLeft = 0;
            }
            if (!Startup())
                return;
            position += dt;
            while (duration <= 0 || position >= duration - 1e-6)
            {
                if (loops >= 0 && completedLoops + 1 >= Math.Max(loops, 1))
                {
                    Complete();
                    return;
                }
                completedLoops++;
                position = duration <= 0 ? 0 : Math.Max(0, position - duration);
                Call(onStepComplete);
                if (!active || duration <= 0)
                    break;
            }
            if (!active)
                return;
            float t = duration <= 0 ? 0 : (float)(position / duration);
            bool back = loopType == LoopType.Yoyo && completedLoops % 2 == 1;
            Apply(EaseFunctions.Evaluate(ease, back ? 1 - t : t));
        }

        internal void Complete()
        {
            if (!active || complete || !Startup())
                return;
            complete = true;
            // For infinite loops (loops below zero) this stub still completes the tween, ending on
            // the loop it had reached; DOTween's Complete has no effect on tweens with infinite
            // loops.
            int last = loops < 0 ? completedLoops : Math.Max(loops, 1) - 1;
            completedLoops = last + 1;
            Apply(loopType == LoopType.Yoyo && last % 2 == 1 ? 0 : 1);
            Call(onStepComplete);
            Call(onComplete);
            Kill();
        }

        internal void Kill()
        {
            active = false;
        }

        internal void Restart(bool includeDelay, float changeDelayTo)
        {
            if (!active)
                return;
            if (changeDelayTo >= 0)
                delay = changeDelayTo;
            delayLeft = includeDelay ? delay : 0;
            position = 0;
            completedLoops = 0;
            complete = false;
            if (started)
                Apply(0);
        }

        bool Startup()
        {
            if (started)
                return active;
            started = true;
            try
            {
                startup?.Invoke();
            }
            catch (Exception)
            {
                active = false;
                return false;
            }
            return active;
        }

        void Apply(float eased)
        {
            if (apply == null || TargetGone())
                return;
            float offset = loopType == LoopType.Incremental ? completedLoops - (complete ? 1 : 0) : 0;
            try
            {
                apply(eased + offset);
            }
            catch (Exception)
            {
                active = false;
            }
        }

        bool TargetGone()
        {
            if (target is UnityEngine.Object o && o == null)
                active = false;
            return !active;
        }

        static void Call(TweenCallback callback)
        {
            if (callback == null)
                return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener() { }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.ignoreTimeScale = isIndependentUpdate; return t; }

        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null)
                return;
            if (complete)
                t.Complete();
            t.Kill();
        }

        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1) => t?.Restart(includeDelay, changeDelayTo);
        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsComplete(this Tween t) => t != null && t.complete;
    }
}
