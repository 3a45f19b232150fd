// Stands in for DOTween's shortcut extensions on engine types (ShortcutExtensions and the
// RectTransform part of DOTweenModuleUI): each builds a tweener whose target is the component,
// reading the start value when the tween starts.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static Tweener On<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T> endFromStart = null)
        {
            var t = DOTween.Make(getter, setter, endValue, duration);
            t.target = target;
            t.endFromStart = endFromStart;
            return t;
        }

        /// <summary>A 0..1 linear tween driving a custom effect (shake, punch, axis rotation).</summary>
        internal static Tweener Effect(object target, float duration, Action start, Action<float> apply)
        {
            float p = 0;
            var t = DOTween.Make(() => p, x => { p = x; apply(x); }, 1f, duration);
            t.target = target;
            t.ease = Ease.Linear;
            t.startupHook = start;
            return t;
        }

        static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        static Vector3 SetAxis(Vector3 v, int axis, float value)
        {
            if (axis == 0) v.x = value; else if (axis == 1) v.y = value; else v.z = value;
            return v;
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        /// <summary>
        /// The snapping argument is ignored here and in every other shortcut in this class that
        /// takes it, whereas DOTween rounds the tweened values to whole numbers when snapping is
        /// true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => On(target, () => target.position, x => target.position = x, endValue, duration);
        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) => MoveAxis(target, 0, endValue, duration);
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) => MoveAxis(target, 1, endValue, duration);
        public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false) => MoveAxis(target, 2, endValue, duration);
        static Tweener MoveAxis(Transform target, int axis, float endValue, float duration)
            => On(target, () => target.position, x => target.position = SetAxis(target.position, axis, Axis(x, axis)), default, duration, s => SetAxis(s, axis, endValue));

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => On(target, () => target.localPosition, x => target.localPosition = x, endValue, duration);
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) => LocalMoveAxis(target, 0, endValue, duration);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) => LocalMoveAxis(target, 1, endValue, duration);
        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false) => LocalMoveAxis(target, 2, endValue, duration);
        static Tweener LocalMoveAxis(Transform target, int axis, float endValue, float duration)
            => On(target, () => target.localPosition, x => target.localPosition = SetAxis(target.localPosition, axis, Axis(x, axis)), default, duration, s => SetAxis(s, axis, endValue));

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => On(target, () => target.localScale, x => target.localScale = x, endValue, duration);
        public static Tweener DOScale(this Transform target, float endValue, float duration) => DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScaleX(this Transform target, float endValue, float duration) => ScaleAxis(target, 0, endValue, duration);
        public static Tweener DOScaleY(this Transform target, float endValue, float duration) => ScaleAxis(target, 1, endValue, duration);
        public static Tweener DOScaleZ(this Transform target, float endValue, float duration) => ScaleAxis(target, 2, endValue, duration);
        static Tweener ScaleAxis(Transform target, int axis, float endValue, float duration)
            => On(target, () => target.localScale, x => target.localScale = SetAxis(target.localScale, axis, Axis(x, axis)), default, duration, s => SetAxis(s, axis, endValue));

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, false, endValue, duration, mode);
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, true, endValue, duration, mode);

        /// <summary>Euler rotation: Fast takes the short way round, FastBeyond360 turns the full
        /// difference, LocalAxisAdd turns by endValue about the local axes from where it starts.</summary>
        static Tweener Rotate(Transform target, bool local, Vector3 endValue, float duration, RotateMode mode)
        {
            Quaternion startRot = Quaternion.identity;
            Vector3 startEuler = Vector3.zero, turn = Vector3.zero;
            return Effect(target, duration, () =>
            {
                startRot = local ? target.localRotation : target.rotation;
                startEuler = local ? target.localEulerAngles : target.eulerAngles;
                turn = endValue;
                if (mode == RotateMode.FastBeyond360) turn = endValue - startEuler;
                if (mode == RotateMode.Fast) turn = new Vector3(Short(endValue.x - startEuler.x), Short(endValue.y - startEuler.y), Short(endValue.z - startEuler.z));
            }, p =>
            {
                Quaternion r = mode == RotateMode.LocalAxisAdd ? startRot * Quaternion.Euler(turn * p) : Quaternion.Euler(startEuler + turn * p);
                if (local) target.localRotation = r; else target.rotation = r;
            }).SetEase(Ease.Unset);
        }

        static float Short(float d) => ((d % 360f) + 540f) % 360f - 180f;

        /// <summary>Punches the scale towards start + punch and springs back, ending at the start.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Vector3 start = Vector3.one;
            // Here elasticity only scales the sine's frequency (from 0.5 to 1 times), whereas
            // DOTween's elasticity sets how far each bounce swings past the start, opposite the
            // punch.
            return Effect(target, duration, () => start = target.localScale, p =>
                target.localScale = start + punch * ((1f - p) * Mathf.Sin(p * Mathf.PI * Math.Max(1, vibrato) * (0.5f + 0.5f * Mathf.Clamp01(elasticity)))));
        }

        /// <summary>Shakes the local position by up to strength, vibrato times, fading out, ending at the start.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = Vector3.zero;
            var rnd = new System.Random();
            int step = -1;
            Vector3 offset = Vector3.zero;
            // randomness and snapping are ignored here, and each vibrato step picks any angle in
            // the x-y plane, whereas DOTween uses randomness to limit how much each new shake
            // direction varies.
            return Effect(target, duration, () => start = target.localPosition, p =>
            {
                int s = (int)(p * Math.Max(1, vibrato));
                if (p >= 1f) { target.localPosition = start; return; }
                if (s != step)
                {
                    step = s;
                    float a = (float)(rnd.NextDouble() * Math.PI * 2);
                    offset = new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0) * strength * (fadeOut ? 1f - p : 1f);
                }
                target.localPosition = start + offset;
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => On(target, () => target.alpha, x => target.alpha = x, endValue, duration);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => On(target, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration);
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => On(target, () => target.anchoredPosition, x => target.anchoredPosition = new Vector2(x.x, target.anchoredPosition.y), default, duration, s => new Vector2(endValue, s.y));
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => On(target, () => target.anchoredPosition, x => target.anchoredPosition = new Vector2(target.anchoredPosition.x, x.y), default, duration, s => new Vector2(s.x, endValue));
        public static Tweener DOAnchorPosZ(this RectTransform target, float endValue, float duration, bool snapping = false)
            => On(target, () => target.anchoredPosition3D, x => target.anchoredPosition3D = SetAxis(target.anchoredPosition3D, 2, x.z), default, duration, s => SetAxis(s, 2, endValue));
        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration, bool snapping = false)
            => On(target, () => target.anchoredPosition3D, x => target.anchoredPosition3D = x, endValue, duration);
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => On(target, () => target.sizeDelta, x => target.sizeDelta = x, endValue, duration);
    }
}
