// Stands in for DeExtensions (Demigiant): the small extension methods the game calls.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.DeExtensions
{
    public static class SpriteExtensions
    {
        public static void SetAlpha(this SpriteRenderer sprite, float alpha)
        {
            var c = sprite.color;
            c.a = alpha;
            sprite.color = c;
        }
    }

    public static class UIExtensions
    {
        public static void SetAlpha(this Graphic graphic, float alpha)
        {
            var c = graphic.color;
            c.a = alpha;
            graphic.color = c;
        }

        public static void SetColor(this Image image, Color color, float alpha)
        {
            color.a = alpha;
            image.color = color;
        }

        public static void SetAnchoredPosY(this RectTransform t, float y)
        {
            var p = t.anchoredPosition;
            p.y = y;
            t.anchoredPosition = p;
        }
    }

    public static class TransformExtensions
    {
        public static void SetLocalScale(this Transform t, float scale)
        {
            t.localScale = new Vector3(scale, scale, scale);
        }

        public static void SetLocalZ(this Transform t, float z)
        {
            var p = t.localPosition;
            p.z = z;
            t.localPosition = p;
        }

        public static void SetX(this Transform t, float x)
        {
            var p = t.position;
            p.x = x;
            t.position = p;
        }
    }

    public static class ColorExtensions
    {
        public static string ToHex(this Color color, bool includeAlpha = false)
        {
            string hex = Byte(color.r) + Byte(color.g) + Byte(color.b);
            return includeAlpha ? hex + Byte(color.a) : hex;
        }

        static string Byte(float channel)
        {
            return ((int)System.Math.Round(Mathf.Clamp01(channel) * 255)).ToString("X2");
        }
    }

    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string s, bool trimSpaces = true)
        {
            return s == null || (trimSpaces ? s.Trim() : s).Length == 0;
        }
    }

    public static class ListExtensions
    {
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }
    }
}
