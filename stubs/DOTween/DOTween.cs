// Stand-in for DOTween (DG.Tweening), not its code: tweens that advance with the frame loop, set their value each
// frame and call OnComplete at the end. Only what the game's scripts call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal bool Active = true;
        internal bool Playing = true;
        internal TweenCallback Completed;
        private readonly float _duration;
        private float _elapsed;
        private bool _started;

        protected Tween(float duration) { _duration = duration; }

        protected abstract void Begin();
        protected abstract void Apply(float t);

        // DOTween's default ease, OutQuad
        private static float Ease(float t) => -t * (t - 2f);

        internal void Step(float deltaTime)
        {
            if (!_started)
            {
                _started = true;
                Begin();
            }
            _elapsed += deltaTime;
            float t = _duration <= 0f ? 1f : Mathf.Clamp01(_elapsed / _duration);
            Apply(Ease(t));
            if (t >= 1f)
            {
                Active = false;
                Playing = false;
                Completed?.Invoke();
            }
        }
    }

    public class Tweener : Tween
    {
        private readonly Action _begin;
        private readonly Action<float> _apply;

        internal Tweener(float duration, Action begin, Action<float> apply) : base(duration)
        {
            _begin = begin;
            _apply = apply;
        }

        protected override void Begin() => _begin();
        protected override void Apply(float t) => _apply(t);
    }

    public static class DOTween
    {
        private static readonly List<Tween> Tweens = new List<Tween>();
        private static Runner _runner;

        private class Runner : MonoBehaviour
        {
            private void Update()
            {
                foreach (var tween in Tweens.ToArray())
                {
                    if (tween.Active)
                        tween.Step(Time.deltaTime);
                    if (!tween.Active)
                        Tweens.Remove(tween);
                }
            }
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            if (_runner == null)
            {
                Tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<Runner>();
            }
            Tweens.Add(tween);
            return tween;
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            Vector2 from = default;
            return Add(new Tweener(duration, () => from = getter(), t => setter(Vector2.LerpUnclamped(from, endValue, t))));
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float from = 0f;
            return Add(new Tweener(duration, () => from = getter(), t => setter(from + (endValue - from) * t)));
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return DOTween.Add(new Tweener(duration, () => from = target.position,
                t => { if (target != null) target.position = Vector3.LerpUnclamped(from, endValue, t); }));
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.Add(new Tweener(duration, () => from = target.color.a, t =>
            {
                var c = target.color;
                c.a = from + (endValue - from) * t;
                target.color = c;
            }));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.Completed = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static bool IsActive(this Tween t) => t != null && t.Active;
        public static bool IsPlaying(this Tween t) => t != null && t.Active && t.Playing;

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.Active)
                return;
            t.Active = false;
            // Killing with complete only calls the OnComplete callback here and leaves the value
            // where the tween stopped, unlike DOTween, which first moves the tween to its end
            // value.
            if (complete)
                t.Completed?.Invoke();
        }
    }
}
