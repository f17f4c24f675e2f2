/*
 * Singleton that shows a mouse-following tooltip for registered GameObjects and manages named,
 * fixed-position tooltips cloned from the same view. Each frame Update eases the view toward the
 * cursor, pulls it back from the right edge and advances a three-state hover machine: idle, where
 * raycast hits are scanned for a registered and allowed object; hovering, where time is counted
 * until the delay passes; and shown, where the object is watched until the pointer leaves it.
 * Static Register and Allow calls go through Instance, so a Tooltip must be constructed first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Rewired;
using GameCore.Events;
using GameCore.Models;
using GameCore.Models.Audio;
using GameCore.Extensions;
using static CookGame.Scripts.Misc.IEnumerableExtensions;

namespace GameCore.UI {
    using Input = UnityEngine.Input;
    public class Tooltip : GameModel {
        public static Tooltip Instance;
        private NamedTooltip defaultTooltip;

        protected override string GetViewMarkerTag() => "Tooltip";

        public Tooltip() : base(true) {
            // The most recently constructed Tooltip becomes the target of every static call.
            Instance = this;
        }

        protected override void Init() {
            base.Init();
            View.SetActive(true);

            // Wraps this model's own view and passes false, so destroying the default tooltip
            // never destroys the Tooltip's view.
            defaultTooltip = new NamedTooltip(View, false);
            Add(defaultTooltip);
            defaultTooltip.SafeInit();
            defaultTooltip.Active = false;
            // Seeds the smoothed position with the current cursor, so the first frame does not
            // slide in from the origin.
            mousePosAcc = Input.mousePosition;

            // Retints the tooltips on every location change; a null theme leaves the colours
            // unchanged.
            this.Subscribe<LocationChangeEvent>(UpdateUIColors);
            UpdateUIColors();
        }

        private void UpdateUIColors() {
            var theme = ColorThemeExtensions.Current();
            if (theme == null) return;

            defaultTooltip.UpdateUIColors(theme);
            namedTooltips.Values.Each(x => x.UpdateUIColors(theme));
        }

        /// <summary>
        /// Tooltip content for each registered object; an entry stays until replaced.
        /// </summary>
        private Dictionary<GameObject, TooltipInfo> registeredTooltips = new Dictionary<GameObject, TooltipInfo>();
        /// <summary>
        /// An object with no entry here counts as allowed; only an explicit false suppresses its
        /// tooltip.
        /// </summary>
        private Dictionary<GameObject, bool> allowedTooltips = new Dictionary<GameObject, bool>();
        private Dictionary<string, NamedTooltip> namedTooltips = new Dictionary<string, NamedTooltip>();

        public void ShowNamed(string name, Transform parent, bool rightSide, int x, int y, string title, string text = null) {
            // A named tooltip is cloned once and then reused; rightSide sets the top-right or
            // top-left anchor and pivot only at creation, so later calls under the same name keep
            // the first side.
            if (!namedTooltips.ContainsKey(name)) {
                var clone = UnityEngine.Object.Instantiate(View, View.transform.parent);
                clone.name = name;
                // ignoreLayout stops a layout group on the shared parent from moving the clone.
                clone.AddComponent<LayoutElement>().ignoreLayout = true;
                var anchor = new Vector2(rightSide ? 1 : 0, 1);
                var ttip = clone.GetComponent<RectTransform>();
                ttip.anchorMin = anchor;
                ttip.anchorMax = anchor;
                ttip.pivot = anchor;
                var namedTooltip = new NamedTooltip(clone);

                namedTooltips[name] = namedTooltip;
                Add(namedTooltip);
                namedTooltip.SafeInit();
            }
            // Each call reactivates the tooltip, which fades it in, and then sets its position and
            // content.
            namedTooltips[name].Active = true;
            namedTooltips[name].UpdateWith(x, y, title, text);
        }

        public void HideAllNamed() {
            namedTooltips.Values.Each(x => x.Active = false);
        }

        public void HideNamed(string name) {
            if (namedTooltips.ContainsKey(name))
                namedTooltips[name].Active = false;
        }

        private void InstanceShow(TooltipInfo info) {
            defaultTooltip.UpdateWith(info);
            // Shown only while the cursor is visible, so a hidden cursor gets no tooltip even
            // after the hover delay.
            defaultTooltip.Active = Cursor.visible;
        }

        private void InstanceHide() {
            defaultTooltip.Active = false;
            // Clearing both references sends the hover machine back to idle, so the next frame
            // rescans raycast hits.
            shownFor = null;
            hoveringOver = null;
        }

        private GameObject shownFor;
        private GameObject hoveringOver;
        private float hoverStart;

        protected override void Update() {
            base.Update();
            // The Lerp factor is deltaTime × 40: at 60 fps that is about 0.67, closing two thirds
            // of the gap each frame, and below 40 fps it reaches 1 and the tooltip snaps to the
            // cursor.
            mousePosAcc = Vector3.Lerp(mousePosAcc, Input.mousePosition, Time.deltaTime * 40);
            View.transform.position = mousePosAcc + new Vector3(Settings.MouseSettings.TooltipOffset.x, Settings.MouseSettings.TooltipOffset.y);

            AdjustForScreenEdges();
            ShowUniversalTooltip();
        }

        private void AdjustForScreenEdges() {
            var rt = View.GetComponent<RectTransform>();
            // Treats the canvas as 1920 × 1080 units; r is the room left to the right of the
            // tooltip and goes negative when it overruns.
            float r = 1920.0f - (rt.anchoredPosition.x + rt.sizeDelta.x);
            float mousePosInWorkspace = 1 - Input.mousePosition.y / Screen.height;
            float mouseInWorkSpaceUnits = mousePosInWorkspace * 1080;
            float b = mouseInWorkSpaceUnits + rt.anchoredPosition.y - rt.sizeDelta.y;
            // Moves the tooltip only when it overruns the right edge: a tooltip at x 1800 that is
            // 200 wide gives r = -80 and moves 90 units left; y shifts by 10 - b, which uses the
            // cursor height converted to units from the top.
            if (r < 0) rt.anchoredPosition += new Vector2(r - 10, -b + 10);
        }

        private bool ShouldShowUniversalTooltip => !TimelineManager.IsMouseOverThis;
        private readonly List<RaycastResult> dummyResult = new List<RaycastResult>();
        private Vector3 mousePosAcc;

        private void ShowUniversalTooltip() {
            // While the pointer is over the timeline an empty list is scanned, so no new hover can
            // start, though a tooltip already showing or pending is still tracked.
            var raycastResults = ShouldShowUniversalTooltip ? Extensions.GameObjectExtensions.CurrentRaycastResults() : dummyResult;
            // Shown state: the tooltip stays until the pointer leaves its object, and no other
            // object is looked at meanwhile.
            if (shownFor != null) {
                if (!shownFor.IsMouseOverThis()) {
                    shownFor = null;
                    Hide();
                }
                return;
            }
            // Hovering state: leaving before the delay cancels without showing; staying longer
            // than TooltipDelay shows the registered info.
            if (hoveringOver != null) {
                if (!hoveringOver.IsMouseOverThis()) {
                    hoveringOver = null;
                    return;
                }
                if (Time.time - hoverStart > Settings.MouseSettings.TooltipDelay) {
                    shownFor = hoveringOver;
                    hoveringOver = null;
                    Show(registeredTooltips[shownFor]);
                }
                return;
            }
            // Idle state: the first raycast hit that is registered and allowed starts the hover
            // timer; later hits are ignored.
            foreach (var result in raycastResults) {
                var go = result.gameObject;
                if (registeredTooltips.ContainsKey(go) && (!allowedTooltips.ContainsKey(go) || allowedTooltips[go])) {
                    hoveringOver = go;
                    hoverStart = Time.time;
                    break;
                }
            }
        }

        private void Show(TooltipInfo info) => Instance.InstanceShow(info);

        public void Hide() => Instance.InstanceHide();

        public static void Allow(GameObject gameObject, bool allow) => Instance.allowedTooltips[gameObject] = allow;

        public static void Register(GameObject gameObject, string title, string text = null) {
            Instance.InstanceRegister(gameObject, new TooltipInfo(title, text));
        }

        public static void Register(GameObject gameObject, string firstText, params TooltipPair[] pairs) {
            // Passes an empty body so the tooltip shows just the title line with its icon pairs,
            // without body text or separator.
            Instance.InstanceRegister(gameObject, new TooltipInfo(firstText, "", pairs));
        }

        private void InstanceRegister(GameObject gameObject, TooltipInfo registeredTooltip) {
            registeredTooltips[gameObject] = registeredTooltip;
            // Replacing the info of the object currently shown hides the tooltip; if the pointer
            // is still over it, the new info appears after the usual hover delay.
            if (shownFor == gameObject)
                InstanceHide();
        }
    }
}
