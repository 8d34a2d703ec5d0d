// Stand-in for DOTween (DG.Tweening): the tweens the game calls, with DOTween's easing curves,
// driven by the player loop. A tween reads its start value when it starts, after its delay.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// These members' numbers differ from those of DOTween's Ease, whose list begins with Unset and
    /// Linear, so an ease kept as a number means another curve here.
    /// </summary>
    public enum Ease { OutQuad, InQuad, InBack, OutBack, OutExpo }

    public class Tweener
    {
        private readonly Func<Vector3> getter;
        private readonly Action<Vector3> setter;
        private readonly float duration;
        private Vector3 start, end;
        private float delay, elapsed;
        private bool relative, started;
        private Ease ease = Ease.OutQuad;
        private Action onComplete;

        internal Tweener(Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
        }

        public Tweener SetEase(Ease ease) { this.ease = ease; return this; }
        public Tweener SetRelative() { relative = true; return this; }
        public Tweener SetDelay(float delay) { this.delay = delay; return this; }
        public Tweener OnComplete(Action action) { onComplete = action; return this; }

        // Advances one frame; true once the tween has finished.
        internal bool Update(float deltaTime)
        {
            if ((delay -= deltaTime) > 0) return false;
            if (!started)
            {
                started = true;
                start = getter();
                if (relative) end += start;
            }
            elapsed += deltaTime;
            float t = Math.Min(elapsed / duration, 1);
            setter(start + (end - start) * Evaluate(t));
            if (t < 1) return false;
            onComplete?.Invoke();
            return true;
        }

        private float Evaluate(float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1;
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1 + c3 * MathF.Pow(t - 1, 3) + c1 * MathF.Pow(t - 1, 2);
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - MathF.Pow(2, -10 * t);
                default: return t * (2 - t);
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tweener> tweens = new List<Tweener>();

        static DOTween()
        {
            PlayerLoop.Frame += () =>
            {
                foreach (var tween in tweens.ToArray())
                {
                    if (tween.Update(Time.deltaTime)) tweens.Remove(tween);
                }
            };
        }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
            To(() => new Vector3(getter(), 0, 0), value => setter(value.x), new Vector3(endValue, 0, 0), duration);

        internal static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            var tween = new Tweener(getter, setter, endValue, duration);
            tweens.Add(tween);
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.localScale, value => target.localScale = value, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(Vector3.one * endValue, duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.localPosition, value => target.localPosition = value, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.localPosition.y,
                y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration);
    }
}
