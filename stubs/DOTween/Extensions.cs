// Stand-in for the DOTween library (DG.Tweening): the extension methods that build, set up and control tweens.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        // Places t at the end of the sequence's timeline.
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.AddTween(t, false);
            return s;
        }

        // Places t at the start time of the item appended last.
        public static Sequence Join(this Sequence s, Tween t)
        {
            s.AddTween(t, true);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.AddInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Add(s.duration, null, callback);
            return s;
        }

        // Eases a value tween; a sequence's timeline stays linear.
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t is Tweener tweener)
            {
                tweener.ease = ease;
            }
            return t;
        }
    }

    public static class TweenExtensions
    {
        // Jumps to the end: final values set, remaining callbacks fired in order, then onComplete.
        public static void Complete(this Tween t)
        {
            if (t == null || t.killed || t.completed || t.nested)
            {
                return;
            }
            t.Advance(t.duration);
        }
    }

    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float k, bool snapping)
        {
            return Snap(new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k), snapping);
        }

        static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
        }

        static TweenerCore<Vector3, Vector3, VectorOptions> Vector(Transform target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, bool snapping)
        {
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>(target, getter, setter, (a, b, k) => Lerp(a, b, k, snapping), endValue, duration);
            DOTween.Register(t);
            return t;
        }

        /// <summary>
        /// In this stub the call returns nothing, whereas DOTween's DOKill returns the number of
        /// tweens it killed.
        /// </summary>
        public static void DOKill(this Component target, bool complete = false)
        {
            DOTween.Kill(target, complete);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.position, v => target.position = v, endValue, duration, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Moves linearly to endValue while y makes numJumps arcs of height jumpPower.
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            int jumps = Math.Max(1, numJumps);
            var jump = new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.localPosition, v => target.localPosition = v, (a, b, k) =>
            {
                Vector3 v = Lerp(a, b, k, false);
                float q = k * jumps % 1f;
                return Snap(new Vector3(v.x, v.y + 4f * jumpPower * q * (1f - q), v.z), snapping);
            }, endValue, duration);
            jump.ease = Ease.Linear;
            return DOTween.Sequence().Append(jump);
        }
    }

    public static class DOTweenModuleUI
    {
        // Tweens the alpha of the text's colour.
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Text target, float endValue, float duration)
        {
            Color end = target.color;
            end.a = endValue;
            var t = new TweenerCore<Color, Color, ColorOptions>(target, () => target.color, c => target.color = c,
                (a, b, k) => new Color(a.r, a.g, a.b, a.a + (b.a - a.a) * k), end, duration);
            DOTween.Register(t);
            return t;
        }
    }
}
