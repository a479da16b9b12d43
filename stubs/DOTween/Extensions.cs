// Stand-in for DOTween's shortcut and settings extensions (DOTween is not available here): the DO* calls the game makes.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnComplete = action;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            return t.SetLoops(loops, t.m_LoopType);
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.m_Loops = loops < 0 ? -1 : Math.Max(loops, 1);
            t.m_LoopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.m_Delay = delay;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween
        {
            t.m_AutoKill = autoKill;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTweener<Vector3>(target, () => target.localScale, v => target.localScale = v,
                (s, p) => TweenMath.Lerp(s, endValue, p), duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Each euler component turns the short way from the current local angles; the end sets the exact target.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTweener<Vector3>(target, () => target.localEulerAngles, v => target.localEulerAngles = v,
                (s, p) => p == 1f ? endValue : new Vector3(
                    s.x + TweenMath.DeltaAngle(s.x, endValue.x) * p,
                    s.y + TweenMath.DeltaAngle(s.y, endValue.y) * p,
                    s.z + TweenMath.DeltaAngle(s.z, endValue.z) * p), duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return new ValueTweener<float>(target, () => target.localPosition.x,
                v =>
                {
                    Vector3 pos = target.localPosition;
                    pos.x = v;
                    target.localPosition = pos;
                },
                (s, p) => TweenMath.Lerp(s, endValue, p), duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return new ValueTweener<float>(target, () => target.position.y,
                v =>
                {
                    Vector3 pos = target.position;
                    pos.y = v;
                    target.position = pos;
                },
                (s, p) => TweenMath.Lerp(s, endValue, p), duration);
        }

        // Moves the local position from where it is through each point of the path, at constant speed.
        public static PathTweener DOLocalPath(this Transform target, Vector3[] path, float duration,
            PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            return new PathTweener(target, path, duration, pathType, resolution);
        }

        // Shakes the scale around its start value, vibrato half-waves whose size fades to zero at the end.
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true)
        {
            return new ValueTweener<Vector3>(target, () => target.localScale, v => target.localScale = v,
                (s, p) => ShakeAt(s, strength, vibrato, randomness, fadeOut, p), duration);
        }

        private static Vector3 ShakeAt(Vector3 start, float strength, int vibrato, float randomness, bool fadeOut, float p)
        {
            if (p <= 0f || p >= 1f)
            {
                return start;
            }
            float wave = (float)Math.PI * vibrato * p;
            int half = (int)Math.Floor(vibrato * p);
            // The direction turns by `randomness` degrees per half-wave, where the wave is at zero, so it never jumps.
            float turn = randomness * (float)Math.PI / 180f;
            float size = strength * (fadeOut ? 1f - p : 1f) * (float)Math.Sin(wave);
            return new Vector3(
                start.x + size * (float)Math.Cos(turn * half),
                start.y + size * (float)Math.Cos(turn * (half + 1)),
                start.z + size * (float)Math.Cos(turn * (half + 2)));
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        // Only the alpha changes; the other channels are read back each frame.
        private static Tweener Fade(object target, Func<Color> getter, Action<Color> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(target, () => getter().a,
                v =>
                {
                    Color c = getter();
                    c.a = v;
                    setter(c);
                },
                (s, p) => TweenMath.Lerp(s, endValue, p), duration);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return new ValueTweener<Color>(target, () => target.color, v => target.color = v,
                (s, p) => TweenMath.Lerp(s, endValue, p), duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return new ValueTweener<Color>(target, () => target.color, v => target.color = v,
                (s, p) => TweenMath.Lerp(s, endValue, p), duration);
        }

        // Tweens a named colour of the material.
        public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
        {
            return new ValueTweener<Color>(target, () => target.GetColor(property), v => target.SetColor(property, v),
                (s, p) => TweenMath.Lerp(s, endValue, p), duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return new ValueTweener<float>(target, () => target.fillAmount, v => target.fillAmount = v,
                (s, p) => TweenMath.Lerp(s, endValue, p), duration);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenRunner.Kill(target, complete);
        }
    }
}
