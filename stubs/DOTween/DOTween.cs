// Replacement for DOTween (DG.Tweening): a small working tween engine with only the members this game calls.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal float delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool killed, nested;

        internal abstract float Duration { get; }
        internal abstract bool Dead { get; }
        /// <summary>Sets the values at a position within one cycle.</summary>
        internal abstract void Apply(float pos);
        internal virtual void Rewind() {}

        /// <summary>Sets the values at time t after the delay; true once every loop is done.</summary>
        internal bool Goto(float t)
        {
            float d = Duration;
            int cycle = (int)(t / d);
            bool end = loops >= 0 && cycle >= loops;
            if (end) cycle = loops - 1;
            float pos = end ? d : t - cycle * d;
            // Incremental loops replay like Restart here, whereas DOTween offsets each later loop
            // by the tween's whole change.
            if (loopType == LoopType.Yoyo && cycle % 2 == 1) pos = d - pos;
            Apply(pos);
            return end;
        }

        internal bool Tick(float dt)
        {
            elapsed += dt;
            return elapsed >= delay && Goto(elapsed - delay);
        }
    }

    public class Tweener : Tween
    {
        private readonly Object target;
        private readonly float duration;
        private readonly System.Func<System.Action<float>> capture;
        private System.Action<float> apply;

        /// <summary>capture reads the start value when the tween first runs and returns the setter for a 0..1 fraction.</summary>
        internal Tweener(Object target, float duration, System.Func<System.Action<float>> capture)
        {
            this.target = target;
            this.duration = duration;
            this.capture = capture;
            DOTween.Add(this);
        }

        internal override float Duration { get { return duration; } }

        internal override bool Dead { get { return target == null; } }

        internal override void Apply(float pos)
        {
            if (apply == null) apply = capture();
            float x = pos / duration;
            apply(x * (2f - x));
        }

        internal override void Rewind()
        {
            if (apply != null) apply(0f);
        }
    }

    public class Sequence : Tween
    {
        private readonly List<Tween> items = new List<Tween>();
        private readonly List<float> starts = new List<float>();
        private float duration, lastStart;

        internal Sequence()
        {
            DOTween.Add(this);
        }

        internal override float Duration { get { return duration; } }

        internal override bool Dead { get { return items.Exists(t => t.Dead); } }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Insert(lastStart, t);
        }

        private Sequence Insert(float at, Tween t)
        {
            t.nested = true;
            if (t.loops < 0) t.loops = 1;
            lastStart = at;
            items.Add(t);
            starts.Add(at + t.delay);
            duration = Mathf.Max(duration, at + t.delay + t.Duration * t.loops);
            return this;
        }

        internal override void Apply(float pos)
        {
            for (int i = items.Count - 1; i >= 0; i--)
                if (pos < starts[i]) items[i].Rewind();
            for (int i = 0; i < items.Count; i++)
                if (pos >= starts[i]) items[i].Goto(pos - starts[i]);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }

        public static void Kill(this Tween t)
        {
            t.killed = true;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return new Tweener(t, duration, () => { Vector3 s = t.localScale; return f => t.localScale = Vector3.Lerp(s, endValue, f); });
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return new Tweener(t, duration, () =>
            {
                float s = t.localPosition.y;
                return f => { Vector3 p = t.localPosition; p.y = Mathf.Lerp(s, endValue, f); t.localPosition = p; };
            });
        }

        /// <summary>FastBeyond360 turns the euler angles numerically, so a full turn really turns; Fast takes the shortest way.</summary>
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.FastBeyond360)
                return new Tweener(t, duration, () => { Vector3 s = t.localEulerAngles; return f => t.localEulerAngles = Vector3.Lerp(s, endValue, f); });
            Quaternion end = Quaternion.Euler(endValue);
            return new Tweener(t, duration, () => { Quaternion s = t.localRotation; return f => t.localRotation = Quaternion.Slerp(s, end, f); });
        }

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        {
            return new Tweener(g, duration, () => { float s = g.alpha; return f => g.alpha = Mathf.Lerp(s, endValue, f); });
        }

        public static Tweener DOColor(this UnityEngine.UI.Image image, Color endValue, float duration)
        {
            return new Tweener(image, duration, () => { Color s = image.color; return f => image.color = Color.Lerp(s, endValue, f); });
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static TweenRunner runner;

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>The engine's reset destroys the runner; a new one starts with an empty list.</summary>
        internal static void Add(Tween t)
        {
            if (runner == null)
            {
                tweens.Clear();
                runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
                Object.DontDestroyOnLoad(runner.gameObject);
            }
            tweens.Add(t);
        }

        internal static void Update(float dt)
        {
            tweens.RemoveAll(t => t.killed || t.nested || t.Dead || t.Tick(dt));
        }
    }

    internal class TweenRunner : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }
}
