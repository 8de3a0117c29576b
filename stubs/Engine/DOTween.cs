// Stand-in for the DOTween plug-in (DG.Tweening): colour and fade tweens that the engine's frame loop advances in
// real time (DOTween's default OutQuad ease), then their OnComplete callback.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object target;
        internal float duration, startTime = -1f;
        internal TweenCallback onComplete;
        internal Action begin;
        internal Action<float> apply;
        internal bool active = true;

    }

    public abstract class Tweener : Tween { }

    sealed class ValueTweener : Tweener { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        // begin captures the start value when the tween starts; apply(t) sets the value at eased progress t.
        internal static Tweener To(object target, float duration, Action begin, Action<float> apply)
        {
            var t = new ValueTweener { target = target, duration = duration, begin = begin, apply = apply };
            tweens.Add(t);
            return t;
        }

        internal static void Step()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && t.target is UnityEngine.Object o && !o)
                {
                    t.active = false;
                }
                if (!t.active)
                {
                    continue;
                }
                try
                {
                    if (t.startTime < 0f)
                    {
                        t.startTime = Time.time;
                        t.begin();
                    }
                    float p = t.duration <= 0f ? 1f : Math.Clamp((Time.time - t.startTime) / t.duration, 0f, 1f);
                    // The ease is always OutQuad here, where half the duration gives p*(2-p) =
                    // 0.75; DOTween lets a tween choose another ease.
                    t.apply(p * (2f - p));
                    if (p >= 1f)
                    {
                        t.active = false;
                        t.onComplete?.Invoke();
                    }
                }
                catch (Exception e)
                {
                    t.active = false;
                    EngineHost.ReportException(e);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }

        internal static void Clear() => tweens.Clear();
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            Color from = default;
            return DOTween.To(target, duration, () => from = target.color, p => target.color = Color.Lerp(from, endValue, p));
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.To(target, duration, () => from = target.color.a,
                p => target.color = new Color(target.color.r, target.color.g, target.color.b, from + (endValue - from) * p));
        }
    }
}
