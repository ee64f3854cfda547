// Stands in for DOTween (Demigiant): the shortcut extensions of Transform, Camera, UI, SpriteRenderer and TextMeshPro.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum RotateMode { Fast, FastBeyond360 }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return TweenManager.Vector<Vector3, Vector3, VectorOptions>(target, duration, () => target.localScale, v => target.localScale = v, endValue);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration)
        {
            return TweenManager.Number<Vector3, Vector3, VectorOptions>(target, duration, () => target.localScale.x, x =>
            {
                var v = target.localScale;
                v.x = x;
                target.localScale = v;
            }, endValue);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return TweenManager.Vector<Vector3, Vector3, VectorOptions>(target, duration, () => target.position, v => target.position = v, endValue);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration)
        {
            return TweenManager.Number<Vector3, Vector3, VectorOptions>(target, duration, () => target.position.x, x =>
            {
                var v = target.position;
                v.x = x;
                target.position = v;
            }, endValue);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration)
        {
            return TweenManager.Number<Vector3, Vector3, VectorOptions>(target, duration, () => target.position.y, y =>
            {
                var v = target.position;
                v.y = y;
                target.position = v;
            }, endValue);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return TweenManager.Vector<Vector3, Vector3, VectorOptions>(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return TweenManager.Number<Vector3, Vector3, VectorOptions>(target, duration, () => target.localPosition.y, y =>
            {
                var v = target.localPosition;
                v.y = y;
                target.localPosition = v;
            }, endValue);
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return TweenManager.Rotate(target, duration, () => target.rotation.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, mode);
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return TweenManager.Rotate(target, duration, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, mode);
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return TweenManager.Punch(target, duration, () => target.localScale, v => target.localScale = v, punch, vibrato, elasticity);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            // This stub shakes the world position, unlike DOTween, which shakes the Transform's
            // localPosition; the two agree only for objects without a parent.
            return TweenManager.Shake(target, duration, () => target.position, v => target.position = v, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakePosition(this Camera target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            var tr = target.transform;
            return TweenManager.Shake(target, duration, () => tr.localPosition, v => tr.localPosition = v, strength, vibrato, randomness, false, fadeOut);
        }

        public static TweenerCore<float, float, FloatOptions> DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return TweenManager.Number<float, float, FloatOptions>(target, duration, () => target.orthographicSize, v => target.orthographicSize = v, endValue);
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return TweenManager.Number<float, float, FloatOptions>(target, duration, () => target.alpha, v => target.alpha = v, endValue);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
        {
            return TweenManager.Fade(target, duration, () => target.color, c => target.color = c, endValue);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration)
        {
            return TweenManager.Color(target, duration, () => target.color, c => target.color = c, endValue);
        }

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
        {
            return TweenManager.Number<float, float, FloatOptions>(target, duration, () => target.fillAmount, v => target.fillAmount = v, Mathf.Clamp01(endValue));
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return TweenManager.Number<Vector2, Vector2, VectorOptions>(target, duration, () => target.anchoredPosition.x, x =>
            {
                var v = target.anchoredPosition;
                v.x = x;
                target.anchoredPosition = v;
            }, endValue);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return TweenManager.Number<Vector2, Vector2, VectorOptions>(target, duration, () => target.anchoredPosition.y, y =>
            {
                var v = target.anchoredPosition;
                v.y = y;
                target.anchoredPosition = v;
            }, endValue);
        }

        public static Tweener DOPunchAnchorPos(this RectTransform target, Vector2 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return TweenManager.Punch(target, duration, () =>
            {
                var p = target.anchoredPosition;
                return new Vector3(p.x, p.y, 0);
            }, v => target.anchoredPosition = new Vector2(v.x, v.y), new Vector3(punch.x, punch.y, 0), vibrato, elasticity);
        }

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration)
        {
            return TweenManager.Number<float, float, FloatOptions>(target, duration, () => target.verticalNormalizedPosition, v => target.verticalNormalizedPosition = v, endValue);
        }
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return TweenManager.Fade(target, duration, () => target.color, c => target.color = c, endValue);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return TweenManager.Color(target, duration, () => target.color, c => target.color = c, endValue);
        }
    }

    public static class ShortcutExtensionsTMPText
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this TMP_Text target, float endValue, float duration)
        {
            return TweenManager.Fade(target, duration, () => target.color, c => target.color = c, endValue);
        }
    }
}
