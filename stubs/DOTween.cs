// Stand-in for DOTween (DG.Tweening), the tweening library. A small stand-in, not the real thing: only what the
// game's scripts call. Tweens advance by the game's scaled Time.deltaTime, in the Update of a hidden runner
// object made on first use; the start value is read on the tween's first step.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        Linear,
        InOutSine,
        InBack,
        InOutBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public abstract class Tween
    {
        internal float duration;
        internal Ease ease = Ease.Linear;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Action onUpdate;
        internal Action onComplete;
        internal object target;
        internal bool killed;
        bool started;
        float elapsed;

        /// <summary>Reads the start value.</summary>
        protected abstract void Begin();

        /// <summary>Sets the value at the eased position (0 = start, 1 = end; may overshoot).</summary>
        protected abstract void Apply(float position);

        internal void Step(float dt)
        {
            if (!started)
            {
                started = true;
                Begin();
            }
            elapsed += dt;
            bool done = duration <= 0 || (loops >= 0 && elapsed >= duration * loops);
            int loop;
            float t;
            if (done)
            {
                loop = Math.Max(loops, 1) - 1;
                t = 1f;
            }
            else
            {
                loop = (int)(elapsed / duration);
                t = (elapsed - loop * duration) / duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                t = 1f - t;
            }
            Apply(Evaluate(ease, t));
            onUpdate?.Invoke();
            if (done)
            {
                // A finished tween is dropped (auto-kill).
                killed = true;
                onComplete?.Invoke();
            }
        }

        static float Evaluate(Ease ease, float t)
        {
            const float back = 1.70158f;
            switch (ease)
            {
                case Ease.InOutSine:
                    return (1f - (float)Math.Cos(Math.PI * t)) / 2f;
                case Ease.InBack:
                    return t * t * ((back + 1f) * t - back);
                case Ease.InOutBack:
                    {
                        const float s = back * 1.525f;
                        float u = t * 2f;
                        if (u < 1f)
                        {
                            return u * u * ((s + 1f) * u - s) / 2f;
                        }
                        u -= 2f;
                        return (u * u * ((s + 1f) * u + s) + 2f) / 2f;
                    }
                default:
                    return t;
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    /// <summary>A tween of one value, read and written through a getter and a setter.</summary>
    sealed class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly T endValue;
        readonly Func<T, T, float, T> lerp;
        T startValue;

        public ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        protected override void Begin()
        {
            startValue = getter();
        }

        protected override void Apply(float position)
        {
            setter(lerp(startValue, endValue, position));
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static TweenRunner runner;

        static DOTween()
        {
            Host.Resetting += () =>
            {
                tweens.Clear();
                runner = null;
            };
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new ValueTweener<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        internal static Tweener Add(Tweener tween, object target = null)
        {
            tween.target = target;
            if (runner == null)
            {
                runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            }
            tweens.Add(tween);
            return tween;
        }

        internal static void Kill(object target)
        {
            foreach (var tween in tweens)
            {
                if (tween.target == target)
                {
                    tween.killed = true;
                }
            }
        }

        internal static void Update(float dt)
        {
            foreach (var tween in tweens.ToArray())
            {
                if (!tween.killed)
                {
                    tween.Step(dt);
                }
            }
            tweens.RemoveAll(t => t.killed);
        }
    }

    /// <summary>The hidden object that steps the tweens once a frame.</summary>
    sealed class TweenRunner : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>loops: how many times to play, -1 for ever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        /// <summary>Finished tweens are always dropped here: nothing in this stand-in could replay a kept one.</summary>
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            return t;
        }

        public static T OnUpdate<T>(this T t, Action action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, Action action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween where it is, without completing it. A null or finished tween is left alone.</summary>
        public static void Kill(this Tween t)
        {
            if (t != null)
            {
                t.killed = true;
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<Vector3>(() => target.localScale, v => target.localScale = v,
                endValue, duration, (a, b, t) => a + (b - a) * t), target);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<Vector2>(() => target.sizeDelta, v => target.sizeDelta = v,
                endValue, duration, (a, b, t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t)), target);
        }

        /// <summary>Stops every tween made on the target where it is, without completing it.</summary>
        public static void DOKill(this Component target)
        {
            DOTween.Kill(target);
        }
    }

    /// <summary>
    /// The animation component set up in the editor. Here it keeps only its play state: the position advances
    /// in Update while playing, over duration seconds per loop, loops times (-1 for ever).
    /// </summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public float duration = 1f;
        public int loops = 1;

        public bool isPlaying { get; private set; }
        public float elapsed { get; private set; }

        void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            elapsed += Time.deltaTime;
            if (loops >= 0 && elapsed >= duration * loops)
            {
                elapsed = duration * loops;
                isPlaying = false;
            }
        }

        public void DOPlay()
        {
            isPlaying = true;
        }

        public void DOPause()
        {
            isPlaying = false;
        }

        public void DORewind()
        {
            elapsed = 0f;
            isPlaying = false;
        }

        public void DORestart()
        {
            elapsed = 0f;
            isPlaying = true;
        }
    }
}
