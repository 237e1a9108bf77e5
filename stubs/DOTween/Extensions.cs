// Stand-in for DOTween's extension methods: tween settings and control (SetEase, SetLoops,
// OnComplete, Kill, Pause, WaitForCompletion) and the DO... shortcuts on engine components.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null)
                t.mEase = ease;
            return t;
        }

        // -1 loops forever; 0 counts as 1, as in DOTween.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null)
            {
                t.mLoops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
                t.mLoopType = loopType;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
                t.mOnComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        // Kill(true) first jumps to the end value and fires OnComplete.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.mActive)
                return;
            if (complete)
                t.Complete();
            else
                t.Remove();
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
                t.mPaused = true;
            return t;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.mActive && !t.mPaused;
        }

        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            return t == null ? null : new TweenWait(t);
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Tweens.Vector3Tween(target, () => target.position, v => target.position = v, endValue, duration, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Tweens.Vector3Tween(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return Tweens.Vector3Tween(target, () => target.localScale, v => target.localScale = v, Vector3.one * endValue, duration, false);
        }

        /// <summary>
        /// Shakes localPosition towards punch and back, vibrato half-swings that die away, ending
        /// at the start position; elasticity (0..1) scales the swings past the start.
        /// </summary>
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
        {
            float swings = Mathf.Max(1, vibrato);
            float back = Mathf.Clamp01(elasticity);
            Func<Vector3, Vector3, float, Vector3> shake = (start, end, k) =>
            {
                float s = Mathf.Sin(k * swings * Mathf.PI);
                if (s < 0f)
                    s *= back;
                return start + punch * (s * (1f - k));
            };
            var t = Tweens.Create<Vector3, VectorOptions>(target, () => target.localPosition, Tweens.SnapVector3(v => target.localPosition = v, snapping), Vector3.zero, shake, duration);
            t.mEase = Ease.Linear;
            return t;
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, float duration)
        {
            return Tweens.ColorTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        // Kills every tween whose target is this component; returns how many.
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.KillTarget(target, complete);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        {
            return Tweens.FloatTween(target, () => target.horizontalNormalizedPosition, f => target.horizontalNormalizedPosition = f, endValue, duration, snapping);
        }

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        {
            return Tweens.FloatTween(target, () => target.verticalNormalizedPosition, f => target.verticalNormalizedPosition = f, endValue, duration, snapping);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration)
        {
            return Tweens.ColorTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Text target, Color endValue, float duration)
        {
            return Tweens.ColorTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        // Tweens the alpha only; the other channels stay as they are at each step.
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Text target, float endValue, float duration)
        {
            Color end = target == null ? new Color() : target.color;
            end.a = endValue;
            return Tweens.ColorTween(target, () => target.color, c =>
            {
                Color now = target.color;
                now.a = c.a;
                target.color = now;
            }, end, duration);
        }

        // Tweens anchoredPosition.x only.
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            Action<Vector2> set = Tweens.SnapVector2(v => target.anchoredPosition = new Vector2(v.x, target.anchoredPosition.y), snapping);
            return Tweens.Create<Vector2, VectorOptions>(target, () => target.anchoredPosition, set, new Vector2(endValue, 0f), Tweens.LerpVector2, duration);
        }

        // Tweens anchoredPosition.y only.
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            Action<Vector2> set = Tweens.SnapVector2(v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v.y), snapping);
            return Tweens.Create<Vector2, VectorOptions>(target, () => target.anchoredPosition, set, new Vector2(0f, endValue), Tweens.LerpVector2, duration);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            Action<Vector2> set = Tweens.SnapVector2(v => target.sizeDelta = v, snapping);
            return Tweens.Create<Vector2, VectorOptions>(target, () => target.sizeDelta, set, endValue, Tweens.LerpVector2, duration);
        }
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return Tweens.ColorTween(target, () => target.color, c => target.color = c, endValue, duration);
        }
    }

    // Builds the shortcut tweens; the lerps are unclamped so overshooting eases go past the end
    // value.
    internal static class Tweens
    {
        internal static TweenerCore<T, T, TOptions> Create<T, TOptions>(UnityEngine.Object target, Func<T> getter, Action<T> setter, T endValue, Func<T, T, float, T> lerp, float duration) where TOptions : struct
        {
            if (target == null)
            {
                // As DOTween's safe mode: a missing target gives a tween that is already dead.
                Debug.LogWarning("DOTween: the target of a new tween is missing or destroyed; the tween is killed");
                var dead = new TweenerCore<T, T, TOptions>(k => default(T), v => { });
                dead.mTarget = target;
                dead.mActive = false;
                return dead;
            }
            // This stub reads the start value when the tween is created. DOTween reads it when the
            // tween first starts, so in this stub a change made to the target in between is lost.
            T start = getter();
            var t = new TweenerCore<T, T, TOptions>(k => lerp(start, endValue, k), setter);
            TweenManager.Add(t, target, duration);
            return t;
        }

        internal static TweenerCore<Vector3, Vector3, VectorOptions> Vector3Tween(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, bool snapping)
        {
            return Create<Vector3, VectorOptions>(target, getter, SnapVector3(setter, snapping), endValue, LerpVector3, duration);
        }

        internal static TweenerCore<Color, Color, ColorOptions> ColorTween(UnityEngine.Object target, Func<Color> getter, Action<Color> setter, Color endValue, float duration)
        {
            return Create<Color, ColorOptions>(target, getter, setter, endValue, LerpColor, duration);
        }

        internal static TweenerCore<float, float, FloatOptions> FloatTween(UnityEngine.Object target, Func<float> getter, Action<float> setter, float endValue, float duration, bool snapping)
        {
            Action<float> set = snapping ? f => setter(Mathf.Round(f)) : setter;
            return Create<float, FloatOptions>(target, getter, set, endValue, (a, b, k) => a + (b - a) * k, duration);
        }

        internal static Action<Vector3> SnapVector3(Action<Vector3> setter, bool snapping)
        {
            if (!snapping)
                return setter;
            return v => setter(new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)));
        }

        internal static Action<Vector2> SnapVector2(Action<Vector2> setter, bool snapping)
        {
            if (!snapping)
                return setter;
            return v => setter(new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)));
        }

        internal static Vector2 LerpVector2(Vector2 a, Vector2 b, float k)
        {
            return new Vector2(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k);
        }

        internal static Vector3 LerpVector3(Vector3 a, Vector3 b, float k)
        {
            return new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k);
        }

        internal static Color LerpColor(Color a, Color b, float k)
        {
            return new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k);
        }
    }
}
