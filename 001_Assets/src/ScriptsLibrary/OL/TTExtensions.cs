/*
 * Extension-method forms of the static TT helpers, so callers can write value.IsEven(),
 * parent.Search(...) or canvasGroup.FadeIn(...). Each method passes its receiver and arguments to
 * TT unchanged, so behaviour and null handling come from TT, except Approximately, which calls
 * Unity's Mathf.Approximately directly.
 */
using System;
using UnityEngine;

namespace OL
{
    /// The extension forms of the TT helpers the game calls on their first argument.
    public static class TTExtensions
    {
        public static bool IsEven(this int value)
        {
            return TT.IsEven(value);
        }

        public static bool Approximately(this float value, float other)
        {
            return Mathf.Approximately(value, other);
        }

        public static bool IsNullOrWhitespace(this string s)
        {
            return TT.IsNullOrWhitespace(s);
        }

        public static Transform Search(this Transform parent, string name, bool alsoInactive = false)
        {
            return TT.Search(parent, name, alsoInactive);
        }

        public static GameObject FindGameObjectChildWithTag(this GameObject parent, string tag)
        {
            return TT.FindGameObjectChildWithTag(parent, tag);
        }

        /// <summary>
        /// The default values declared here are the ones every extension call hands to TT.FadeIn,
        /// since all eight arguments are forwarded explicitly.
        /// </summary>
        public static void FadeIn(this CanvasGroup canvas, float duration, bool alsoFadeOut = false, float stay = 2f,
            float fadeOutDuration = 0.5f, float to = 1f, Action callback = null, string id = null)
        {
            TT.FadeIn(canvas, duration, alsoFadeOut, stay, fadeOutDuration, to, callback, id);
        }

        public static void FadeInCallback(this CanvasGroup canvas, float duration, Action callback = null)
        {
            TT.FadeInCallback(canvas, duration, callback);
        }

        public static void FadeOut(this CanvasGroup canvas, float duration = 0.5f, Action callback = null)
        {
            TT.FadeOut(canvas, duration, callback);
        }
    }
}
