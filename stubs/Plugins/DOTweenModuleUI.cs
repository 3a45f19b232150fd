// Stands in for DOTween's UI module shortcuts (DOTweenModuleUI) on the UI stand-ins: colour,
// fade, fill, slider value, layout sizes, and the RawImage uvRect offsets the project tweens.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
            => ShortcutExtensions.On(target, () => target.color, x => target.color = x, endValue, duration);

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => ShortcutExtensions.On(target, () => target.color, x => target.color = x, default, duration, s => new Color(s.r, s.g, s.b, endValue));

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
            => ShortcutExtensions.On(target, () => target.fillAmount, x => target.fillAmount = x, Mathf.Clamp01(endValue), duration);

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
            => ShortcutExtensions.On(target, () => target.value, x => target.value = snapping ? Mathf.Round(x) : x, endValue, duration);

        /// <summary>
        /// The snapping argument of the three LayoutElement size tweens is ignored here, whereas
        /// DOTween rounds the tweened sizes to whole numbers when it is true.
        /// </summary>
        public static Tweener DOFlexibleSize(this LayoutElement target, Vector2 endValue, float duration, bool snapping = false)
            => ShortcutExtensions.On(target, () => new Vector2(target.flexibleWidth, target.flexibleHeight),
                x => { target.flexibleWidth = x.x; target.flexibleHeight = x.y; }, endValue, duration);

        public static Tweener DOMinSize(this LayoutElement target, Vector2 endValue, float duration, bool snapping = false)
            => ShortcutExtensions.On(target, () => new Vector2(target.minWidth, target.minHeight),
                x => { target.minWidth = x.x; target.minHeight = x.y; }, endValue, duration);

        public static Tweener DOPreferredSize(this LayoutElement target, Vector2 endValue, float duration, bool snapping = false)
            => ShortcutExtensions.On(target, () => new Vector2(target.preferredWidth, target.preferredHeight),
                x => { target.preferredWidth = x.x; target.preferredHeight = x.y; }, endValue, duration);

        public static Tweener DORawImageUVX(this RawImage target, float endValue, float duration)
            => ShortcutExtensions.On(target, () => target.uvRect, x => target.uvRect = x, default, duration, s => new Rect(endValue, s.y, s.width, s.height));

        public static Tweener DORawImageUVY(this RawImage target, float endValue, float duration)
            => ShortcutExtensions.On(target, () => target.uvRect, x => target.uvRect = x, default, duration, s => new Rect(s.x, endValue, s.width, s.height));
    }
}
