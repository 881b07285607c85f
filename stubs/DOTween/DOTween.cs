// Stand-in for DOTween (DG.Tweening), not the library: only the tweens the game makes. Tweens move
// their value frame by frame; each starts on the frame after it was made, in the order made, and
// takes its start value then. A zero duration lands at once, a punch returns to where it began,
// OnComplete runs after the last loop, and a killed tween stops without completing.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum LoopType
    {
        Restart, Yoyo
    }

    public class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal int loops = 1, frame;
        internal LoopType loopType;
        internal Func<Action<float>> begin;
        internal Action<float> apply;
        Action onComplete;

        public Tween SetLoops(int loops, LoopType loopType = LoopType.Restart)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        public Tween OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        // Sets the value at progress 0 to 1 of one loop, taking the start value the first time.
        internal void Goto(float progress)
        {
            if (begin != null)
            {
                apply = begin();
                begin = null;
            }
            apply(progress);
        }

        // True once the last loop is done; -1 loops run forever.
        internal bool Step(float deltaTime)
        {
            elapsed += deltaTime;
            bool done = duration <= 0 || loops >= 0 && elapsed >= duration * loops;
            float progress = loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : 1;
            if (!done)
            {
                int loop = (int)(elapsed / duration);
                progress = elapsed / duration - loop;
                if (loopType == LoopType.Yoyo && loop % 2 == 1)
                    progress = 1 - progress;
            }
            Goto(progress);
            if (done)
                onComplete?.Invoke();
            return done;
        }
    }

    public class Sequence : Tween
    {
        readonly List<Tween> parts = new List<Tween>();
        readonly List<float> starts = new List<float>();

        public Sequence()
        {
            apply = progress =>
            {
                float at = progress * duration;
                for (int i = 0; i < parts.Count; i++)
                    if (at >= starts[i])
                        parts[i].Goto(parts[i].duration <= 0 ? 1 : Math.Min(1, (at - starts[i]) / parts[i].duration));
            };
        }

        public Sequence Append(Tween tween)
        {
            DOTween.tweens.Remove(tween);
            parts.Add(tween);
            starts.Add(duration);
            duration += tween.duration;
            return this;
        }

        public Sequence PrependInterval(float interval)
        {
            for (int i = 0; i < starts.Count; i++)
                starts[i] += interval;
            duration += interval;
            return this;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence() => Add(new Sequence());

        public static void Kill(object target) => tweens.RemoveAll(tween => ReferenceEquals(tween.target, target));

        internal static T Add<T>(T tween) where T : Tween
        {
            tween.frame = Host.frameCount;
            tweens.Add(tween);
            return tween;
        }

        internal static void Step(float deltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tweens.Contains(tween) || tween.frame == Host.frameCount)
                    continue;
                if (tween.target is UnityEngine.Object o && o == null || tween.Step(deltaTime))
                    tweens.Remove(tween);
            }
        }
    }

    public static class ShortcutExtensions
    {
        // begin takes the start value and gives back what sets the value at a progress.
        static Tween Make(object target, float duration, Func<Action<float>> begin) =>
            DOTween.Add(new Tween { target = target, duration = duration, begin = begin });

        // A damped shake that is back at zero when progress reaches 1.
        static float Punch(float progress, int vibrato) => progress >= 1 ? 0 : (float)(Math.Sin(Math.PI * (vibrato + 1) * progress) * (1 - progress));

        static Tween ToFloat(object target, float duration, Func<float> get, Action<float> set, float endValue) => Make(target, duration, () =>
        {
            float from = get();
            return progress => set(from + (endValue - from) * progress);
        });

        public static Tween DOMoveY(this Transform t, float endValue, float duration) => ToFloat(t, duration, () => t.position.y, y =>
        {
            Vector3 position = t.position;
            position.y = y;
            t.position = position;
        }, endValue);

        public static Tween DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10) => Make(t, duration, () =>
        {
            Vector3 from = t.localScale;
            return progress => t.localScale = from + punch * Punch(progress, vibrato);
        });

        public static Tween DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato = 10) => Make(t, duration, () =>
        {
            Vector3 from = t.localPosition;
            return progress => t.localPosition = from + punch * Punch(progress, vibrato);
        });

        public static Tween DOFade(this Graphic graphic, float endValue, float duration) => ToFloat(graphic, duration, () => graphic.color.a, alpha =>
        {
            Color color = graphic.color;
            color.a = alpha;
            graphic.color = color;
        }, endValue);

        public static Tween DOColor(this SpriteRenderer renderer, Color endValue, float duration) => Make(renderer, duration, () =>
        {
            Color from = renderer.color;
            return progress => renderer.color = Color.Lerp(from, endValue, progress);
        });
    }
}
