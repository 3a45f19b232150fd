// Stands in for DOTween (DG.Tweening): tweens, sequences and the loop that updates them. Tweens
// move their values over the host's frames (UnityEngine.EngineLoop.AfterUpdate) by their ease,
// honour delay, loops, time scale and unscaled update, and call OnStart, OnPlay, OnUpdate,
// OnStepComplete, OnComplete and OnKill in DOTween's order. Callback exceptions are logged and
// a tween whose setter throws or whose target is destroyed is killed, as DOTween's safe mode does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InSine, OutSine, InQuad, OutQuad, InOutQuad, OutBack }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum UpdateType { Normal, Late, Fixed, Manual }
    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }
    public enum LinkBehaviour { KillOnDisable, KillOnDestroy }

    public abstract class Tween
    {
        public object target;
        public TweenCallback onPlay, onUpdate, onStepComplete, onComplete, onKill;
        internal TweenCallback onStart;
        internal float duration, delay, elapsedDelay, fullPosition;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.Unset;
        internal AnimationCurve easeCurve;
        internal bool autoKill = true, independentUpdate, isBackwards, active = true, isPlaying = true,
            isComplete, startupDone, playedOnce, delayComplete = true;
        internal UpdateType updateType;
        internal Sequence parent;
        internal GameObject linkTarget;
        internal LinkBehaviour linkBehaviour;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;
        internal virtual Ease DefaultEase => Ease.OutQuad;
        internal abstract void Startup();
        /// <summary>Shows the state at full time `to` (loops included), coming from full time `from`.</summary>
        internal abstract void Render(float from, float to, bool callbacks);

        /// <summary>Loop index and position inside it for a full time.</summary>
        internal void Split(float t, out int loop, out float pos)
        {
            if (duration <= 0) { loop = loops > 0 ? loops - 1 : 0; pos = 0; return; }
            if (loops >= 0 && t >= FullDuration) { loop = loops - 1; pos = duration; return; }
            loop = (int)Math.Floor(t / duration);
            pos = t - loop * duration;
        }

        /// <summary>Eased 0..1 progress for a position in a loop (Yoyo runs odd loops backwards).</summary>
        internal float Progress(int loop, float pos)
        {
            float p = duration > 0 ? pos / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1f - p;
            return easeCurve != null ? easeCurve.Evaluate(p) : EaseCurves.Evaluate(ease == Ease.Unset ? DefaultEase : ease, p);
        }

        int StepsAt(float t) => loops >= 0 && t >= FullDuration ? loops : duration > 0 ? (int)Math.Floor(t / duration) : 0;

        /// <summary>Moves to a full time and fires this tween's callbacks; callbacks also gates the nested ones of a sequence.</summary>
        internal void Goto(float to, bool fromUpdate, bool callbacks)
        {
            to = Math.Max(0f, Math.Min(to, FullDuration));
            if (!startupDone) { startupDone = true; Startup(); }
            if (fromUpdate && !playedOnce)
            {
                playedOnce = true;
                Call(onStart); if (!active) return;
                Call(onPlay); if (!active) return;
            }
            float from = fullPosition;
            fullPosition = to;
            try { Render(from, to, callbacks); }
            catch (Exception e) { Debug.LogWarning("DOTween: tween killed, its target threw: " + e.Message); Kill(); return; }
            if (!active) return;
            bool own = callbacks;   // a jump without callbacks (Complete(false), Rewind, a sequence's) stays silent
            bool wasComplete = isComplete;
            // Played backwards, a tween completes on reaching its start.
            isComplete = isBackwards ? to <= 0 : loops >= 0 && to >= FullDuration;
            if (!own) return;
            Call(onUpdate);
            if (fromUpdate)
                for (int i = Math.Abs(StepsAt(to) - StepsAt(from)); i > 0 && active; i--) Call(onStepComplete);
            if (isComplete && !wasComplete && active) Call(onComplete);
        }

        internal void Complete(bool withCallbacks)
        {
            if (!active || loops < 0) return;
            delayComplete = true;
            isBackwards = false;   // its end is ahead going forwards, so PlayBackwards plays it back again
            Goto(FullDuration, false, withCallbacks);
            isPlaying = false;
            if (active && autoKill && parent == null) Kill();
        }

        internal void Kill()
        {
            if (!active) return;
            active = false;
            isPlaying = false;
            Call(onKill);
            OnKilled();
        }

        internal virtual void OnKilled() { }

        internal static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogWarning("DOTween: a tween callback threw: " + e); }
        }

        internal bool TargetDestroyed => target is UnityEngine.Object o && o == null;
    }

    public abstract class Tweener : Tween
    {
        public abstract Tweener ChangeStartValue(object newStartValue, float newDuration = -1);
    }

    /// <summary>A tweener of one value type: start (read at startup), end, and the type's maths.</summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        internal T startValue, endValue;
        internal Func<T, T> endFromStart;   // axis shortcuts: the end keeps the start's other axes
        internal Action startupHook;        // effect shortcuts read their start state here
        bool startSet;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration)
        {
            this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration;
            lerp = (Func<T, T, float, T>)TweenMath.Lerps[typeof(T)];
            TweenManager.Add(this);
        }

        internal override void Startup()
        {
            startupHook?.Invoke();
            if (!startSet) startValue = getter();
            if (endFromStart != null) endValue = endFromStart(startValue);
        }

        internal override void Render(float from, float to, bool callbacks)
        {
            Split(to, out int loop, out float pos);
            // Incremental loops carry on from where the previous loop ended (the lerps are linear).
            setter(lerp(startValue, endValue, Progress(loop, pos) + (loopType == LoopType.Incremental ? loop : 0)));
        }

        public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1)
        {
            startValue = (T)newStartValue;
            startSet = true;
            if (newDuration > 0) duration = newDuration;
            return this;
        }
    }

    /// <summary>A timeline of tweens, intervals and callbacks that plays as one tween.</summary>
    public sealed class Sequence : Tween
    {
        internal sealed class Item { public float at; public Tween tween; public TweenCallback callback; public int order; }
        internal readonly List<Item> items = new List<Item>();
        internal float lastInsert;
        float shown = -1f;   // sequence time shown now; -1 before the start, so callbacks at 0 fire

        internal Sequence() { TweenManager.Add(this); }
        internal override Ease DefaultEase => Ease.Linear;

        internal Sequence InsertTween(float at, Tween t)
        {
            if (t == null || t.parent != null || !t.active) return this;
            at += t.delay;
            t.parent = this;
            t.isPlaying = false;
            t.autoKill = false;
            t.delay = t.elapsedDelay = 0;
            t.delayComplete = true;
            if (t.loops < 0) t.loops = 1;
            items.Add(new Item { at = at, tween = t, order = items.Count });
            lastInsert = at;
            duration = Math.Max(duration, at + t.FullDuration);
            return this;
        }

        internal Sequence InsertCallbackAt(float at, TweenCallback cb)
        {
            items.Add(new Item { at = at, callback = cb, order = items.Count });
            lastInsert = at;
            duration = Math.Max(duration, at);
            return this;
        }

        internal override void Startup()
        {
            items.Sort((a, b) => a.at != b.at ? a.at.CompareTo(b.at) : a.order.CompareTo(b.order));
        }

        float SeqTime(int loop, float pos) => Progress(loop, pos) * duration;

        internal override void Render(float from, float to, bool callbacks)
        {
            Split(from, out int lf, out float pf);
            Split(to, out int lt, out float pt);
            if (lt == lf) { Move(SeqTime(lt, pt), callbacks); return; }
            bool restart = loopType != LoopType.Yoyo;
            if (lt > lf)
            {
                Move(SeqTime(lf, duration), callbacks);
                for (int k = lf + 1; k <= lt && active; k++)
                {
                    if (restart) { Move(-1f, false); }
                    Move(SeqTime(k, k == lt ? pt : duration), callbacks);
                }
            }
            else
            {
                Move(SeqTime(lf, 0), callbacks);
                for (int k = lf - 1; k >= lt && active; k--)
                {
                    if (restart) { Move(duration, false); }
                    Move(SeqTime(k, k == lt ? pt : 0), callbacks);
                }
            }
        }

        /// <summary>Moves every nested tween and passes every callback between the shown time and `to`.</summary>
        void Move(float to, bool callbacks)
        {
            float from = shown;
            shown = to;
            if (to >= from)
            {
                for (int i = 0; i < items.Count && active; i++)
                {
                    var it = items[i];
                    if (it.callback != null) { if (callbacks && from < it.at && it.at <= to) Call(it.callback); continue; }
                    float end = it.at + it.tween.FullDuration;
                    if (it.tween.active && to >= it.at && from < end)
                        it.tween.Goto(Math.Min(to - it.at, it.tween.FullDuration), callbacks, callbacks);
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0 && active; i--)
                {
                    var it = items[i];
                    if (it.callback != null) { if (callbacks && to < it.at && it.at <= from) Call(it.callback); continue; }
                    float end = it.at + it.tween.FullDuration;
                    if (it.tween.active && to < end && from > it.at)
                        it.tween.Goto(Math.Max(to - it.at, 0f), callbacks, callbacks);
                }
            }
        }

        internal override void OnKilled()
        {
            foreach (var it in items)
                if (it.tween != null) { it.tween.active = false; it.tween.isPlaying = false; }
        }

        internal void ResetShown() => shown = -1f;
    }

    /// <summary>The ease curves the project names, on 0..1.</summary>
    internal static class EaseCurves
    {
        const float Back = 1.70158f;
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.OutBack: { float u = t - 1f; return u * u * ((Back + 1f) * u + Back) + 1f; }
                default: return t * (2f - t);   // OutQuad, DOTween's default
            }
        }
    }

    /// <summary>Runs the playing top-level tweens once a frame, after the MonoBehaviour Updates.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        internal static void Add(Tween t)
        {
            if (!hooked) { hooked = true; EngineLoop.AfterUpdate += Update; }
            tweens.Add(t);
        }

        internal static IEnumerable<Tween> Active()
        {
            foreach (var t in tweens.ToArray())
                if (t.active && t.parent == null) yield return t;
        }

        static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null) continue;
                if (t.linkTarget is { } go && (go == null || t.linkBehaviour == LinkBehaviour.KillOnDisable && !go.activeInHierarchy)
                    || t.TargetDestroyed) { t.Kill(); continue; }
                // Manual tweens are never advanced in this stub, which has no
                // DOTween.ManualUpdate, whereas DOTween moves them only when ManualUpdate is
                // called.
                if (!t.isPlaying || t.updateType == UpdateType.Manual) continue;
                // Late and Fixed tweens also move here, once a frame by the frame's delta, whereas
                // DOTween advances them in LateUpdate and in FixedUpdate (by the fixed delta).
                float dt = t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
                if (!t.delayComplete)
                {
                    t.elapsedDelay += dt;
                    if (t.elapsedDelay < t.delay) continue;
                    dt = t.elapsedDelay - t.delay;
                    t.delayComplete = true;
                }
                t.Goto(t.fullPosition + (t.isBackwards ? -dt : dt), true, true);
                if (!t.active) continue;
                if (t.isComplete)
                {
                    t.isPlaying = false;
                    if (!t.isBackwards && t.autoKill) t.Kill();
                }
            }
            tweens.RemoveAll(t => !t.active || t.parent != null);
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();

        /// <summary>Kills the top-level tweens whose target is the given object (completing them first if asked).</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in TweenManager.Active())
            {
                // Only each tween's target is compared here, whereas DOTween also matches an id
                // given through SetId, which this stub does not offer.
                if (!Equals(t.target, targetOrId)) continue;
                if (complete) t.Complete(true);
                t.Kill();
                n++;
            }
            return n;
        }

        internal static TweenerCore<T> Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration)
            => new TweenerCore<T>(getter, setter, endValue, duration);

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) => Make(getter, setter, endValue, duration);
        public static Tweener To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration) => Make(getter, setter, endValue, duration);
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) => Make(getter, setter, endValue, duration);
        public static Tweener To(DOGetter<Vector4> getter, DOSetter<Vector4> setter, Vector4 endValue, float duration) => Make(getter, setter, endValue, duration);

        /// <summary>A virtual tween: calls setter with a float going from startValue to endValue.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float v = startValue;
            return Make(() => v, x => { v = x; setter(x); }, endValue, duration);
        }
    }

    /// <summary>Unclamped linear interpolation for the value types tweens move.</summary>
    internal static class TweenMath
    {
        internal static readonly Dictionary<Type, Delegate> Lerps = new Dictionary<Type, Delegate>
        {
            [typeof(float)] = new Func<float, float, float, float>((a, b, t) => a + (b - a) * t),
            [typeof(long)] = new Func<long, long, float, long>((a, b, t) => (long)Math.Round(a + (b - (double)a) * t)),
            [typeof(Vector2)] = new Func<Vector2, Vector2, float, Vector2>((a, b, t) => a + (b - a) * t),
            [typeof(Vector3)] = new Func<Vector3, Vector3, float, Vector3>((a, b, t) => a + (b - a) * t),
            [typeof(Vector4)] = new Func<Vector4, Vector4, float, Vector4>((a, b, t) => a + (b - a) * t),
            [typeof(Color)] = new Func<Color, Color, float, Color>((a, b, t) => a + (b - a) * t),
            [typeof(Rect)] = new Func<Rect, Rect, float, Rect>((a, b, t) =>
                new Rect(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.width + (b.width - a.width) * t, a.height + (b.height - a.height) * t)),
        };
    }
}
