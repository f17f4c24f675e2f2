/*
 * Non-interactable menu line whose highlight does nothing, so menu navigation passes over it and
 * its colours stay unchanged.
 */
using UnityEngine;

namespace GameCore.UI.OptionsMenu {
    public class CreditsMenuItem : OptionsMenuItem {
        public CreditsMenuItem(GameObject view) : base(view, false) {
        }

        public override void Highlight(bool highlight) {
        }
    }
}
