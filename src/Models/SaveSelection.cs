/*
 * Grid of nine slots: slots 0 to 7 are save files shown as "Save 1" to "Save 8" with their last
 * write time, and the last slot goes back to level selection. Activating the grid clears the
 * chosen save index and refreshes the texts so the timestamps match the files on disk. Choosing a
 * save slot stores its index in GameStateBlackboard and Prefs before moving forward. Border
 * colours mark the hovered slot and slots with no save file.
 */
using System.Globalization;
using System.IO;
using CookGame.Scripts.Misc;
using GameCore.Events;
using GameCore.FSM;
using GameCore.Misc;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GameCore.Models
{
    public class SaveSelection : GridSelection
    {
        private const int MAX_SAVE_COUNT = 9;

        protected override string GetViewMarkerTag() => "SaveSelection";

        protected override void Init()
        {
            base.Init();
            for (int i = 0; i < MAX_SAVE_COUNT; i++)
                InstantiateThumbnail(i);
        }

        protected override void OnActiveChanged()
        {
            base.OnActiveChanged();
            if (Active)
            {
                // -1 means no save chosen until OnSelection sets one.
                GameStateBlackboard.SaveIndex = -1;
                PopulateTexts();
            }
        }

        private void PopulateTexts() => borders.EachWithIndex(PopulateText);

        private void PopulateText(Image border, int saveIndex)
        {
            var text = border.transform.parent.GetComponentInChildren<TextMeshProUGUI>();
            // Indices 0 to MAX_SAVE_COUNT - 2 are saves; the final index gets the back label
            // instead.
            if (saveIndex < MAX_SAVE_COUNT - 1)
                text.text = $"Save {saveIndex+1}<size=80%><color=#A5A5A5><line-height=80%>\n\n</line-height>{SaveTimestamp(saveIndex)}</color></size>";
            else
                text.text = "<size=85%>BACK TO\nLEVEL SELECTION</size>";
        }

        private void InstantiateThumbnail(int saveIndex)
        {
            var ui = Object.Instantiate(Resources.Load<GameObject>("SaveThumbnail"), View.transform);
            borders.Add(ui.transform.Find("Border").GetComponent<Image>());
        }

        protected override void OnSelection(int index)
        {
            if (index == MAX_SAVE_COUNT - 1)
                TransitionBack();
            else
            {
                GameStateBlackboard.SaveIndex = index;
                Prefs.SaveIndex = index;
                TransitionForward();
            }
        }

        /// <summary>
        /// A hovered slot always gets the active colour; otherwise an existing save or the back
        /// slot gets the default colour, and an empty save slot such as index 3 with no file gets
        /// the missing colour.
        /// </summary>
        protected override Color BorderColor(int i) =>
            i == hoverIndex
                ? Settings.LevelAndSaveSelectionSettings.SaveActiveBorderColor
                : (AnySaveExists(i) || i == MAX_SAVE_COUNT - 1
                    ? Settings.LevelAndSaveSelectionSettings.SaveDefaultBorderColor
                    : Settings.LevelAndSaveSelectionSettings.SaveMissingBorderColor);

        /// <summary>
        /// A save counts if either the current or the legacy progression name has a file for this
        /// slot.
        /// </summary>
        private bool AnySaveExists(int i) =>
            SaveExists(i) || SaveExistsLegacy(i);

        private static bool SaveExistsLegacy(int i) =>
            File.Exists(SaveFileDetails.SaveFileName(i, Settings.Instance.Progression.LegacyName));

        private static bool SaveExists(int i) =>
            File.Exists(SaveFileDetails.SaveFileName(i, Settings.Instance.Progression.name));

        private string SaveTimestamp(int i)
        {
            // The two dashes fill the same two lines that a date and a time use.
            if (!AnySaveExists(i))
                return "-\n-";

            // The current file wins when both exist.
            var fileName = SaveExists(i)
                ? SaveFileDetails.SaveFileName(i)
                : SaveFileDetails.SaveFileNameLegacy(i);

            // The en-US culture fixes month names and the AM/PM marker whatever the machine
            // locale.
            return File
                .GetLastWriteTime(fileName)
                .ToString("dd MMM yyyy\nhh:mm tt", CultureInfo.CreateSpecificCulture("en-US"));
        }
    }
}
