// Stand-in for DOTween's shortcut extensions (DG.Tweening modules): the DO* tweens src/ starts on components.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false) => Tween.KillTarget(target, complete);

        /// <summary>
        /// snapping is ignored here, whereas DOTween rounds the tweened values to whole numbers
        /// when it is true.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.position, v => target.position = v, endValue, duration,
                (a, b, t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t));

        internal static float Lerp(float a, float b, float t) => a + (b - a) * t;
    }

    public static class DOTweenModuleAudio
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this AudioSource target, float endValue, float duration)
            => new TweenerCore<float, float, FloatOptions>(target, () => target.volume, v => target.volume = v, endValue, duration, ShortcutExtensions.Lerp);
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
            => new TweenerCore<float, float, FloatOptions>(target, () => target.alpha, v => target.alpha = v, endValue, duration, ShortcutExtensions.Lerp);

        /// <summary>Tweens only the alpha of the image's colour.</summary>
        public static TweenerCore<float, float, FloatOptions> DOFade(this Image target, float endValue, float duration)
            => new TweenerCore<float, float, FloatOptions>(target, () => target.color.a,
                v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration, ShortcutExtensions.Lerp);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this RawImage target, Color endValue, float duration)
            => new TweenerCore<Color, Color, ColorOptions>(target, () => target.color, v => target.color = v, endValue, duration,
                (a, b, t) => new Color(ShortcutExtensions.Lerp(a.r, b.r, t), ShortcutExtensions.Lerp(a.g, b.g, t),
                    ShortcutExtensions.Lerp(a.b, b.b, t), ShortcutExtensions.Lerp(a.a, b.a, t)));

        /// <summary>Tweens only the y of the anchored position.</summary>
        public static TweenerCore<float, float, FloatOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => new TweenerCore<float, float, FloatOptions>(target, () => target.anchoredPosition.y,
                v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v), endValue, duration, ShortcutExtensions.Lerp);
    }
}
