/*
 * Top-level menu offering continue or new game, level select, options, credits and exit; named
 * transitions lead to the other screens.
 */
using GameCore.Misc;

namespace GameCore.UI.OptionsMenu {
	public class LandingMenu : MainMenuScreen {
		public const string CONTINUE_TRANSITION = "continue";
		public const string OPTIONS_TRANSITION = "options";
		public const string CREDITS_TRANSITION = "credits";

		OptionsMenuItem continueNewGameItem;
		OptionsMenuItem levelSelectItem;

		protected override void PopulateMenuItems() {
			continueNewGameItem = MenuItemFor(LabelForContinueNewGame(), () => Transition(CONTINUE_TRANSITION));
			// Level select stays greyed out and is skipped by navigation until Prefs.LevelIndex is
			// at least 0.
			levelSelectItem = MenuItemFor("LEVEL SELECT", TransitionForward, Prefs.LevelIndex >= 0);
			MenuItemFor("OPTIONS", () => Transition(OPTIONS_TRANSITION));
			MenuItemFor("CREDITS", () => Transition(CREDITS_TRANSITION));
			MenuItemFor("EXIT GAME", UnityEngine.Application.Quit);
		}

		static string LabelForContinueNewGame() {
			return Prefs.LevelIndex >= 0 ? "CONTINUE" : "NEW GAME";
		}

		/// <summary>
		/// Runs whenever the screen is shown or hidden, so the continue label and level select lock
		/// follow the saved progress each time.
		/// </summary>
		protected override void OnActiveChanged() {
			base.OnActiveChanged();
			continueNewGameItem.UpdateLabel(LabelForContinueNewGame());
			levelSelectItem.Interactable = Prefs.LevelIndex >= 0;
		}
	}
}
