/*
 * Builds the credits screen as a column of discipline/name lines followed by a BACK entry, and
 * starts the cursor on BACK.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

namespace GameCore.UI.OptionsMenu {
	public class CreditsMenu : MainMenuScreen {
		/// <summary>
		/// Only BACK is interactable here, so up and down navigation skips every credit line and
		/// always lands back on BACK.
		/// </summary>
		protected override void PopulateMenuItems() {
            CreditsMenuItemFor("MainMenu/GameDesignDevelopment", "Alex Sample");
            CreditsMenuItemFor("MainMenu/2DArt3DArtNarrativeDesign", "Jordan Example");
            CreditsMenuItemFor("MainMenu/MusicSoundEffects", "Casey Placeholder");
            CreditsMenuItemFor("MainMenu/Marketing", "Morgan Tester");
            CreditsMenuItemFor("MainMenu/Additional3DArt", "Riley Demo");
            CreditsMenuItemFor("MainMenu/AdditionalGameAndPuzzleDesign", "Taylor Mockup");
            MenuItemFor("BACK", TransitionBack);

            // BACK is the last child added, so Count - 1 places the initial highlight on it.
            menuIndex = Children.Count - 1;
		}

        private void CreditsMenuItemFor(string discipline, string person) {
            var view = Object.Instantiate(Resources.Load<GameObject>("MainMenuLineCredits"), View.transform);
            view.transform.Find("Discipline").GetComponent<TextMeshProUGUI>().text = discipline;
            // The localization key is set both as the visible text and as the term, so the label
            // shows the key until localization supplies a translation.
            view.transform.Find("Discipline").GetComponent<Localize>().Term = discipline;
            view.transform.Find("Person").GetComponent<TextMeshProUGUI>().text = person;

            AddMenuItem(new CreditsMenuItem(view.gameObject));
        }
    }
}
