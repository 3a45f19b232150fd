// Stands in for DOTween's TweenSettingsExtensions (chained settings, callbacks, sequence building)
// and TweenExtensions (control: Play, Pause, Kill, Complete, Rewind, queries). Like
// DOTween's safe mode, a null or killed tween is ignored rather than throwing.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetAutoKill<T>(this T t) where T : Tween => SetAutoKill(t, true);
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (t != null && t.active && t.parent == null) t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null) t.target = target; return t; }
        /// <summary>Tweens are not pooled here, so this changes nothing.</summary>
        public static T SetRecyclable<T>(this T t, bool recyclable = true) where T : Tween => t;

        public static T SetLink<T>(this T t, GameObject gameObject, LinkBehaviour behaviour = LinkBehaviour.KillOnDestroy) where T : Tween
        {
            if (t != null) { t.linkTarget = gameObject; t.linkBehaviour = behaviour; }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween => SetLoops(t, loops, t == null ? LoopType.Restart : t.loopType);
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || !t.active || t.startupDone) return t;
            t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            if (t.parent != null && t.loops < 0) t.loops = 1;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) { t.ease = ease; t.easeCurve = null; } return t; }
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween { if (t != null) t.easeCurve = animCurve; return t; }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t == null || !t.active || t.playedOnce) return t;
            if (t.parent != null) return t;
            t.delay = delay;
            t.delayComplete = delay <= 0;
            return t;
        }

        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            if (t != null) { t.updateType = updateType; t.independentUpdate = isIndependentUpdate; }
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onPlay = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }

        // Sequence building: Append places after everything so far, Join at the last insertion's
        // time, Insert at a given time; intervals stretch the timeline.
        public static Sequence Append(this Sequence s, Tween t) => s?.InsertTween(s.duration, t);
        public static Sequence Join(this Sequence s, Tween t) => s?.InsertTween(s.lastInsert, t);
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s?.InsertTween(atPosition, t);
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s?.InsertCallbackAt(s.duration, callback);
        public static Sequence JoinCallback(this Sequence s, TweenCallback callback) => s?.InsertCallbackAt(s.lastInsert, callback);
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) => s?.InsertCallbackAt(atPosition, callback);

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s == null) return null;
            s.lastInsert = s.duration;
            s.duration += interval;
            return s;
        }
    }

    public static class TweenExtensions
    {
        static bool Alive(Tween t) => t != null && t.active;

        public static bool IsActive(this Tween t) => Alive(t);
        public static bool IsPlaying(this Tween t) => Alive(t) && t.isPlaying;

        public static T Play<T>(this T t) where T : Tween
        {
            if (!Alive(t) || t.parent != null || t.isPlaying) return t;
            Run(t);
            return t;
        }

        /// <summary>Rewinds and plays forwards from the start.</summary>
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (!Alive(t) || t.parent != null) return;
            t.Rewind(includeDelay);
            t.isBackwards = false;
            Run(t);
        }

        static void Run(Tween t)
        {
            if (t.parent != null || t.isPlaying || t.isComplete) return;
            t.isPlaying = true;
            if (t.playedOnce && t.delayComplete) Tween.Call(t.onPlay);
        }

        public static void PlayBackwards(this Tween t)
        {
            if (!Alive(t)) return;
            if (!t.isBackwards)
            {
                // Backwards, completion is the start: a tween away from it (a zero-length one that
                // completed forwards too) has it still ahead.
                bool awayFromStart = t.fullPosition > 0 || t.isComplete;
                t.isBackwards = true;
                t.isComplete = !awayFromStart;
            }
            Run(t);
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (!Alive(t) || t.parent != null || !t.isPlaying) return t;
            t.isPlaying = false;
            return t;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (!Alive(t)) return;
            if (complete) t.Complete(true);
            t.Kill();
        }

        public static void Complete(this Tween t) => Complete(t, false);
        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (Alive(t)) t.Complete(withCallbacks);
        }

        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (!Alive(t)) return;
            t.isPlaying = false;
            if (includeDelay) { t.elapsedDelay = 0; t.delayComplete = t.delay <= 0; }
            if (t.startupDone) t.Goto(0, false, false);
            t.isComplete = false;
            if (t is Sequence s) s.ResetShown();
        }
    }
}
