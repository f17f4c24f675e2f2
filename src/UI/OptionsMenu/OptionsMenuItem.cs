/*
 * Base menu line: it holds the label, whether navigation may stop on it, and the action run when
 * it is selected. Mouse movement over an item makes its screen highlight it, and a left click runs
 * its action. Left and right do nothing unless a subclass overrides them.
 */
using System;
using CookGame.Scripts.Misc;
using GameCore.Extensions;
using GameCore.Models;
using TMPro;
using UnityEngine;

namespace GameCore.UI.OptionsMenu {
    public class OptionsMenuItem : GameModel {
        protected const string FullScreenKey = "nn_resolutionHeight";

        public const string MusicVolumeKey = "nn_musicVolume";
        public const string SoundsVolumeKey = "nn_soundsVolume";
        public const string KeyboardLayoutKey = "nn_keyboardLayout";
        public const string VSyncCountKey = "nn_vsyncCount";

        /// <summary>
        /// False makes MenuUpOrDown skip this item, blocks mouse selection and clicks, and gives
        /// the label the greyed-out colour when it is not highlighted.
        /// </summary>
        public bool Interactable { get; set; }

        private readonly Action selectAction;
        protected TextMeshProUGUI text;

        public OptionsMenuItem(GameObject view, bool interactable = true, Action selectAction = null) : base(true) {
            Interactable = interactable;
            View = view;
            this.selectAction = selectAction;
        }

        protected override void Init() {
            base.Init();
            // Takes the first TextMeshProUGUI in the view's children as the label that gets
            // coloured; two-column lines rely on the label coming before the value.
            text = View.GetComponentInChildren<TextMeshProUGUI>();
        }

        /// <summary>
        /// Mouse movement over an item selects it for highlighting, and a click over it activates
        /// it; non-interactable items ignore both. The select keys go through the screen's
        /// MenuSelect, which activates the highlighted item.
        /// </summary>
        protected override void Update() {
            base.Update();
            // Assumes the parent is a MainMenuScreen; an item added to any other model fails this
            // cast.
            var parent = (MainMenuScreen) Parent;
            if (input.GetAxis2D(RewiredAction.MoveHorizontal, RewiredAction.MoveVertical).magnitude > 0 && IsMouseOverMe() && Interactable)
                parent.Select(this);
            if (input.GetButtonDown(RewiredAction.LeftMouseButton) && IsMouseOverMe() && Interactable)
                ProcessSelect();
        }

        private bool IsMouseOverMe() => View.gameObject.IsMouseOverThis();

        public void ProcessSelect() {
            // Items without an action, such as settings lines, do nothing when selected.
            selectAction?.Invoke();
        }

        public void UpdateLabel(string label) {
            MainMenuScreen.UpdateLabelForMenuItem(label, View);
        }

        public virtual void ProcessLeft() {
        }

        public virtual void ProcessRight() {
        }

        protected void SetLabelColor(TextMeshProUGUI text, bool highlight) {
            // Highlight wins over everything; otherwise interactable items get the default colour
            // and the rest get the greyed-out colour.
            text.color = highlight ? Settings.MainMenuSettings.HighlightColor : Interactable ? Settings.MainMenuSettings.DefaultColor : Settings.MainMenuSettings.NonInteractableColor;
        }

        public virtual void Highlight(bool highlight) {
            SetLabelColor(text, highlight);
        }
    }
}
