// Stand-in for DOTween (DG.Tweening) and the SpringGUI line chart, written for this project: linear tweens run by the player loop; the chart keeps its data.
using System;
using System.Collections.Generic;
using EngineHost;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutBack,
        InBack,
    }

    public sealed class Tweener
    {
        internal static readonly List<Tweener> running = new List<Tweener>();

        internal readonly Component target;
        private readonly float duration;
        private readonly Action<float> apply;
        private float elapsed;
        private TweenCallback onComplete;

        internal Tweener(Component target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
            running.Add(this);
        }

        /// <summary>
        /// The ease is ignored in this stub, so every tween runs linearly, unlike DOTween, where
        /// SetEase changes the curve that the tweened value follows between its start and end.
        /// </summary>
        public Tweener SetEase(Ease ease)
        {
            return this;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        internal void Complete()
        {
            running.Remove(this);
            Player.Guard(() =>
            {
                apply(1);
                onComplete?.Invoke();
            });
        }

        internal static void Advance(float delta)
        {
            foreach (Tweener t in running.ToArray())
            {
                if (!running.Contains(t))
                {
                    continue;
                }
                if (t.target == null)
                {
                    running.Remove(t);
                    continue;
                }
                t.elapsed += delta;
                if (t.elapsed >= t.duration - 1e-4f)
                {
                    t.Complete();
                }
                else
                {
                    Tweener tween = t;
                    Player.Guard(() => tween.apply(tween.elapsed / tween.duration));
                }
            }
        }

        internal static int ForTarget(Component target, bool complete)
        {
            int count = 0;
            foreach (Tweener t in running.ToArray())
            {
                if (ReferenceEquals(t.target, target) && running.Contains(t))
                {
                    count++;
                    if (complete)
                    {
                        t.Complete();
                    }
                    else
                    {
                        running.Remove(t);
                    }
                }
            }
            return count;
        }
    }

    public static class ShortcutExtensions
    {
        private static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = target.alpha;
            return new Tweener(target, duration, t => target.alpha = Lerp(start, endValue, t));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localScale;
            return new Tweener(target, duration, t => target.localScale = Vector3.Lerp(start, endValue, t));
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            float start = target.position.x;
            return new Tweener(target, duration, t =>
            {
                Vector3 p = target.position;
                p.x = Lerp(start, endValue, t);
                target.position = p;
            });
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            float start = target.position.y;
            return new Tweener(target, duration, t =>
            {
                Vector3 p = target.position;
                p.y = Lerp(start, endValue, t);
                target.position = p;
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localPosition;
            return new Tweener(target, duration, t => target.localPosition = Vector3.Lerp(start, endValue, t));
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            float start = target.anchoredPosition.y;
            return new Tweener(target, duration, t => target.anchoredPosition = new Vector2(target.anchoredPosition.x, Lerp(start, endValue, t)));
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            float start = target.fillAmount;
            return new Tweener(target, duration, t => target.fillAmount = Lerp(start, endValue, t));
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            Color start = target.color;
            return new Tweener(target, duration, t => target.color = Color.Lerp(start, endValue, t));
        }

        public static int DOComplete(this Component target)
        {
            return Tweener.ForTarget(target, true);
        }

        public static int DOKill(this Component target)
        {
            return Tweener.ForTarget(target, false);
        }
    }
}

namespace SpringGUI
{
    public class LineChart : MonoBehaviour
    {
        public int xunit;
        internal readonly List<object> series = new List<object>();
        internal bool unitShown;

        public void ShowUnit()
        {
            unitShown = true;
        }

        public void Inject<T>(IList<T> data)
        {
            series.Add(data);
        }

        public void Replace<T>(int index, IList<T> data)
        {
            series[index] = data;
        }
    }
}
