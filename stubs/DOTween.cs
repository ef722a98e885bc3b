// Replacement for DOTween (DG.Tweening): tweens, sequences, loops, eases, ids and the shortcuts that the
// game calls. Written from the game's calls; not DOTween's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening {
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutCirc }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, LocalAxisAdd }

    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public abstract class Tween {
        public TweenCallback onComplete;

        internal object id;
        internal bool isIndependentUpdate, isRelative, killed;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal float elapsed;

        internal bool started;
        private bool complete;
        private int completedLoops;

        internal abstract float LoopDuration { get; }
        internal float FullDuration => loops < 0 ? float.PositiveInfinity : LoopDuration * loops;

        /// <summary>Reads the start values: on the first update, and again each loop when incremental.</summary>
        internal abstract void Startup(bool first);
        internal abstract void Apply(float time);

        internal void Restart() {
            started = false;
            complete = false;
            completedLoops = 0;
        }

        /// <summary>Moves to a time counted over all loops; fires onComplete on reaching the end.</summary>
        internal void Goto(float time) {
            if (!started) {
                started = true;
                Startup(true);
            }
            float duration = LoopDuration;
            int loop = duration > 0 ? (int) (time / duration) : 0;
            if (loops >= 0) loop = Math.Min(loop, Math.Max(loops - 1, 0));
            for (; completedLoops < loop; completedLoops++) {
                Apply(loopType == LoopType.Yoyo && completedLoops % 2 == 1 ? 0 : duration);
                if (loopType == LoopType.Incremental) Startup(false);
            }
            float local = Math.Clamp(time - loop * duration, 0, duration);
            Apply(loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - local : local);

            bool done = time >= FullDuration;
            if (done && !complete) {
                complete = true;
                onComplete?.Invoke();
            }
            complete = done;
        }

        internal static float Evaluate(Ease ease, float t) {
            switch (ease) {
            case Ease.Linear: return t;
            case Ease.InQuad: return t * t;
            case Ease.InOutCirc:
                return t < 0.5f
                    ? (1 - MathF.Sqrt(1 - 4 * t * t)) / 2
                    : (MathF.Sqrt(1 - (2 - 2 * t) * (2 - 2 * t)) + 1) / 2;
            default: return t * (2 - t);
            }
        }
    }

    /// <summary>Tweens one value; floats and 2D vectors ride in a Vector3.</summary>
    public sealed class Tweener : Tween {
        private readonly DOGetter<Vector3> getter;
        private readonly DOSetter<Vector3> setter;
        private readonly Vector3 endValue;
        private readonly float duration;
        private Vector3 start, change;

        internal Tweener(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
        }

        internal override float LoopDuration => duration;

        internal override void Startup(bool first) {
            start = getter();
            if (first) change = isRelative ? endValue : endValue - start;
        }

        internal override void Apply(float time) =>
            setter(start + change * (duration > 0 ? Evaluate(ease, time / duration) : 1));
    }

    /// <summary>
    /// A Sequence's own ease is never applied in this stub, so its children run on its raw time;
    /// DOTween eases a whole Sequence's timeline.
    /// </summary>
    public sealed class Sequence : Tween {
        private readonly List<(float at, Tween tween)> children = new List<(float, Tween)>();
        private float lastInsert, lastTime;

        internal override float LoopDuration => children.Count == 0 ? 0 : children.Max(c => c.at + c.tween.FullDuration);

        public Sequence Append(Tween tween) => Insert(LoopDuration, tween);
        public Sequence Join(Tween tween) => Insert(lastInsert, tween);

        public Sequence Insert(float atPosition, Tween tween) {
            DOTween.Active.Remove(tween);
            lastInsert = atPosition;
            children.Add((atPosition, tween));
            return this;
        }

        internal override void Startup(bool first) {
            children.ForEach(c => c.tween.Restart());
            lastTime = 0;
        }

        /// <summary>Children not reached yet wait to read their start values; going back runs them in reverse.</summary>
        internal override void Apply(float time) {
            var order = time >= lastTime ? children : Enumerable.Reverse(children).ToList();
            lastTime = time;
            foreach (var (at, tween) in order)
                if (time > at || tween.started) tween.Goto(Math.Clamp(time - at, 0, tween.FullDuration));
        }
    }

    public static class DOTween {
        private static DOTweenComponent updater;

        internal static List<Tween> Active {
            get {
                // The updater here is a plain GameObject; DOTween also marks its own to survive
                // scene loads.
                if (!updater) updater = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
                return updater.tweens;
            }
        }

        /// <summary>
        /// Init ignores all three options and only creates the updater, while DOTween applies them
        /// as defaults.
        /// </summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) {
            _ = Active;
        }

        public static Sequence Sequence() => Add(new Sequence());

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            To(() => new Vector3(getter(), 0), v => setter(v.x), new Vector3(endValue, 0), duration);

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Add(new Tweener(getter, setter, endValue, duration));

        private static T Add<T>(T tween) where T : Tween {
            Active.Add(tween);
            return tween;
        }

        /// <summary>
        /// Kill matches ids only in this stub; DOTween's Kill also matches a tween's target, which
        /// these shortcuts never set.
        /// </summary>
        public static int Kill(object id) {
            var killed = Active.Where(t => Equals(t.id, id)).ToList();
            killed.ForEach(t => {
                t.killed = true;
                Active.Remove(t);
            });
            return killed.Count;
        }

        public static bool IsTweening(object id) => Active.Any(t => Equals(t.id, id));
    }

    /// <summary>The hidden behaviour that advances the running tweens each frame.</summary>
    internal class DOTweenComponent : MonoBehaviour {
        internal readonly List<Tween> tweens = new List<Tween>();

        private void Update() {
            foreach (var tween in tweens.ToList()) {
                if (tween.killed) continue;
                tween.elapsed += tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
                tween.Goto(tween.elapsed);
                if (tween.elapsed >= tween.FullDuration) tweens.Remove(tween);
            }
        }
    }

    public static class TweenSettingsExtensions {
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween {
            t.ease = ease == Ease.Unset ? Ease.OutQuad : ease;
            return t;
        }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween {
            t.isRelative = isRelative;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween {
            t.id = id;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
            t.onComplete = action;
            return t;
        }

        public static float Duration(this Tween t, bool includeLoops = true) => includeLoops ? t.FullDuration : t.LoopDuration;
    }

    public static class ShortcutExtensions {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.position.x, x => target.position = new Vector3(x, target.position.y, target.position.z), endValue, duration);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.localPosition.y, y => target.localPosition.y = y, endValue, duration);

        /// <summary>LocalAxisAdd adds the angles to the current ones.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.To(() => target.eulerAngles, v => target.eulerAngles = v, endValue, duration)
                .SetRelative(mode == RotateMode.LocalAxisAdd);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.localScale.y, y => target.localScale.y = y, endValue, duration);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To(() => target.alpha, a => target.alpha = a, endValue, duration);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            DOTween.To(() => target.color.a, a => target.color.a = a, endValue, duration);
    }
}
