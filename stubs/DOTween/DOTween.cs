// Stands in for DOTween (Demigiant): the global controls, DOVirtual, easing and the updater that advances tweens every frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static float timeScale
        {
            get => TweenManager.timeScale;
            set => TweenManager.timeScale = value;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null)
                return 0;
            return TweenManager.KillWhere(t => Equals(t.id, targetOrId) || Equals(t.target, targetOrId), complete);
        }

        public static int KillAll(bool complete = false)
        {
            return TweenManager.KillWhere(t => true, complete);
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenManager.Number<float, float, FloatOptions>(null, duration, () => getter(), v => setter(v), endValue);
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var t = new Tween { duration = delay, ease = Ease.Linear, ignoreTimeScale = ignoreTimeScale, onStepComplete = callback };
            return TweenManager.Add(t);
        }
    }

    internal sealed class DOTweenUpdater : MonoBehaviour
    {
        void Update()
        {
            TweenManager.Update(Time.deltaTime, Time.unscaledDeltaTime, Time.frameCount);
        }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenUpdater updater;
        internal static float timeScale = 1;

        static TweenManager()
        {
            Engine.OnReset += () =>
            {
                tweens.Clear();
                updater = null;
                timeScale = 1;
            };
        }

        internal static T Add<T>(T t) where T : Tween
        {
            if (updater == null)
            {
                var go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideInHierarchy;
                UnityEngine.Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<DOTweenUpdater>();
            }
            t.delayLeft = t.delay;
            t.bornFrame = Time.frameCount;
            tweens.Add(t);
            return t;
        }

        internal static void Update(float deltaTime, float unscaledDeltaTime, int frame)
        {
            for (int i = 0; i < tweens.Count; i++)
            {
                var t = tweens[i];
                if (t.active && t.bornFrame < frame)
                    t.Step((t.ignoreTimeScale ? unscaledDeltaTime : deltaTime) * timeScale);
            }
            tweens.RemoveAll(t => !t.active);
        }

        internal static int KillWhere(Predicate<Tween> match, bool complete)
        {
            var found = tweens.FindAll(t => t.active && match(t));
            foreach (var t in found)
                t.Kill(complete);
            return found.Count;
        }

        internal static TweenerCore<T1, T2, TP> Make<T1, T2, TP>(object target, float duration, Action startup, Action<float> apply) where TP : struct
        {
            return Add(new TweenerCore<T1, T2, TP> { target = target, duration = duration, startup = startup, apply = apply });
        }

        internal static TweenerCore<T1, T2, TP> Number<T1, T2, TP>(object target, float duration, Func<float> get, Action<float> set, float end) where TP : struct
        {
            float s = 0;
            return Make<T1, T2, TP>(target, duration, () => s = get(), t => set(s + (end - s) * t));
        }

        internal static TweenerCore<T1, T2, TP> Vector<T1, T2, TP>(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end) where TP : struct
        {
            Vector3 s = default;
            return Make<T1, T2, TP>(target, duration, () => s = get(), t => set(Lerp(s, end, t)));
        }

        internal static TweenerCore<Color, Color, ColorOptions> Color(object target, float duration, Func<Color> get, Action<Color> set, Color end)
        {
            Color s = default;
            return Make<Color, Color, ColorOptions>(target, duration, () => s = get(),
                t => set(new Color(s.r + (end.r - s.r) * t, s.g + (end.g - s.g) * t, s.b + (end.b - s.b) * t, s.a + (end.a - s.a) * t)));
        }

        internal static TweenerCore<Color, Color, ColorOptions> Fade(object target, float duration, Func<Color> get, Action<Color> set, float end)
        {
            return Number<Color, Color, ColorOptions>(target, duration, () => get().a, a =>
            {
                var c = get();
                c.a = a;
                set(c);
            }, end);
        }

        internal static TweenerCore<Quaternion, Vector3, QuaternionOptions> Rotate(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end, RotateMode mode)
        {
            Vector3 s = default, change = default;
            return Make<Quaternion, Vector3, QuaternionOptions>(target, duration, () =>
            {
                s = get();
                change = end - s;
                if (mode == RotateMode.Fast)
                    change = new Vector3(Shortest(change.x), Shortest(change.y), Shortest(change.z));
            }, t => set(s + change * t));
        }

        internal static Tweener Punch(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 punch, int vibrato, float elasticity)
        {
            Vector3 s = default;
            elasticity = Mathf.Clamp01(elasticity);
            return Make<Vector3, Vector3, VectorOptions>(target, duration, () => s = get(), t =>
            {
                float wave = (float)Math.Sin(t * Math.PI * Math.Max(1, vibrato));
                if (wave < 0)
                    wave *= elasticity;
                set(Lerp(s, s + punch, wave * (1 - t)));
            });
        }

        internal static Tweener Shake(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            Vector3 s = default;
            Vector3[] points = null;
            // In this stub, randomness is a 0 to 1 mix (value / 180) of random per-axis offsets
            // into points of alternating sign, unlike DOTween, which takes it as an angle in
            // degrees by which each shake direction may turn.
            float r = Mathf.Clamp01(randomness / 180f);
            return Make<Vector3, Vector3, VectorOptions>(target, duration, () =>
            {
                s = get();
                points = new Vector3[Math.Max(2, (int)(Math.Max(1, vibrato) * Math.Max(duration, 0.1f)))];
                for (int i = 0; i < points.Length; i++)
                {
                    float sign = i % 2 == 0 ? 1 : -1;
                    points[i] = new Vector3(strength.x * (sign * (1 - r) + UnityEngine.Random.Range(-1f, 1f) * r),
                        strength.y * (sign * (1 - r) + UnityEngine.Random.Range(-1f, 1f) * r),
                        strength.z * (sign * (1 - r) + UnityEngine.Random.Range(-1f, 1f) * r));
                }
            }, t =>
            {
                float at = Mathf.Clamp01(t) * points.Length;
                int i = Math.Min((int)at, points.Length - 1);
                var next = i + 1 < points.Length ? points[i + 1] : default;
                var offset = Lerp(points[i], next, at - i);
                if (t >= 1)
                    offset = default;
                float fade = fadeOut ? 1 - Mathf.Clamp01(t) : 1;
                var p = s + offset * fade;
                set(snapping ? new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z)) : p);
            });
        }

        static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * t;
        }

        static float Shortest(float delta)
        {
            delta %= 360f;
            if (delta > 180f)
                delta -= 360f;
            else if (delta < -180f)
                delta += 360f;
            return delta;
        }
    }

    internal static class EaseFunctions
    {
        const float C1 = 1.70158f, C2 = C1 * 1.525f, C3 = C1 + 1;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1) / 2;
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                case Ease.OutBack: return 1 + C3 * (t - 1) * (t - 1) * (t - 1) + C1 * (t - 1) * (t - 1);
                case Ease.InBack: return C3 * t * t * t - C1 * t * t;
                case Ease.InOutBack:
                    return t < 0.5f
                        ? 2 * t * 2 * t * ((C2 + 1) * 2 * t - C2) / 2
                        : ((2 * t - 2) * (2 * t - 2) * ((C2 + 1) * (t * 2 - 2) + C2) + 2) / 2;
                case Ease.OutBounce: return Bounce(t);
                // Any ease not listed above, such as InQuad or OutElastic, falls back to OutQuad
                // in this stub, unlike DOTween, which evaluates each ease with its own curve.
                default: return 1 - (1 - t) * (1 - t);
            }
        }

        static float Bounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d)
                return n * t * t;
            if (t < 2 / d)
                return n * (t -= 1.5f / d) * t + 0.75f;
            if (t < 2.5f / d)
                return n * (t -= 2.25f / d) * t + 0.9375f;
            return n * (t -= 2.625f / d) * t + 0.984375f;
        }
    }
}
