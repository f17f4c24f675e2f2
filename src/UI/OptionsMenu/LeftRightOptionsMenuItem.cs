/*
 * Base for settings shown as a value between decrease and increase arrows; keyboard left/right
 * arrives through the screen, and mouse clicks on either arrow are handled here.
 */
using CookGame.Scripts.Misc;
using GameCore.Extensions;
using TMPro;
using UnityEngine;

namespace GameCore.UI.OptionsMenu {
    public class LeftRightOptionsMenuItem : OptionsMenuItem {
        private TextMeshProUGUI settingValueText;
        private GameObject decreaseButton;
        private GameObject increaseButton;

        public LeftRightOptionsMenuItem(GameObject view) : base(view) {
        }

        /// <summary>
        /// settingValueText is set in Init, so subclasses must call base.Init before calling this.
        /// </summary>
        protected void UpdateText(string settingValue) => settingValueText.text = settingValue;

        protected override void Init() {
            base.Init();
            // These paths must exist in the two-column line prefab, or Init fails.
            settingValueText = View.transform.Find("SettingParent/SettingValue").GetComponent<TextMeshProUGUI>();
            decreaseButton = View.transform.Find("SettingParent/DecreaseValue").gameObject;
            increaseButton = View.transform.Find("SettingParent/IncreaseValue").gameObject;
        }

        protected override void Update() {
            base.Update();
            var left_mouse = input.GetButtonDown(RewiredAction.LeftMouseButton);
            // A click counts only on the frame the left button goes down while the pointer is over
            // that arrow.
            if (decreaseButton.IsMouseOverThis() & left_mouse) ProcessLeft();
            if (increaseButton.IsMouseOverThis() & left_mouse) ProcessRight();
        }

        /// <summary>
        /// Replaces the base colouring: it gives the label and the value separate highlight colours
        /// and does not use the greyed-out colour.
        /// </summary>
        public override void Highlight(bool highlight) {
            text.color = highlight ? Settings.MainMenuSettings.HighlightColor : Settings.MainMenuSettings.DefaultColor;
            settingValueText.color = highlight ? Settings.MainMenuSettings.OptionHighlightColor : Settings.MainMenuSettings.OptionDefaultColor;
        }
    }
}
