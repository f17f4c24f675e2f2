/*
 * Draws one stretched UI arrow or line between two points along a single axis, and fades it in and
 * out with tweens. The constructor arguments choose which view is used: orientation, style and
 * suffix. Init fetches the rect and image, then starts a hide. The Show methods derive the center,
 * length and flip from the two endpoints, then ShowImage fades the view in. Hide fades it out and
 * deactivates it at the end, and the hiding flag lets a later show interrupt that fade.
 */
using GameCore.Extensions;
using GameCore.Models;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.UI
{
    public class HorizontalOrVerticalArrow : GameModel
    {
        private bool horizontal;
        private bool line;
        private readonly string viewMarkerSuffix;
        private RectTransform rectTransform;
        private Image image;
        private Tweener tween;
        /// <summary>
        /// Set by Hide and cleared only by ShowImage. It lets ShowImage tell a fading-out arrow
        /// apart from a visible one.
        /// </summary>
        private bool hiding;

        public HorizontalOrVerticalArrow(bool horizontal, bool line = false, string viewMarkerSuffix = "") : base(true)
        {
            this.horizontal = horizontal;
            this.line = line;
            this.viewMarkerSuffix = viewMarkerSuffix;
        }

        protected override void Init()
        {
            base.Init();
            rectTransform = View.GetComponent<RectTransform>();
            image = View.GetComponent<Image>();
            Hide();
        }

        protected override string GetViewMarkerTag()
        {
            // For example, a horizontal arrow that is not a line, with suffix "X", resolves to the
            // tag "HorizontalArrowX".
            string line = this.line ? "Line" : "Arrow";
            string horOrVert = horizontal ? "Horizontal" : "Vertical";
            return horOrVert + line + viewMarkerSuffix;
        }

        public void ReParentView(Transform parent)
        {
            rectTransform.SetParent(parent, false);
        }

        public void ShowHorizontal(PosDef pos)
        {
            // Runs from x 0 to the resolved x at the resolved y, with positions resolved against
            // the parent's rect.
            ShowHorizontal(0, pos.Resolve(rectTransform.parent.GetComponent<RectTransform>()).x, pos.Resolve(rectTransform.parent.GetComponent<RectTransform>()).y);
        }

        public void ShowHorizontal(float x1, float x2, float y)
        {
            // Both ends are pushed outward by the overshoot. With x1 0, x2 100 and an overshoot of
            // 10, the span becomes -10 to 110, centered at 50, with length 120.
            int deltaSign = x2 > x1 ? 1 : -1;
            x2 += deltaSign * Settings.OverheadUiArrowOvershoot.x;
            x1 -= deltaSign * Settings.OverheadUiArrowOvershoot.x;
            rectTransform.anchoredPosition = new Vector2((x1 + x2) / 2, y);
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, Mathf.Abs(x2 - x1));
            // Flipping the y scale turns the arrow toward x2. The sign here is the reverse of the
            // vertical case.
            rectTransform.localScale = rectTransform.localScale.WithY(x2 > x1 ? -1 : 1);
            ShowImage();
        }

        public void ShowVertical(PosDef pos)
        {
            // Runs from y 0 to the resolved y at the resolved x.
            ShowVertical(pos.Resolve(rectTransform.parent.GetComponent<RectTransform>()).x, 0, pos.Resolve(rectTransform.parent.GetComponent<RectTransform>()).y);
        }

        public void ShowVertical(float x, float y1, float y2)
        {
            // A vertical span of 0 to 50 with an overshoot of 5 becomes -5 to 55, centered at 25
            // with length 60. The y scale is 1 because the span rises.
            int deltaSign = y2 > y1 ? 1 : -1;
            y1 -= deltaSign * Settings.OverheadUiArrowOvershoot.y;
            y2 += deltaSign * Settings.OverheadUiArrowOvershoot.y;
            rectTransform.anchoredPosition = new Vector3(x, (y2 + y1) / 2);
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, Mathf.Abs(y2 - y1));
            rectTransform.localScale = rectTransform.localScale.WithY(y2 > y1 ? 1 : -1);
            ShowImage();
        }

        private void ShowImage()
        {
            // An arrow that is already visible is only moved, so its fade-in does not restart; one
            // that is fading out fades back in.
            if (View.gameObject.activeSelf && !hiding) return;

            hiding = false;
            View.gameObject.SetActive(true);

            // Killing the previous tween stops a pending fade-out, and with it the OnComplete
            // callback that would deactivate the view partway through the fade-in.
            tween?.Kill();
            tween = image.DOFade(1, Settings.OverheadUiFadeInDuration);
        }

        public void Hide()
        {
            tween?.Kill();
            // The view is deactivated only after the fade ends; ShowImage during the fade-out
            // kills it and fades back in.
            hiding = true;
            tween = image.DOFade(0, Settings.OverheadUiFadeOutDuration).OnComplete(() => View.gameObject.SetActive(false));
        }
    }
}
