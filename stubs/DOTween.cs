// Replacement for DOTween (not on this machine): tweens move a value from its start to its end over
// their duration with their ease, stepped each frame from the Update of a hidden persistent object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, OutExpo }

    public class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal Action<float> apply;

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        /// <summary>
        /// Ignores its argument here; in DOTween, true makes the tween run on unscaled time,
        /// unaffected by Time.timeScale.
        /// </summary>
        public Tween SetUpdate(bool isIndependentUpdate) => this;

        public Tween SetTarget(object target)
        {
            this.target = target;
            return this;
        }

        internal bool Step(float deltaTime)
        {
            elapsed += deltaTime;
            float t = Math.Min(elapsed / duration, 1);
            apply(ease == Ease.Linear ? t : ease == Ease.OutExpo ? (t == 1 ? 1 : 1 - MathF.Pow(2, -10 * t)) : 1 - (1 - t) * (1 - t));
            return t < 1;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> _tweens = new List<Tween>();
        static GameObject _runner;

        class Runner : MonoBehaviour
        {
            void Update()
            {
                foreach (var tween in _tweens.ToArray())
                    if (!tween.Step(Engine.FrameTime)) _tweens.Remove(tween);
            }

            void OnDestroy() => _tweens.Clear();
        }

        internal static Tween Add(object target, float duration, Action<float> apply)
        {
            if (_runner == null)
            {
                _runner = new GameObject("[DOTween]");
                _runner.AddComponent<Runner>();
                UnityEngine.Object.DontDestroyOnLoad(_runner);
            }
            var tween = new Tween { target = target, duration = duration, apply = apply };
            _tweens.Add(tween);
            return tween;
        }

        internal static void Kill(object target, bool complete)
        {
            foreach (var tween in _tweens.Where(t => t.target == target).ToArray())
            {
                if (complete) tween.apply(1);
                _tweens.Remove(tween);
            }
        }

        public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            float start = getter();
            return Add(null, duration, t => setter(start + (endValue - start) * t));
        }
    }

    public static class DOVirtual
    {
        public static Tween Float(float from, float to, float duration, Action<float> onVirtualUpdate) =>
            DOTween.Add(null, duration, t => onVirtualUpdate(from + (to - from) * t));

        public static Tween Vector3(UnityEngine.Vector3 from, UnityEngine.Vector3 to, float duration, Action<UnityEngine.Vector3> onVirtualUpdate) =>
            DOTween.Add(null, duration, t => onVirtualUpdate(UnityEngine.Vector3.Lerp(from, to, t)));
    }

    public static class ShortcutExtensions
    {
        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 start = target.localScale;
            return DOTween.Add(target, duration, t => target.localScale = Vector3.Lerp(start, new Vector3(endValue, endValue, endValue), t));
        }

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = target.alpha;
            return DOTween.Add(target, duration, t => target.alpha = start + (endValue - start) * t);
        }

        /// <summary>
        /// Returns nothing here, whereas DOTween's DOKill returns the number of tweens it killed.
        /// </summary>
        public static void DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
