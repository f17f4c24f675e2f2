/*
 * Drives one tooltip panel built from an existing view: it positions the panel, fills a title
 * line, optional icon-and-text pairs and a body text, fades the panel in or out when its active
 * state changes, and tints it from a colour theme. Init finds the child objects by path, so
 * UpdateWith and UpdateUIColors work only after Init has run. Tooltip creates these objects: one
 * wraps Tooltip's own view and the others wrap clones of that view.
 */
using DG.Tweening;

namespace GameCore.UI {
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using GameCore.Models;
    using CookGame.Scripts.Misc;

    public class NamedTooltip : GameModel {
        /// <summary>
        /// When false, Destroy leaves the view in the scene; Tooltip passes false for the tooltip
        /// that wraps its own view.
        /// </summary>
        private readonly bool destroyViewOnDestroy;
        public RectTransform rt;
        private TextMeshProUGUI textUI;
        private RawImage[] titleLineImagesUI;
        private TextMeshProUGUI[] titleLineTextsUI;
        private CanvasGroup canvasGroup;
        private Image panelUI, borderUI, lineUI;

        /// <summary>
        /// The view is activated and made fully opaque here, before Init; later visibility comes
        /// only from the canvas-group fade in OnActiveChanged.
        /// </summary>
        public NamedTooltip(GameObject view, bool destroyViewOnDestroy = true) : base(true) {
            this.destroyViewOnDestroy = destroyViewOnDestroy;
            View = view;
            View.SetActive(true);
            canvasGroup = View.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 1;
        }

        protected override void Init() {
            base.Init();
            rt = View.GetComponent<RectTransform>();
            titleLineImagesUI = View.transform.Find("TooltipTitleLine").GetComponentsInChildren<RawImage>(true);
            titleLineTextsUI = View.transform.Find("TooltipTitleLine").GetComponentsInChildren<TextMeshProUGUI>(true);
            textUI = View.transform.Find("TooltipText").GetComponent<TextMeshProUGUI>();
            panelUI = View.transform.Find("Panel").GetComponent<Image>();
            borderUI = View.transform.Find("Border").GetComponent<Image>();
            lineUI = View.transform.Find("LineParent/Line").GetComponent<Image>();
        }

        public void UpdateWith(int x, int y, string title, string text = null) {
            UpdateWith(x, y);
            UpdateWith(new TooltipInfo(title, text));
        }

        private void UpdateWith(int x, int y) {
            rt.anchoredPosition = new Vector2(x, y);
        }

        /// <summary>
        /// Text slot 0 holds the title, so pair i goes into image i and text slot i + 1; the text
        /// array needs one more entry than the image array, and pairs must not outnumber the
        /// images.
        /// </summary>
        private void UpdateWithPairs(string title, params TooltipPair[] pairs) {
            titleLineTextsUI[0].text = title;
            for (var i = 0; i < pairs.Length; i++) {
                var pair = pairs[i];
                titleLineImagesUI[i].texture = pair.Texture;
                titleLineImagesUI[i].color = pair.Tint ?? Color.white;
                titleLineTextsUI[i + 1].text = pair.Text;
            }

            // Hides every slot past the given pairs, and hides icons with no texture; with 3
            // images and 1 pair, image 0 shows only if it has a texture, text 1 shows, and images
            // 1–2 and texts 2–3 are hidden.
            for (var i = 0; i < titleLineImagesUI.Length; i++) {
                titleLineImagesUI[i].gameObject.SetActive(i < pairs.Length && titleLineImagesUI[i].texture != null);
                titleLineTextsUI[i + 1].gameObject.SetActive(i < pairs.Length);
            }
        }

        /// <summary>
        /// A null or empty body text hides both the body and the separator line, leaving a
        /// title-only tooltip.
        /// </summary>
        public void UpdateWith(TooltipInfo info) {
            textUI.text = info.Text;
            textUI.gameObject.SetActive(!info.Text.IsNullOrEmpty());
            lineUI.transform.parent.gameObject.SetActive(!info.Text.IsNullOrEmpty());
            UpdateWithPairs(info.Title, info.Pairs);
        }

        protected override void OnActiveChanged() {
            base.OnActiveChanged();
            // Stops any running fade before starting a new one, so quick show/hide toggles do not
            // leave two tweens fighting over alpha.
            canvasGroup.DOKill();
            canvasGroup.DOFade(active ? 1 : 0,
                             active ? Settings.MouseSettings.TooltipFadeInDuration : Settings.MouseSettings.TooltipFadeOutDuration);
        }

        protected override void Destroy() {
            base.Destroy();
            if (destroyViewOnDestroy)
                Object.DestroyImmediate(View.gameObject);
        }

        public void UpdateUIColors(ColorTheme theme) {
            // Blends the theme's two main colours evenly, then lightens that for the border and
            // line and darkens it for the panel; red (1,0,0) and blue (0,0,1) give a border of
            // (0.75,0.5,0.75) and a panel of (0.25,0,0.25).
            var result = Color.Lerp(theme.MainColor1, theme.MainColor2, 0.5f);

            borderUI.color = Color.Lerp(result, Color.white, 0.5f);
            lineUI.color = borderUI.color;
            panelUI.color = Color.Lerp(result, Color.black, 0.5f);
        }
    }
}
