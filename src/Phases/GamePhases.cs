/*
 * Computes which level the game is on and sets up the scene each time it changes. Init looks up
 * every GameObject named in any level's ToDisable list and subscribes to phase-transition and
 * scene-change events. It also watches the level index so that a location event goes out whenever
 * the index changes. On a scene change it clears undo, refreshes goals and per-level objects, then
 * moves the game to the level message state. Update clears a once-per-frame transition guard and,
 * in the editor, lets debug keys step between levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using DG.Tweening;
using DefaultNamespace;
using GameCore.Control;
using GameCore.Core;
using GameCore.Events;
using GameCore.Extensions;
using GameCore.FSM;
using GameCore.Models;
using GameCore.Phases.Undo;
using GameCore.UI;
using GameCore.Input;
using UnityEngine;

namespace GameCore.Phases
{
    public class GamePhases : GameModel, SavesReloadState
    {
        /// <summary>
        /// Reads straight from GameStateBlackboard.LevelIndex, so PropertyWatcher sees every level
        /// change, whatever code made it.
        /// </summary>
        private int RequirementIndex
        {
            get => GameStateBlackboard.LevelIndex;
        }

        /// <summary>
        /// Built once in Init and kept for the model's lifetime, so the scene is searched only once
        /// and not on every scene change.
        /// </summary>
        private IEnumerable<GameObject> objectsToDisable;

        public GamePhases() : base(true)
        {
        }

        protected override void Init()
        {
            base.Init();

            // Cache objects to disable
            var pathsToObjectsToDisable = Settings.Instance.Progression.Levels.SelectMany(x => x.ToDisable).Distinct().ToArray();
            // Resources.FindObjectsOfTypeAll also finds inactive objects, so objects a previous
            // level switched off can still be switched back on; matching is by GameObject name
            // only.
            objectsToDisable = Resources.FindObjectsOfTypeAll(typeof(Transform)).OfType<Transform>().Where(x => pathsToObjectsToDisable.Contains(x.gameObject.name)).Select(x => x.gameObject).Distinct().ToArray();

            Subscribe<PhaseTransitionEvent>(PhaseTransition);
            Subscribe<SceneChangeEvent>(OnSceneChange);
            // RequirementIndexChanged receives the new index but only reads the current Level from
            // the blackboard.
            PropertyWatcher.Watch(() => RequirementIndex, RequirementIndexChanged);
        }

        private void RequirementIndexChanged(int x)
        {
            Publish(new LocationChangeEvent(GameStateBlackboard.Level.Location));
        }

        private void OnSceneChange()
        {
            // Clear undo between scenes
            UndoManager.Instance.ClearAll();
            // Reset initial position
            LayoutPhase.ShouldResetInitialPosition = true;
            
            // Update goal count
            RedBus.DirectPublish(new GoalsUpdatedEvent(GameStateBlackboard.Level.Requirements));

            // Disable/enable objects per-level
            objectsToDisable.Each(x => x.SetActive(GameStateBlackboard.Level.ToDisable.Contains(x.name) == false));

            // Tells listeners which input method is in use, so prompts shown in the new scene
            // match the player's last device.
            Publish(new InputMethodChangedEvent(input.WasController()));
            
            // Tell the game to go to the level message state
            RedBus.DirectPublish(new GameStateEvent(GameStateEnum.LevelMessage));
        }

        private void PhaseTransition(PhaseTransitionEvent pte)
        {
            // Only the first transition in a frame counts, and a request that would step past the
            // first or last level is ignored before the flag is set.
            if (transitionedThisFrame || NextOrPreviousWouldGoOutOfBounds(pte)) return;
            
            transitionedThisFrame = true;
        }

        private bool NextOrPreviousWouldGoOutOfBounds(PhaseTransitionEvent pte)
        {
            // Example with 5 levels: PreviousLevel at index 0 or NextLevel at index 4 returns
            // true, and the request is dropped.
            return (pte.transition == GamePhaseTransition.PreviousLevel && RequirementIndex == 0) ||
                   (pte.transition == GamePhaseTransition.NextLevel &&
                    RequirementIndex == Settings.Progression.Levels.Length - 1);
        }

        private bool transitionedThisFrame = false;

        protected override void Update()
        {
            base.Update();
            // The flag is cleared at the start of each frame, so one transition is allowed again
            // per frame.
            transitionedThisFrame = false;

            // Debug level stepping runs only when CompileFlags.UNITY_EDITOR is set, and it goes
            // through the same bounds and per-frame checks.
            if (input.GetButtonDown(RewiredAction.Debug_PreviousLevel) && CompileFlags.UNITY_EDITOR)
                PhaseTransition(new PhaseTransitionEvent(GamePhaseTransition.PreviousLevel));
            if (input.GetButtonDown(RewiredAction.Debug_NextLevel) && CompileFlags.UNITY_EDITOR)
                PhaseTransition(new PhaseTransitionEvent(GamePhaseTransition.NextLevel));
        }

        /// <summary>
        /// ToArray snapshots the cook objects, so the loop does not walk the live collection while
        /// views and objects are torn down.
        /// </summary>
        protected override void Destroy()
        {
            base.Destroy();
            
            // Since the gui is pretty global state-y, let's destroy everything for now
            CookObjects.All().ToArray().Each(x =>
            {
                x.DestroyView();
                x.OnDestroy();
            });
        }
    }
}
