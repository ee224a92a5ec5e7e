// Stand-in for DOTween (DG.Tweening): tweens move their values over the engine's clock with their
// ease and call OnComplete at the end; a Sequence plays its Append/Insert parts on its own timeline.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    /// <summary>
    /// Only these eases exist here; DOTween also has others, such as sine, cubic, elastic and
    /// bounce.
    /// </summary>
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad, InQuart, OutQuart, InOutQuart }
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool owned, started, complete;

        protected Tween(float duration)
        {
            this.duration = Math.Max(0, duration);
            EngineHost.AddTicker(() => owned || Advance(Time.deltaTime));
        }

        /// <summary>Moves the tween on by dt seconds; true once it has ended.</summary>
        internal bool Advance(float dt)
        {
            if (complete) return true;
            if (!started) { started = true; Begin(); }
            elapsed += dt;
            float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            Apply(Evaluate(ease, t));
            if (t < 1) return false;
            complete = true;
            onComplete?.Invoke();
            return true;
        }

        internal virtual void Begin() { }
        internal abstract void Apply(float t);

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (float)Math.Pow(-2 * t + 2, 2) / 2;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1 - (float)Math.Pow(1 - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8 * t * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 4) / 2;
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> setup;
        Action<float> apply;
        /// <summary>setup reads the start value when the tween starts and returns how to apply a progress of 0..1.</summary>
        internal Tweener(float duration, Func<Action<float>> setup) : base(duration) { this.setup = setup; }
        internal override void Begin() { apply = setup(); }
        internal override void Apply(float t) { apply(t); }

        internal static Tweener Float(Func<float> get, Action<float> set, float end, float duration)
        {
            return new Tweener(duration, () => { float from = get(); return t => set(from + (end - from) * t); });
        }
        internal static Tweener Colour(Func<Color> get, Action<Color> set, Color end, float duration)
        {
            return new Tweener(duration, () => { Color from = get(); return t => set(Color.Lerp(from, end, t)); });
        }
    }

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener
    {
        internal TweenerCore(float duration, Func<Action<float>> setup) : base(duration, setup) { }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> parts = new List<(float, Tween)>();
        internal Sequence() : base(0) { }
        public Sequence Append(Tween t) { return Insert(duration, t); }
        public Sequence Insert(float atPosition, Tween t)
        {
            t.owned = true;
            parts.Add((atPosition, t));
            duration = Math.Max(duration, atPosition + t.duration);
            return this;
        }
        internal override void Apply(float t)
        {
            float now = elapsed;
            foreach (var (at, tween) in parts)
                if (!tween.complete && now >= at) tween.Advance(now - at - tween.elapsed);
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }
        public static TweenerCore<float, float, Plugins.Options.FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float, float, Plugins.Options.FloatOptions>(duration, () =>
            {
                float from = getter();
                return t => setter(from + (endValue - from) * t);
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener Axis(Transform tr, bool local, int axis, float end, float duration)
        {
            return Tweener.Float(() =>
            {
                Vector3 p = local ? tr.localPosition : tr.position;
                return axis == 0 ? p.x : p.y;
            }, v =>
            {
                Vector3 p = local ? tr.localPosition : tr.position;
                if (axis == 0) p.x = v; else p.y = v;
                if (local) tr.localPosition = p; else tr.position = p;
            }, end, duration);
        }
        /// <summary>
        /// Every move here ignores snapping, and so do DOAnchorPosX and DOAnchorPosY; in DOTween,
        /// true rounds the moved value to whole numbers.
        /// </summary>
        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, false, 0, endValue, duration); }
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, false, 1, endValue, duration); }
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, true, 0, endValue, duration); }
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, true, 1, endValue, duration); }
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return new Tweener(duration, () => { Vector3 from = t.localScale; return k => t.localScale = Vector3.Lerp(from, endValue, k); });
        }
        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
        {
            return Tweener.Float(() => t.localScale.x, v => t.localScale = new Vector3(v, t.localScale.y, t.localScale.z), endValue, duration);
        }
        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
        {
            return Tweener.Float(() => t.localScale.y, v => t.localScale = new Vector3(t.localScale.x, v, t.localScale.z), endValue, duration);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false)
        {
            return Tweener.Float(() => t.anchoredPosition.x, v => t.anchoredPosition = new Vector2(v, t.anchoredPosition.y), endValue, duration);
        }
        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false)
        {
            return Tweener.Float(() => t.anchoredPosition.y, v => t.anchoredPosition = new Vector2(t.anchoredPosition.x, v), endValue, duration);
        }
        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        {
            return Tweener.Float(() => g.alpha, v => g.alpha = v, endValue, duration);
        }
        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return Tweener.Float(() => g.color.a, v => g.color = new Color(g.color.r, g.color.g, g.color.b, v), endValue, duration);
        }
        public static Tweener DOColor(this Graphic g, Color endValue, float duration)
        {
            return Tweener.Colour(() => g.color, v => g.color = v, endValue, duration);
        }
    }

    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration)
        {
            return Tweener.Float(() => r.color.a, v => r.color = new Color(r.color.r, r.color.g, r.color.b, v), endValue, duration);
        }
        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration)
        {
            return Tweener.Colour(() => r.color, v => r.color = v, endValue, duration);
        }
    }
}
