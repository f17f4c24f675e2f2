/*
 * Left/right menu entry that toggles full-screen mode, stores the new state in Prefs and shows a
 * localized On/Off value.
 */
using UnityEngine;

namespace GameCore.UI.OptionsMenu {
    using GameCore.Misc;

    public class FullScreenOptionsMenuItem : LeftRightOptionsMenuItem {
        public FullScreenOptionsMenuItem(GameObject view) : base(view) {
        }

        /// <summary>
        /// Shows the current Screen.fullScreen state when the item is created; UpdateText depends
        /// on base.Init having found the value label first.
        /// </summary>
        protected override void Init() {
            base.Init();
            UpdateFullScreenText(Screen.fullScreen);
        }

        public override void ProcessLeft() {
            // Both directions call the same toggle, because a two-state setting has no direction
            // to step in.
            base.ProcessLeft();
            ChangeFullScreen();
        }

        public override void ProcessRight() {
            base.ProcessRight();
            ChangeFullScreen();
        }

        private void ChangeFullScreen() {
            var newValue = !Screen.fullScreen;
            Screen.fullScreen = newValue;
            Prefs.SetInt(FullScreenKey, newValue ? 1 : 0, true);
            UpdateFullScreenText(newValue);
        }

        private void UpdateFullScreenText(bool newValue) {
            UpdateText(Loc(newValue ? "MainMenu/On" : "MainMenu/Off"));
        }
    }
}
