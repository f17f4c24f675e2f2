/*
 * Runs a scripted, level-by-level tutorial on top of the Rewired-based game input by letting
 * button reads through only when the current tutorial step allows them. Init builds one
 * TutorialSection per tutorial level. Each section is a sequence of steps whose checks read game
 * state, cursor and bot positions, with hooks that show or hide UI, tooltips and floor indicators.
 * Every button query first runs EnsureChecks once per frame, which advances the current section
 * and caches its allowed and blocked actions; InputValid then filters the base reading against
 * them. Game state and goal events keep the flags and the current section in line with the loaded
 * level, and a TutorialObjectives view shows progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Commands;
using GameCore.Core;
using GameCore.Events;
using GameCore.FSM;
using GameCore.Models;
using GameCore.Models.ControlsUI;
using GameCore.Phases;
using GameCore.Phases.Undo;
using GameCore.UI;
using GameCore.Extensions;
using UnityEngine;

namespace GameCore.Input
{
    public class NewTRGI : RewiredGameInput
    {
        /// <summary>
        /// Index into Sections of the section being played. It starts at 0, becomes -1 when the
        /// loaded level has no section (a FindIndex miss), and reaches Sections.Count once the last
        /// section finishes; EnsureChecks lifts all input limits for both out-of-range values.
        /// </summary>
        private int sectionIndex;
        /// <summary>
        /// Filled in level order by Init, so a section's list position is also its order of play;
        /// UpdateTutorialObjectives relies on that order to count finished items.
        /// </summary>
        public List<TutorialSection> Sections = new List<TutorialSection>();
        /// <summary>
        /// Per-frame copies of the current section's allowed and blocked action ids, refreshed by
        /// EnsureChecks; null means no restriction of that kind.
        /// </summary>
        private int[] AllowedInputs;
        private int[] BlockedInputs;
        /// <summary>
        /// When set, the public button queries return this input's answer in place of the base
        /// Rewired reading, and Update ticks it each frame.
        /// </summary>
        private GameInput overrideInput;
        /// <summary>
        /// These mirror the latest GameStateEvent. OnGameStateChange compares each one against a
        /// different state, so at most one is true at a time; step checks read them later through
        /// lambdas.
        /// </summary>
        private bool isCoding;
        private bool isPlayback;
        private bool isPlaybackPaused;
        private bool isLayoutFree;
        private bool isLevelMessage;
        /// <summary>
        /// Created in Init after all sections exist. Its ActiveItem is a position in the flattened
        /// list of section headers and step texts.
        /// </summary>
        private TutorialObjectives tutorialObjectives;

        public void OverrideRewiredGameInput(GameInput gameInput)
        {
            overrideInput = gameInput;
        }

        private bool GetButtonDownWithOverride(int actionId)
        {
            return overrideInput?.GetButtonDown(actionId) ?? base.GetButtonDown(actionId);
        }

        private bool GetButtonRepeatingWithOverride(int actionId)
        {
            return overrideInput?.GetButtonRepeating(actionId) ?? base.GetButtonRepeating(actionId);
        }

        /// <summary>
        /// Looks up the bot by its place in CookObjects.OrderedProgrammables(). ElementAtOrDefault
        /// gives null when the index is past the end, so a missing bot, or a bot without a
        /// CookObject, reads as "not there" instead of throwing. Example: with only one
        /// programmable, botIndex 1 returns false.
        /// </summary>
        private bool BotAtPosition(int botX, int botY, int botIndex = 0)
        {
            var selectedBot = CookObjects.OrderedProgrammables().ElementAtOrDefault(botIndex);

            if (selectedBot == null)
            {
                return false;
            }else
            {
                var selectedBotCookObject = selectedBot.CookObject;
                return selectedBotCookObject != null && selectedBotCookObject.TilePositionCurrent.x == botX && selectedBotCookObject.TilePositionCurrent.y == botY;
            }
        }

        /// <summary>
        /// Returns a deferred check bound to the second programmable (index 1); the lambda captures
        /// the coordinates so a step can evaluate it later.
        /// </summary>
        private Func<bool> Bot2At(int botX, int botY)
        {
            return () => BotAtPosition(botX, botY, 1);
        }
        
        /// <summary>
        /// Same as Bot2At, but the bot index is chosen by the caller and defaults to the first
        /// programmable.
        /// </summary>
        private Func<bool> BotAt(int botX, int botY, int botIndex = 0)
        {
            return () => BotAtPosition(botX, botY, botIndex);
        }

        private bool CursorOnTopOfBot()
        {
            return CursorOnTopOfBot(0);
        }

        private bool CursorOnTopOfBot2()
        {
            return CursorOnTopOfBot(1);
        }

        /// <summary>
        /// True when the layout cursor's tile on the Blackboard matches the tile of the bot at
        /// botIndex.
        /// </summary>
        private bool CursorOnTopOfBot(int botIndex)
        {
            return BotAtPosition(Blackboard.LayoutCursorX, Blackboard.LayoutCursorY, botIndex);
        }

        /// <summary>
        /// Captures the target tile and compares it with the Blackboard cursor each time the
        /// returned check runs.
        /// </summary>
        private Func<bool> CursorAt(int cursorX, int cursorY)
        {
            return () => Blackboard.LayoutCursorX == cursorX && Blackboard.LayoutCursorY == cursorY;
        }

        private bool LayoutMenuVisible()
        {
            return GameMain.Find<LayoutPhase>().MenuVisible;
        }

        private Action<bool> Log(string label)
        {
            return x => Debug.LogError($"{label}-{x}");
        }

        /// <summary>
        /// These wrap LayoutPhase queries in lambdas, so the phase is looked up when a step runs
        /// its check rather than when Init builds the sections.
        /// </summary>
        Func<bool> LastInstructionWasGenerated(int count = 1)
        {
            return () => GameMain.Find<LayoutPhase>().LastInstructionWasGenerated(count);
        }

        Func<bool> LastInstructionWasGeneric(int count = 1)
        {
            return () => GameMain.Find<LayoutPhase>().LastInstructionWas<RegularBotGenericCommand>(count);
        }

        Func<bool> LastInstructionWasRotate(int count = 1)
        {
            return () => GameMain.Find<LayoutPhase>().LastInstructionWas<CookRotateCommand>(count);
        }


        /// <summary>
        /// Passes only when every listed instruction position is generic. All over an empty params
        /// array is true, so a call with no positions passes at once.
        /// </summary>
        Func<bool> InstructionsAreGeneric(params int[] positions)
        {
            return () => {
                var layoutPhase = GameMain.Find<LayoutPhase>();
                return positions.All(x => layoutPhase.InstructionIsGeneric(x));
            };
        }

        /// <summary>
        /// The forward flag goes straight to ShowView, while HideUI passes its negation; used as a
        /// step hook, HideUI called with forward false therefore shows the view again.
        /// </summary>
        public void ShowUI<T>(bool forward) where T : GameModel
        {
            var findGameModel = GameMain.Find<T>();
            findGameModel.ShowView(forward);
        }
        
        public void HideUI<T>(bool forward) where T : GameModel
        {
            var findGameModel = GameMain.Find<T>();
            findGameModel.ShowView(!forward);
        }

        /// <summary>
        /// Passes the inverted flag to ShowAllUI, so forward true hides the seven views and false
        /// shows them.
        /// </summary>
        private void HideAllUI(bool forward)
        {
            ShowAllUI(!forward);
        }
    
        private void ShowAllUI(bool forward)
        {
            GameMain.Find<DisplayControls>().ShowView(forward);
            GameMain.Find<DisplayRecipes>().ShowView(forward);
            GameMain.Find<DisplayGoals>().ShowView(forward);
            GameMain.Find<DisplayStats>().ShowView(forward);
            GameMain.Find<UndoManager>().ShowView(forward);
            GameMain.Find<TimelineManager>().ShowView(forward);
            GameMain.Find<TutorialObjectives>().ShowView(forward);
        }


        /// <summary>
        /// The returned hook ignores its flag and shows the tooltip in both directions. The int
        /// overload first turns a tutorial text id into a string through GameModel.LocTut.
        /// </summary>
        private Action<bool> ShowTooltip<T>(int x, int y, string title, string text = null) where T : GameModel
        {
            return forward => GameMain.Find<T>().ShowTooltip(x, y, title, text);
        }

        private Action<bool> ShowTooltip<T>(int x, int y, int titleId, string text = null) where T : GameModel
        {
            return ShowTooltip<T>(x, y, GameModel.LocTut(titleId), text);
        }

        private Action<bool> HideTooltip<T>() where T : GameModel
        {
            return forward => GameMain.Find<T>().HideTooltip();
        }

        /// <summary>
        /// Makes the controls view visible before choosing which of its parts are shown.
        /// </summary>
        private void ShowControls(DisplayControlsShowMode showMode)
        {
            var displayControls = GameMain.Find<DisplayControls>();
            displayControls.ShowView(true);
            displayControls.ShowMode(showMode);
        }

        /// <summary>
        /// base.Init runs first, then the level builders add sections in order 0 to 5, which fixes
        /// their indexes. Events are subscribed next, and then the objectives list is flattened:
        /// each section contributes its Text followed by one line per step. Example: a first
        /// section with three steps fills positions 0 to 3, so the next section's header lands at 4
        /// and is recorded in levelStartingIndexes under its levelIndex.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            Level0();
            Level1();
            Level2();
            Level3();
            Level4();
            Level5();
            
            Subscribe<GameStateEvent>(OnGameStateChange);
            Subscribe<GoalsUpdatedEvent>(UpdateIndexForLevel);
            
            // Update tutorial objectives
            var controllerTextValues = new List<string>();
            var mouseTextValues = new List<string>();
            var levelStartingIndexes = new Dictionary<int, int>();
            Sections.Each(x =>
            {
                // Only the first section seen for a level records its start, so a later section
                // with the same levelIndex does not overwrite it.
                if (!levelStartingIndexes.ContainsKey(x.levelIndex)) levelStartingIndexes[x.levelIndex] = controllerTextValues.Count;
                controllerTextValues.Add(x.Text);
                // Headers go into both lists and only the step lines differ between controller and
                // mouse wording, so the two lists stay the same length.
                mouseTextValues.Add(x.Text);
                x.Steps.Each(y => controllerTextValues.Add(y.ControllerText));
                x.Steps.Each(y => mouseTextValues.Add(y.MouseText));
            });

            tutorialObjectives = new TutorialObjectives(controllerTextValues, mouseTextValues, levelStartingIndexes);
            Add(tutorialObjectives);
            // Sets the initial active item from sectionIndex, which is still 0 at this point.
            UpdateTutorialObjectives();
        }

        protected override void Update()
        {
            base.Update();
            // Ticks the override input, if one is set, after the base update.
            overrideInput?.SafeUpdate();
        }

        /// <summary>
        /// Converts the current section and its step index into one position in the flattened
        /// objectives list; each finished section counts its header plus its steps. Example:
        /// finished sections with 3 and 5 steps give 4 + 6 = 10, and a current stepIndex of 2 makes
        /// the active item 12.
        /// </summary>
        private void UpdateTutorialObjectives()
        {
            var completedItems = 0;
            for (int i = 0; i < sectionIndex; i++) completedItems += Sections[i].Steps.Length + 1;
            // At index -1 the loop adds nothing and this line is skipped, so the active item is 0.
            // Past the end, every section is counted in full.
            if (sectionIndex >= 0 && sectionIndex < Sections.Count) completedItems += Sections[sectionIndex].stepIndex;
            tutorialObjectives.ActiveItem = completedItems;
        }

        /// <summary>
        /// These hooks set the static timeline flag from the step direction: Allowed copies
        /// forward, and Forbidden copies its negation.
        /// </summary>
        private void TimelineClickingAllowed(bool forward)
        {
            TimelineManager.ClickingInTimelineAllowed = forward;
        }

        private void TimelineClickingForbidden(bool forward)
        {
            TimelineManager.ClickingInTimelineAllowed = !forward;
        }

        /// <summary>
        /// The command string is kept in the closure and applied each time the hook fires, whatever
        /// the direction.
        /// </summary>
        private Action<bool> OnlyAllowCommands(string commands)
        {
            return _ => GameMain.Find<LayoutPhase>().OnlyAllowCommands(commands);
        }

        private static void HideAllNamedTooltips(bool forward)
        {
            Tooltip.Instance.HideAllNamed();
        }

        /// <summary>
        /// Section for level 0. It hides everything, then waits for free layout before it slows
        /// playback, forbids the layout menu, shows the play bar, timeline, goals and recipes and
        /// places three tooltips, and finally waits for level 1. Its finish hooks hide the UI and
        /// remove those same tooltips.
        /// </summary>
        private void Level0()
        {
            Sections.Add(new TutorialSection(UpdateTutorialObjectives, 0).WithSteps(
                Nop().After(HideAllUI),
            
                Func(() => isLayoutFree).After(SlowPlaybackSpeed, ForbidLayoutMenu, ShowPlayBar, ShowUI<TimelineManager>, ShowUI<DisplayGoals>, ShowUI<DisplayRecipes>, TimelineClickingForbidden,
                    ShowTooltip<DisplayRecipes>(1806, -144, 8),
                    ShowTooltip<TimelineManager>(12, -970, 9),
                    ShowTooltip<DisplayControls>(11, -189, 10)),
                AtLevel(1).After(HideAllNamedTooltips)
            ).OnSectionFinish(HideAllUI, HideTooltip<DisplayRecipes>(), HideTooltip<TimelineManager>(), HideTooltip<DisplayControls>()));
        }

        /// <summary>
        /// Both speed hooks ignore their flag and set the Blackboard value the same way in either
        /// direction.
        /// </summary>
        private void SlowPlaybackSpeed(bool forward)
        {
            Blackboard.SlowPlaybackSpeed = true;
        }
        
        private void NormalPlaybackSpeed(bool forward)
        {
            Blackboard.SlowPlaybackSpeed = false;
        }
        
        private void ShowPlayBar(bool forward)
        {
            ShowControls(DisplayControlsShowMode.OnlyPlayBar);
        }

        /// <summary>
        /// Section for level 1, which works with the first bot. Once layout is free, the menu is
        /// limited to bots and a command string is passed to OnlyAllowCommands. Most steps list the
        /// only actions they accept and mark the target floor tile. Some steps pass reversible:
        /// true to FunctionStep and the others leave that flag out.
        /// </summary>
        private void Level1()
        {
            Sections.Add(new TutorialSection(UpdateTutorialObjectives, 1).WithSteps(
                Nop().After(HideAllUI),
                Func(() => isLevelMessage),
        
                Func(() => isLayoutFree).After(ShowAllUI, HideUI<UndoManager>, HideUI<DisplayStats>, HideUI<DisplayRecipes>, HideUI<DisplayControls>, TimelineClickingForbidden, NormalPlaybackSpeed, AllowLayoutMenuOnBots, OnlyAllowCommands(" M G R R M M M G R R M M")),
                new FunctionStep(CursorOnTopOfBot, 11, reversible: true).FloorIndicatorAt(-1, -2),
                new FunctionStep(LayoutMenuVisible, $"{GameModel.LocTut(12)} <sprite=13 tint>", $"{GameModel.LocTut(12)} <sprite=10 tint>", reversible: true),
                new FunctionStep(() => isCoding, 13, reversible: true),
                new FunctionStep(BotAt(-2, -2), 14, 15).WithAllowedInputs(RewiredAction.Left, RewiredAction.Right, RewiredAction.Up, RewiredAction.Down, RewiredAction.MouseLeftButton).FloorIndicatorAt(-2, -2),
                new FunctionStep(LastInstructionWasGeneric(), 16, 17).WithAllowedInputs(RewiredAction.MouseLeftButton, RewiredAction.Left).FloorIndicatorAt(-3, -2),
                new FunctionStep(BotAt(1, -2), 14, 18).WithAllowedInputs(RewiredAction.MouseLeftButton, RewiredAction.Right).FloorIndicatorAt(1, -2),
                new FunctionStep(LastInstructionWasGeneric(), 19, 20).WithAllowedInputs(RewiredAction.MouseLeftButton, RewiredAction.Right).FloorIndicatorAt(2, -2),
                new FunctionStep(BotAt(-1, -2), 21).WithAllowedInputs(RewiredAction.MouseLeftButton, RewiredAction.Left).FloorIndicatorAt(-1, -2),
                new FunctionStep(() => isPlayback || isPlaybackPaused, 22).Before(ShowPlayBar).WithAllowedInputs(RewiredAction.Playback, RewiredAction.Cancel, RewiredAction.StepLeft, RewiredAction.StepRight),
                AtLevel(2, 23).WithAllowedInputs(RewiredAction.Playback, RewiredAction.Cancel, RewiredAction.StepLeft, RewiredAction.StepRight)

            ).OnSectionFinish(HideAllUI));
        }
        /// <summary>
        /// Section for level 2, which repeats the pattern with the second bot.
        /// AllowLayoutMenuOnSecondBot confines the menu to it, and Bot2At checks its tile.
        /// LastInstructionWasGeneric(2) and LastInstructionWasGenerated(2) pass a count of 2 to the
        /// LayoutPhase queries. The AutoFinish step carries a Before hook that switches the
        /// controls view to the play bar plus move buttons.
        /// </summary>
        private void Level2()
        {
            Sections.Add(new TutorialSection(UpdateTutorialObjectives, 2).WithSteps(
                Nop().After(HideAllUI),
                Func(() => isLevelMessage),
        
                Func(() => isLayoutFree).After(ShowAllUI, HideUI<DisplayControls>, HideUI<UndoManager>, HideUI<DisplayStats>, HideUI<DisplayRecipes>, TimelineClickingForbidden, NormalPlaybackSpeed, AllowLayoutMenuOnSecondBot, OnlyAllowCommands(" M M G L G G L M M GgRgR")),
                ReversibleFunc(CursorOnTopOfBot2, 24).FloorIndicatorAt(3, -3),
                Func(() => isCoding, 25),
                Func(Bot2At(1, -3), 26).WithAllowedInputs(RewiredAction.MouseLeftButton, RewiredAction.Left).FloorIndicatorAt(1, -3),
                Func(LastInstructionWasGeneric(), 27).WithAllowedInputs(RewiredAction.MouseLeftButton, RewiredAction.Left).FloorIndicatorAt(0, -3),
                Func(LastInstructionWasRotate(), 28).WithAllowedInputs(RewiredAction.MouseLeftButton, RewiredAction.Down).FloorIndicatorAt(1, -4),
                Func(LastInstructionWasGeneric(), 29).WithAllowedInputs(RewiredAction.MouseLeftButton, RewiredAction.Down).FloorIndicatorAt(1, -4),
                Func(LastInstructionWasGeneric(2), 30).WithAllowedInputs(RewiredAction.MouseLeftButton, RewiredAction.Down).FloorIndicatorAt(1, -4),
                Func(Bot2At(3, -3), 31).WithAllowedInputs(RewiredAction.MouseLeftButton, RewiredAction.Right).FloorIndicatorAt(3, -3),
                Func(LastInstructionWasGeneric(), 32).WithAllowedInputs(RewiredAction.MouseLeftButton, RewiredAction.Right).FloorIndicatorAt(4, -3),
                Func(LastInstructionWasGenerated(2), 33).WithAllowedInputs(RewiredAction.AutoFinish).Before(forward => ShowControls(DisplayControlsShowMode.PlayBar_MoveButtons), ShowTooltip<DisplayControls>(266, -121, 34)),
                new FunctionStep(() => isPlayback || isPlaybackPaused, 35, reversible: true).WithAllowedInputs(RewiredAction.Playback, RewiredAction.Cancel, RewiredAction.StepLeft, RewiredAction.StepRight),
                AtLevel(3, 36).WithAllowedInputs(RewiredAction.Playback, RewiredAction.Cancel, RewiredAction.StepLeft, RewiredAction.StepRight)

            ).OnSectionFinish(HideAllUI));
        }

        /// <summary>
        /// Compares against LayoutPhase.ProgrammableIndex, read at the moment the check runs.
        /// </summary>
        bool ProgrammedBotIndexIs(int index)
        {
            return GameMain.Find<LayoutPhase>().ProgrammableIndex == index;
        }

        /// <summary>
        /// Section for level 3, which alternates playback and editing. The playback and cancel
        /// steps toggle DisplayControls through their hooks. Later steps wait on
        /// ProgrammedBotIndexIs and on Blackboard.BBCmdIndexInt values while both delete actions
        /// are blocked. OnlyAllowCommands("") is applied when layout is free and later replaced by
        /// step-specific strings.
        /// </summary>
        private void Level3()
        {
            Sections.Add(new TutorialSection(UpdateTutorialObjectives, 3).WithSteps(
                Nop().After(HideAllUI),
                Func(() => isLevelMessage),
            
                Func(() => isLayoutFree).After(ShowAllUI, HideUI<UndoManager>, HideUI<DisplayStats>, TimelineClickingAllowed, HideUI<DisplayRecipes>, ShowPlayBar, OnlyAllowCommands(""), NormalPlaybackSpeed, AllowLayoutMenuOnBots),
                Func(() => isPlayback || isPlaybackPaused, 37).WithAllowedInputs(RewiredAction.Playback).After(HideUI<DisplayControls>),
                Func(() => Blackboard.BBCmdIndexInt > 23, 38).NoInputs().After(ShowUI<DisplayControls>),
                Func(() => isLayoutFree, 39).WithAllowedInputs(RewiredAction.Cancel).After(HideUI<DisplayControls>),
                ReversibleFunc(() => ProgrammedBotIndexIs(0), 40).FloorIndicatorAt(-2, -1).WithBlockedInputs(RewiredAction.Playback),
                ReversibleFunc(() => Blackboard.BBCmdIndexInt == 5, 41).WithAllowedInputs(RewiredAction.CodeCursorRight).WithBlockedInputs(RewiredAction.DeleteNext, RewiredAction.DeletePrevious).Before(forward => ShowControls(DisplayControlsShowMode.PlayBar_CodeLeftRight), ShowTooltip<DisplayControls>(100, 100, 42)).After(ShowUI<DisplayRecipes>, ShowTooltip<DisplayRecipes>(1806, -204, 43)),
                Func(() => Blackboard.BBCmdIndexInt == 6, 44).Before(forward => ShowControls(DisplayControlsShowMode.PlayBar_MoveButtons_CodeLeftRight), OnlyAllowCommands(" W")).WithAllowedInputs(RewiredAction.Wait, RewiredAction.MouseLeftButton).After(HideTooltip<DisplayRecipes>()),
                Func(() => isPlayback || isPlaybackPaused, 45).Before(ShowUI<DisplayControls>).WithAllowedInputs(RewiredAction.Playback),
                Func(() => Blackboard.BBCmdIndexInt > 23, 46).NoInputs(),
                Func(() => isLayoutFree, 47).WithAllowedInputs(RewiredAction.Cancel),
                new FunctionStep(() => ProgrammedBotIndexIs(1) && Blackboard.BBCmdIndexInt == 5, 48, 49).WithBlockedInputs(RewiredAction.DeleteNext, RewiredAction.DeletePrevious).After(ShowTooltip<DisplayRecipes>(1806,-204, 50)),
                Func(InstructionsAreGeneric(4, 5, 6, 7), 51).Before(OnlyAllowCommands(" G G")).WithAllowedInputs(RewiredAction.Right, RewiredAction.MouseLeftButton).WithBlockedInputs(RewiredAction.DeleteNext, RewiredAction.DeletePrevious).After(HideTooltip<DisplayRecipes>()),
                ReversibleFunc(() => isPlayback || isPlaybackPaused, 52).WithAllowedInputs(RewiredAction.Playback, RewiredAction.Cancel, RewiredAction.StepLeft, RewiredAction.StepRight),
                AtLevel(4, 53).WithAllowedInputs(RewiredAction.Playback, RewiredAction.Cancel, RewiredAction.StepLeft, RewiredAction.StepRight)
            ).OnSectionFinish(HideAllUI));
        }
        
        /// <summary>
        /// Section for level 4, which checks the layout itself. CursorAt, CookDefAtPos and
        /// DirectionAtPos test what stands on given tiles, with names such as "Shrimp" and
        /// "BotRegular" matched against CookDef names. The menu step's Before hook passes a string
        /// to OnlyAllowCommands, and the following step's After hook passes null again.
        /// </summary>
        private void Level4()
        {
            Sections.Add(new TutorialSection(UpdateTutorialObjectives, 4).WithSteps(
                Nop().After(HideAllUI),
                Func(() => isLevelMessage),
        
                Func(() => isLayoutFree).After(ShowAllUI, HideUI<UndoManager>, HideUI<DisplayStats>, TimelineClickingAllowed, forward => ShowControls(DisplayControlsShowMode.All), NormalPlaybackSpeed, AllowLayoutMenu, OnlyAllowCommands(null)),
                new FunctionStep(CursorAt(-2, -2), 54, true).WithAllowedInputs(RewiredAction.Right, RewiredAction.Left, RewiredAction.Up, RewiredAction.Down).FloorIndicatorAt(-2, -2),
                new FunctionStep(LayoutMenuVisible, 55, true).FloorIndicatorAt(-2, -2),
                new FunctionStep(CookDefAtPos(-2, -2, "Shrimp"), 56, true).FloorIndicatorAt(-2, -2),
                new FunctionStep(CookDefAtPos(0, -3, "StationCut"), 57, true).FloorIndicatorAt(0, -3),
                new FunctionStep(CookDefAtPos(2, -2, "Shrimp_peeled"), 58, true).FloorIndicatorAt(2, -2),
                new FunctionStep(CookDefAtPos(0, -2, "BotRegular"), 59, true).FloorIndicatorAt(0, -2),
                new FunctionStep(LayoutMenuVisible, 60, true).FloorIndicatorAt(0, -2).WithBlockedInputs(RewiredAction.Playback).Before(OnlyAllowCommands("  ")),
                new FunctionStep(DirectionAtPos(0, -2, BotDirection.Left), 61, true).After(OnlyAllowCommands(null)),
                Func(() => CursorOnTopOfBot() && isCoding, 62).FloorIndicatorAt(0, -2).After(ShowTooltip<DisplayRecipes>(1806, -145, 63)),
                AtLevel(5, 64)
            ).OnSectionFinish(HideAllUI));
        }

        /// <summary>
        /// Section for level 5. It applies the non-tutorial defaults once layout is free, shows one
        /// recipes tooltip and waits for level 6. It has no OnSectionFinish hooks.
        /// </summary>
        private void Level5()
        {
            Sections.Add(new TutorialSection(UpdateTutorialObjectives, 5).WithSteps(
                Nop().After(HideAllUI),
                Func(() => isLevelMessage),
        
                Func(() => isLayoutFree).After(forward => PerformActionsForNotTRGILevel(), ShowTooltip<DisplayRecipes>(1806, -145, 65)),
                Nop(),
                AtLevel(6)
            ));
        }

        /// <summary>
        /// Gathers the cook objects standing on the tile and passes if any of them faces the given
        /// direction, so an empty tile fails.
        /// </summary>
        Func<bool> DirectionAtPos(int x, int y, BotDirection direction)
        {
            var tilePos = new TilePosition(x, y);
            return () => CookObjects.All(co => co.TilePositionCurrent.Equals(tilePos)).Any(co => co.Direction == direction);
        }

        /// <summary>
        /// Matches either the object's CookDef name or its ExtraCookDef name. The null-conditional
        /// keeps objects with no ExtraCookDef from throwing, and the string comparison is ordinal
        /// and case-sensitive.
        /// </summary>
        Func<bool> CookDefAtPos(int x, int y, string cookDefName)
        {
            var tilePos = new TilePosition(x, y);
            return () => CookObjects.All(co => co.TilePositionCurrent.Equals(tilePos)).Any(co => co.CookDef.name == cookDefName || cookDefName == co.ExtraCookDef?.name);
        }

        /// <summary>
        /// Runs on each GoalsUpdatedEvent. Every section's progress is reset first, even when the
        /// index stays the same. Only when the level maps to a different section is the old one
        /// cleaned up, the tooltips and floor indicator cleared, and the new one reset; if the
        /// level has no section (index -1), the non-tutorial defaults are applied instead.
        /// </summary>
        void UpdateIndexForLevel()
        {
            // Reset all tutorial objectives
            Sections.Each(x => x.Reset());
            var newIndex = StartingSectionForCurrentLevel();
            if (newIndex == sectionIndex) return;
            
            // Perform cleanup on the old section (if we are leaving it) and set the new index.
            if (sectionIndex >= 0 && sectionIndex < Sections.Count) Sections[sectionIndex].PerformCleanup();
            sectionIndex = newIndex;
            Tooltip.Instance.HideAllNamed();
            FloorIndicator.Instance?.Disable();
            if (sectionIndex >= 0 && sectionIndex < Sections.Count) Sections[sectionIndex].Reset(); else PerformActionsForNotTRGILevel();
        }

        /// <summary>
        /// Restores the normal play setup: every view shown except the objectives list, timeline
        /// clicking on, full controls and normal speed. It also calls AllowMenu with null and
        /// passes null to OnlyAllowCommands.
        /// </summary>
        private void PerformActionsForNotTRGILevel()
        {
            ShowAllUI(true);
            GameMain.Find<TutorialObjectives>().ShowView(false);
            TimelineClickingAllowed(true);
            ShowControls(DisplayControlsShowMode.All);
            NormalPlaybackSpeed(true);
            AllowLayoutMenu(true);
            // OnlyAllowCommands only builds a hook, so the hook has to be invoked here to take
            // effect.
            OnlyAllowCommands(null).Invoke(true);
        }
        
        /// <summary>
        /// Returns the first section whose levelIndex equals the loaded level, or -1 when there is
        /// none.
        /// </summary>
        int StartingSectionForCurrentLevel()
        {
            return Sections.FindIndex(x => x.levelIndex == GameStateBlackboard.LevelIndex);
        }

        void OnGameStateChange(GameStateEvent gse)
        {
            // A state outside these five clears every flag.
            isCoding = gse.State == GameStateEnum.LayoutCode;
            isPlayback = gse.State == GameStateEnum.PlaybackPlaying;
            isPlaybackPaused = gse.State == GameStateEnum.PlaybackPaused;
            isLayoutFree = gse.State == GameStateEnum.LayoutFree;
            isLevelMessage = gse.State == GameStateEnum.LevelMessage;
        }

        private TutorialStep MoveStep(string stepText, int xDelta, int yDelta)
        {
            return new MoveWorldCursorStep(stepText, xDelta, yDelta);
        }
        
        /// <summary>
        /// Step builders. Text ids are turned into strings with GameModel.LocTut, and the
        /// Reversible variants pass reversible: true to FunctionStep.
        /// </summary>
        private TutorialStep Func(Func<bool> check, string text = "")
        {
            return new FunctionStep(check, text);
        }
        
        private TutorialStep Func(Func<bool> check, int textId)
        {
            return new FunctionStep(check, GameModel.LocTut(textId));
        }
        
        private TutorialStep ReversibleFunc(Func<bool> check, string text = "")
        {
            return new FunctionStep(check, text, reversible: true);
        }
        
        private TutorialStep ReversibleFunc(Func<bool> check, int textId)
        {
            return new FunctionStep(check, GameModel.LocTut(textId), reversible: true);
        }

        private TutorialStep Nop() => new NopStep();

        /// <summary>
        /// Waits until GameStateBlackboard.LevelIndex equals the given level. Every section here
        /// ends with such a step, aimed at the next level.
        /// </summary>
        private TutorialStep AtLevel(int level, string text = "")
        {
            return Func(() => GameStateBlackboard.LevelIndex == level, text);
        }

        private TutorialStep AtLevel(int level, int textId)
        {
            return Func(() => GameStateBlackboard.LevelIndex == level, GameModel.LocTut(textId));
        }
        
        /// <summary>
        /// These hooks replace LayoutPhase's menu predicate. ForbidLayoutMenu rejects every object,
        /// AllowLayoutMenuOnBots accepts any non-null bot, and AllowLayoutMenu passes null. Each of
        /// them ignores its flag.
        /// </summary>
        private void AllowLayoutMenu(bool forward)
        {
            GameMain.Find<LayoutPhase>().AllowMenu(null);
        }
        
        private void ForbidLayoutMenu(bool forward)
        {
            GameMain.Find<LayoutPhase>().AllowMenu(_ => false);
        }

        private void AllowLayoutMenuOnBots(bool forward)
        {
            GameMain.Find<LayoutPhase>().AllowMenu(cookObject => cookObject != null && cookObject.CookDef.IsBot);
        }

        /// <summary>
        /// Accepts only the bot whose entity is at index 1 of OrderedProgrammables, which is the
        /// same order BotAtPosition and Bot2At use.
        /// </summary>
        private void AllowLayoutMenuOnSecondBot(bool forward)
        {
            GameMain.Find<LayoutPhase>().AllowMenu(cookObject => cookObject != null && cookObject.CookDef.IsBot && CookObjects.OrderedProgrammables().IndexOf(cookObject.Entity) == 1);
        }

        /// <summary>
        /// This is used to prevent the player from inputting twice in the same frame, which is quite a problem
        /// when using mouse inputs (as the mouse might move into a different tile between checks).
        /// </summary>
        private int lastFrameChecked = -1;
        /// <summary>
        /// Runs at most once per frame, however many button queries arrive, so at most one section
        /// can finish per frame. When the current section reports it is done, it is cleaned up, the
        /// index moves on and the objectives are updated. The limits are then read from whichever
        /// section is current, so the next section's limits apply within the same frame.
        /// Out-of-range indexes clear both lists.
        /// </summary>
        private void EnsureChecks()
        {
            if (lastFrameChecked != Time.frameCount)
            {
                lastFrameChecked = Time.frameCount;
                if (sectionIndex >= Sections.Count || sectionIndex < 0)
                {
                    AllowedInputs = null;
                    BlockedInputs = null;
                }else
                {
                    var finishedSection = Sections[sectionIndex].PerformCheck();
                    if (finishedSection)
                    {
                        if (sectionIndex < Sections.Count) Sections[sectionIndex].PerformCleanup();
                        sectionIndex++;
                        UpdateTutorialObjectives();
                    }

                    if (sectionIndex >= Sections.Count)
                    {
                        AllowedInputs = null;
                        BlockedInputs = null;
                    }else
                    {
                        AllowedInputs = Sections[sectionIndex].AllowedInputs;
                        BlockedInputs = Sections[sectionIndex].BlockedInputs;
                    }
                }
            }
        }

        /// <summary>
        /// Menu presses pass unchecked, and so does any query made while no level is loaded or the
        /// level or save index is negative. Otherwise the action must be in the allowed list, if
        /// there is one, and absent from the blocked list, if there is one. A rejected action
        /// triggers LayoutPhase.RedShake.
        /// </summary>
        private bool InputValid(int actionId)
        {
            if (actionId == Actions.Menu || GameStateBlackboard.Level == null || GameStateBlackboard.LevelIndex < 0 || GameStateBlackboard.SaveIndex < 0) return true;
            var valid = (AllowedInputs == null || AllowedInputs.Contains(actionId)) && (BlockedInputs == null || !BlockedInputs.Contains(actionId));
            // Callers only reach InputValid after the base reading is true, so the shake follows
            // an actual press of a disallowed action rather than every poll.
            if (!valid) GameMain.Find<LayoutPhase>().RedShake();
            
            return valid;
        }

        #region Input overrides

        /// <summary>
        /// &amp;&amp; binds tighter than ??, so when an override is set its answer is returned
        /// unfiltered; otherwise the base reading must be true and pass InputValid. EnsureChecks
        /// runs first so that the limits belong to this frame's section.
        /// </summary>
        public override bool GetButtonRepeating(int actionId)
        {
            EnsureChecks();
            return overrideInput?.GetButtonRepeating(actionId) ?? base.GetButtonRepeating(actionId) && InputValid(actionId);
        }

        /// <summary>
        /// Same order as GetButtonRepeating: refresh the limits, then return either the override's
        /// answer or the filtered base reading.
        /// </summary>
        public override bool GetButton(int actionId)
        {
            EnsureChecks();
            return overrideInput?.GetButton(actionId) ?? base.GetButton(actionId) && InputValid(actionId);
        }

        /// <summary>
        /// Same order again, for the press-down edge of the action.
        /// </summary>
        public override bool GetButtonDown(int actionId)
        {
            EnsureChecks();
            return overrideInput?.GetButtonDown(actionId) ?? base.GetButtonDown(actionId) && InputValid(actionId);
        }

        #endregion
    }
}
