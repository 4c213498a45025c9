// Stand-in for the DOTween library (DG.Tweening): tweens, sequences and their callbacks, advanced by the engine's simulated time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions
    {
    }

    public struct ColorOptions
    {
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear = 1,
        InSine = 2,
        OutSine = 3,
        InOutSine = 4,
        InQuad = 5,
        OutQuad = 6,
        InOutQuad = 7,
        InCubic = 8,
        OutCubic = 9,
        InOutCubic = 10,
        InBack = 26,
        OutBack = 27,
        InOutBack = 28
    }

    public static class DOTween
    {
        // Root tweens in creation order; nested ones are driven by their sequence.
        static readonly List<Tween> active = new List<Tween>();
        static DOTweenRunner runner;

        public static Sequence Sequence()
        {
            var s = new Sequence();
            Register(s);
            return s;
        }

        internal static void Register(Tween t)
        {
            if (runner == null)
            {
                // First use, or the engine was reset: the tweens of the old world go with it.
                active.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenRunner>();
            }
            active.Add(t);
        }

        internal static void Tick(float dt)
        {
            // Tweens created during this update start on the next one.
            foreach (var t in active.ToArray())
            {
                if (t.killed || t.completed || t.nested)
                {
                    continue;
                }
                try
                {
                    t.Advance(t.position + dt);
                }
                catch (Exception e)
                {
                    t.killed = true;
                    Debug.LogException(e);
                }
            }
            active.RemoveAll(t => t.killed || t.completed || t.nested);
        }

        // Kills the running root tweens of target; complete first takes each to its end, firing onComplete.
        internal static void Kill(UnityEngine.Object target, bool complete)
        {
            foreach (var t in active.ToArray())
            {
                if (t.target == target && !t.killed && !t.completed && !t.nested)
                {
                    if (complete)
                    {
                        t.Advance(t.duration);
                    }
                    t.killed = true;
                }
            }
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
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

    // Drives every root tween once a frame; lives on a DontDestroyOnLoad object.
    public class DOTweenRunner : MonoBehaviour
    {
        void Update()
        {
            DOTween.Tick(Time.deltaTime);
        }
    }

    public abstract class Tween
    {
        // Frame times are sums of floats: a time this close to a mark counts as reached.
        internal const float Eps = 1e-4f;

        public TweenCallback onComplete;

        internal UnityEngine.Object target;
        internal float duration, position;
        internal bool completed, killed, nested;

        // Moves to time t of the tween's own timeline; false when a target was destroyed.
        internal abstract bool Goto(float t);

        // Goes to time t and completes at the end; false when the tween was killed by a lost target.
        internal bool Advance(float t)
        {
            if (killed || completed)
            {
                return true;
            }
            if (!Goto(Math.Min(t, duration)))
            {
                killed = true;
                return false;
            }
            if (!killed && t >= duration - Eps)
            {
                completed = true;
                DOTween.Fire(onComplete);
            }
            return true;
        }
    }

    public abstract class Tweener : Tween
    {
        internal Ease ease = Ease.OutQuad;

        internal static float Evaluate(Ease ease, float p)
        {
            const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1f;
            float q = 1f - p;
            switch (ease)
            {
                case Ease.Linear: return p;
                case Ease.InSine: return 1f - (float)Math.Cos(p * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(p * Math.PI / 2);
                case Ease.InOutSine: return (1f - (float)Math.Cos(p * Math.PI)) / 2f;
                case Ease.InQuad: return p * p;
                case Ease.InOutQuad: return p < 0.5f ? 2f * p * p : 1f - 2f * q * q;
                case Ease.InCubic: return p * p * p;
                case Ease.OutCubic: return 1f - q * q * q;
                case Ease.InOutCubic: return p < 0.5f ? 4f * p * p * p : 1f - 4f * q * q * q;
                case Ease.InBack: return c3 * p * p * p - c1 * p * p;
                case Ease.OutBack: return 1f - c3 * q * q * q + c1 * q * q;
                case Ease.InOutBack:
                    return p < 0.5f
                        ? 2f * p * p * ((c2 + 1f) * 2f * p - c2)
                        : 1f - 2f * q * q * ((c2 + 1f) * 2f * q - c2);
                default: return 1f - q * q; // OutQuad
            }
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float time;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        // Kept sorted by start time; items with the same time stay in the order they were added.
        readonly List<Item> items = new List<Item>();
        float lastInsert;

        internal Sequence()
        {
        }

        internal void Add(float time, Tween tween, TweenCallback callback)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].time > time)
            {
                i--;
            }
            items.Insert(i, new Item { time = time, tween = tween, callback = callback });
        }

        internal void AddTween(Tween t, bool join)
        {
            if (t == null || t == this || t.nested)
            {
                return;
            }
            t.nested = true;
            float at = join ? lastInsert : duration;
            lastInsert = at;
            duration = Math.Max(duration, at + t.duration);
            Add(at, t, null);
        }

        internal void AddInterval(float interval)
        {
            lastInsert = duration;
            duration += Math.Max(0f, interval);
        }

        internal override bool Goto(float t)
        {
            position = t;
            for (int i = 0; i < items.Count && !killed; i++)
            {
                Item it = items[i];
                if (t < it.time - Eps)
                {
                    break;
                }
                if (it.tween != null)
                {
                    if (!it.tween.Advance(t - it.time))
                    {
                        return false;
                    }
                }
                else if (!it.fired)
                {
                    it.fired = true;
                    DOTween.Fire(it.callback);
                }
            }
            return true;
        }
    }
}

namespace DG.Tweening.Core
{
    // A value tween from the value read on its first update to endValue.
    public sealed class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        readonly Func<T1> getter;
        readonly Action<T1> setter;
        readonly Func<T1, T2, float, T1> lerp;
        readonly T2 endValue;
        T1 startValue;
        bool started;

        internal TweenerCore(UnityEngine.Object target, Func<T1> getter, Action<T1> setter, Func<T1, T2, float, T1> lerp, T2 endValue, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.lerp = lerp;
            this.endValue = endValue;
            this.duration = Math.Max(0f, duration);
        }

        internal override bool Goto(float t)
        {
            if (target == null)
            {
                return false;
            }
            if (!started)
            {
                started = true;
                startValue = getter();
            }
            position = t;
            float p = duration > 0f ? Math.Clamp(t / duration, 0f, 1f) : 1f;
            setter(lerp(startValue, endValue, p >= 1f ? 1f : Evaluate(ease, p)));
            return true;
        }
    }
}
