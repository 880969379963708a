// Stand-in for the DOTween tweening plug-in: tweens that interpolate their target over scaled
// time, one step a frame, with callbacks, loops, easing, kill and pause.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>
    /// Only two curves; DOTween has many more, though OutQuad is the default in both.
    /// </summary>
    public enum Ease { Linear, OutQuad }

    public enum RotateMode { Fast, FastBeyond360 }

    public class Tween
    {
        internal object target;
        internal bool paused;
        private readonly float duration;
        private readonly Func<Vector3> getter;
        private readonly Action<Vector3> setter;
        private readonly Func<float, Vector3> offsetAt;
        private Vector3 start;
        private Vector3 end;
        private bool started;
        private float elapsed;
        private int loops = 1;
        private int loopsDone;
        private LoopType loopType;
        private Ease ease = Ease.OutQuad;
        private TweenCallback onComplete;
        private TweenCallback onStepComplete;

        // offsetAt, when given, makes a shake or punch: an offset from the start that is zero at
        // the end; otherwise the tween goes from the start value to end.
        internal Tween(object target, float duration, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, Func<float, Vector3> offsetAt = null)
        {
            this.target = target;
            this.duration = duration;
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.offsetAt = offsetAt;
            TweenManager.tweens.Add(this);
        }

        public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }
        public Tween OnStepComplete(TweenCallback action) { onStepComplete = action; return this; }
        public Tween SetEase(Ease value) { ease = value; return this; }

        public Tween SetLoops(int count, LoopType type = LoopType.Restart)
        {
            loops = count;
            loopType = type;
            return this;
        }

        private Vector3 ValueAt(float p)
        {
            if (loopType == LoopType.Yoyo && loopsDone % 2 == 1) p = 1 - p;
            if (offsetAt != null) return p >= 1 || p <= 0 ? start : start + offsetAt(p);
            float eased = ease == Ease.Linear ? p : p * (2 - p);
            return start + (end - start) * eased;
        }

        // One frame's step; false once the tween has ended.
        internal bool Step(float deltaTime)
        {
            if (!started)
            {
                started = true;
                start = getter();
                if (offsetAt != null) end = start;
            }
            elapsed += deltaTime;
            while (duration <= 0 || elapsed >= duration)
            {
                setter(ValueAt(1));
                loopsDone++;
                onStepComplete?.Invoke();
                if ((loops >= 0 && loopsDone >= loops) || duration <= 0)
                {
                    onComplete?.Invoke();
                    return false;
                }
                elapsed -= duration;
                if (loopType == LoopType.Incremental)
                {
                    Vector3 delta = end - start;
                    start = end;
                    end = end + delta;
                }
            }
            setter(ValueAt(elapsed / duration));
            return true;
        }
    }

    internal static class TweenManager
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static void Step(float deltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tweens.Contains(tween) || tween.paused) continue;
                if (tween.target is UnityEngine.Object o && o == null)
                {
                    tweens.Remove(tween);
                }
                else if (!tween.Step(deltaTime))
                {
                    tweens.Remove(tween);
                }
            }
        }

        internal static int ForTarget(object target, bool kill)
        {
            int count = 0;
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.target != target) continue;
                count++;
                if (kill) tweens.Remove(tween);
                else tween.paused = true;
            }
            return count;
        }
    }

    public static class ShortcutExtensions
    {
        private static Vector3 Shake(float strength, bool fadeOut, float p)
        {
            float angle = UnityEngine.Random.Range(0f, 360f) * Mathf.Deg2Rad;
            float power = strength * (fadeOut ? 1 - p : 1);
            return new Vector3((float)Math.Cos(angle) * power, (float)Math.Sin(angle) * power, 0);
        }

        public static Tween DOMove(this Transform t, Vector3 endValue, float duration)
        {
            return new Tween(t, duration, () => t.position, v => t.position = v, endValue);
        }

        public static Tween DOMoveX(this Transform t, float endValue, float duration)
        {
            return new Tween(t, duration, () => new Vector3(t.position.x, 0, 0), v => t.position = new Vector3(v.x, t.position.y, t.position.z), new Vector3(endValue, 0, 0));
        }

        public static Tween DOMoveY(this Transform t, float endValue, float duration)
        {
            return new Tween(t, duration, () => new Vector3(t.position.y, 0, 0), v => t.position = new Vector3(t.position.x, v.x, t.position.z), new Vector3(endValue, 0, 0));
        }

        public static Tween DOScale(this Transform t, float endValue, float duration)
        {
            return new Tween(t, duration, () => t.localScale, v => t.localScale = v, Vector3.one * endValue);
        }

        public static Tween DOScaleX(this Transform t, float endValue, float duration)
        {
            return new Tween(t, duration, () => new Vector3(t.localScale.x, 0, 0), v => t.localScale = new Vector3(v.x, t.localScale.y, t.localScale.z), new Vector3(endValue, 0, 0));
        }

        public static Tween DOScaleY(this Transform t, float endValue, float duration)
        {
            return new Tween(t, duration, () => new Vector3(t.localScale.y, 0, 0), v => t.localScale = new Vector3(t.localScale.x, v.x, t.localScale.z), new Vector3(endValue, 0, 0));
        }

        /// <summary>
        /// mode is ignored and euler angles are interpolated straight, so neither DOTween's
        /// shortest-turn Fast nor its FastBeyond360 handling applies.
        /// </summary>
        public static Tween DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new Tween(t, duration, () => t.eulerAngles, v => t.eulerAngles = v, endValue);
        }

        /// <summary>
        /// vibrato, randomness and snapping are ignored: each frame takes a fresh random direction,
        /// fading toward zero, instead of DOTween's vibrato-counted shakes.
        /// </summary>
        public static Tween DOShakePosition(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return new Tween(t, duration, () => t.position, v => t.position = v, Vector3.zero, p => Shake(strength, fadeOut, p));
        }

        public static Tween DOShakeScale(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return new Tween(t, duration, () => t.localScale, v => t.localScale = v, Vector3.zero, p => Shake(strength, fadeOut, p));
        }

        /// <summary>
        /// elasticity is ignored; the punch is a sine over vibrato half-waves that dies out
        /// linearly.
        /// </summary>
        public static Tween DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return new Tween(t, duration, () => t.localScale, v => t.localScale = v, Vector3.zero, p => punch * ((1 - p) * (float)Math.Sin(p * Math.PI * Math.Max(1, vibrato))));
        }

        public static Tween DOOrthoSize(this Camera c, float endValue, float duration)
        {
            return new Tween(c, duration, () => new Vector3(c.orthographicSize, 0, 0), v => c.orthographicSize = v.x, new Vector3(endValue, 0, 0));
        }

        public static Tween DOFade(this Graphic g, float endValue, float duration)
        {
            return new Tween(g, duration, () => new Vector3(g.color.a, 0, 0), v => g.color = new Color(g.color.r, g.color.g, g.color.b, v.x), new Vector3(endValue, 0, 0));
        }

        public static Tween DOFade(this SpriteRenderer s, float endValue, float duration)
        {
            return new Tween(s, duration, () => new Vector3(s.color.a, 0, 0), v => s.color = new Color(s.color.r, s.color.g, s.color.b, v.x), new Vector3(endValue, 0, 0));
        }

        /// <summary>
        /// complete is ignored: tweens are dropped where they stand, with no jump to the end and no
        /// OnComplete, unlike DOTween when complete is true.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.ForTarget(target, true);
        }

        public static int DOPause(this Component target)
        {
            return TweenManager.ForTarget(target, false);
        }
    }
}
