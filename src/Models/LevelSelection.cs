/*
 * Fills the selection grid with one thumbnail per level in the progression settings and hides
 * every level past MaxLevelReached. Locked levels are kept out of keyboard navigation and refused
 * on selection. Choosing a level stores it in the blackboard and prefs, publishes its goals and
 * moves forward; becoming active clears any previously chosen level.
 */
using CookGame.Scripts.Misc;
using GameCore.Events;
using GameCore.Extensions;
using GameCore.FSM;
using GameCore.Misc;
using GameCore.Phases;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.Models
{
    public class LevelSelection : GridSelection
    {

        protected override string GetViewMarkerTag()
        {
            return "LevelSelection";
        }

        protected override void Init()
        {
            base.Init();
            GameModel.Settings.Progression.Levels.Each(InstantiateThumbnail);
            AdjustVisibilityBasedOnUnlockedLevels();
        }

        private void InstantiateThumbnail(CookGame.Scripts.Cook.LevelDef level)
        {
            // Each level gets a LevelThumbnail instance under the view, labelled with its number
            // and food names over its location's theme image; its Border is registered so grid
            // index equals level index.
            var go = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<GameObject>("LevelThumbnail"), View.transform);

            go.GetComponentInChildren<TextMeshProUGUI>().text = $"<size=150%>{MessagePhase.LevelMessageNumber(level)}</size>\n\n{MessagePhase.RequirementFoodNames(level)}";

            var border = go.transform.Find("Border").GetComponent<Image>();
            borders.Add(border);

            var bg = go.transform.Find("Background").GetComponent<RawImage>();
            bg.texture = level.Location.ColorTheme().LevelThumbnail;
        }

        protected override void OnActiveChanged()
        {
            base.OnActiveChanged();
            // Visibility is refreshed on each activation change, so levels unlocked since Init
            // appear.
            AdjustVisibilityBasedOnUnlockedLevels();
            if(Active)
            {
                GameStateBlackboard.Level = null;
                GameStateBlackboard.LevelIndex = -1;
            }
        }

        private void AdjustVisibilityBasedOnUnlockedLevels()
        {
            // Levels up to MaxLevelReached get full alpha and the rest none; with MaxLevelReached
            // 2, thumbnails 0 to 2 show.
            var lastUnlocked = PlaybackPhase.MaxLevelReached();
            for (var index = 0; index < borders.Count; index++)
            {
                var canvasGroup = borders[index].transform.parent.GetComponent<CanvasGroup>();
                var visible = index <= lastUnlocked ? 1 : 0;
                canvasGroup.alpha = visible;
            }
        }

        protected override bool HoverIndexValid()
        {
            // Keyboard navigation passes over locked levels as if they were empty cells.
            return base.HoverIndexValid() && hoverIndex <= PlaybackPhase.MaxLevelReached();
        }

        protected override void OnSelection(int index)
        {
            // Mouse hover sets hoverIndex without HoverIndexValid, so a locked level can be
            // highlighted; this check keeps it from being chosen.
            if(index > PlaybackPhase.MaxLevelReached())
                return;
            LevelSelected(index);
        }

        private void LevelSelected(int levelIndex)
        {
            // The index is stored before the level is looked up, and the goals event carries the
            // level's requirements before the transition.
            GameStateBlackboard.LevelIndex = levelIndex;
            GameStateBlackboard.Level = GameModel.Settings.Progression.Levels[GameStateBlackboard.LevelIndex];
            Prefs.LevelIndex = levelIndex;
            this.Publish(new GoalsUpdatedEvent(GameStateBlackboard.Level.Requirements));
            TransitionForward();
        }
    }
}
