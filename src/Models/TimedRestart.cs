/*
 * Runs an automatic restart countdown. Any button or key other than the restart action records
 * activity and cancels a pending countdown. Once the idle time exceeds DoubleRestartAutoDelay, or
 * the restart action is pressed, and the gates in Update allow it, a countdown starts. It logs
 * each remaining second and at zero publishes the TimedRestart phase transition. Leaving playback
 * also counts as activity, and a finished demo lifts the playback gate.
 */
using CookGame.Scripts.Misc;
using DefaultNamespace;
using GameCore.Events;
using GameCore.FSM;
using GameCore.Misc;
using GameCore.Phases;
using GameCore.UI;
using Rewired;
using UnityEngine;

namespace GameCore.Models
{
    public class TimedRestart : GameModel
    {
        /// <summary>
        /// int.MaxValue marks that no countdown is running.
        /// </summary>
        private int restartCounter = int.MaxValue;
        private bool restartPressed;
        /// <summary>
        /// Starting at int.MaxValue makes Time.time - lastKeyPressed negative, so the idle timeout
        /// cannot fire until input or the end of playback sets a real time.
        /// </summary>
        private float lastKeyPressed = int.MaxValue;
        private bool isDuringPlayback;
        private Player rewiredInput;
        private bool demoFinished;

        public TimedRestart() : base(true) { }

        protected override void Init()
        {
            base.Init();
            Subscribe<GameStateEvent>(GameStateChanged);
            Subscribe<DemoFinishedEvent>(DemoFinished);
            Subscribe<PhaseTransitionEvent>(OnTimedRestart);
            rewiredInput = ReInput.players.GetPlayer(0);
        }

        private void OnTimedRestart(PhaseTransitionEvent pte)
        {
            if (pte.transition == GamePhaseTransition.TimedRestart)
                demoFinished = false;
        }

        private void DemoFinished() => demoFinished = true;

        private void GameStateChanged(GameStateEvent gse)
        {
            // Leaving playback restarts the idle timer as if a key had been pressed.
            if (isDuringPlayback
                && gse.State != GameStateEnum.PlaybackPlaying
                && gse.State != GameStateEnum.PlaybackPaused)
                lastKeyPressed = Time.time;

            isDuringPlayback = gse.State == GameStateEnum.PlaybackPlaying
                               || gse.State == GameStateEnum.PlaybackPaused;
        }

        private void DecrementAndDisplay()
        {
            // A DecrementAndDisplay already queued by InvokeLater does nothing once the countdown
            // is cancelled, which ends the chain.
            if (!restartPressed)
                return;

            // With a delay of 5 the counter starts at 6, so the first call shows 5, each second
            // shows one less, and the call after 1 restarts; a delay of 0 restarts at once.
            restartCounter--;
            if (restartCounter > 0)
            {
                MessageConsole.Instance.LogWarning($"Restarting in {restartCounter} seconds", 1.5f);
                InvokeLater.Invoke(DecrementAndDisplay, 1.0f);
            }
            else
            {
                ResetRestart();
                // Resets the idle timer to the sentinel so the next countdown needs fresh
                // activity.
                lastKeyPressed = int.MaxValue;
                SaveFileDetails.ResetSavePrefix();
                RedBus.DirectPublish(new PhaseTransitionEvent(GamePhaseTransition.TimedRestart));
                LayoutPhase.ShouldResetInitialPosition = true;
            }
        }

        protected override void Update()
        {
            base.Update();

            // The restart action is excluded so holding it does not count as activity and cancel
            // its own countdown.
            if ((rewiredInput.GetAnyButton() || UnityEngine.Input.anyKeyDown)
                && !rewiredInput.GetButton(RewiredActions.TimedRestartPressed))
            {
                lastKeyPressed = Time.time;
                ResetRestart();
                return;
            }

            if (CompileFlags.UNITY_EDITOR
                || restartPressed
                || !TutorialNotAtBeginning
                || (isDuringPlayback && !demoFinished)
                || !(Time.time - lastKeyPressed > Settings.Instance.DoubleRestartAutoDelay ||
                     input.GetButtonDown(RewiredActions.TimedRestartPressed)))
                return;

            restartPressed = true;
            restartCounter = Settings.Instance.DoubleRestartCancelDelay + 1;
            DecrementAndDisplay();
        }

        private static bool TutorialNotAtBeginning
            => false;

        private void ResetRestart()
        {
            restartPressed = false;
            restartCounter = int.MaxValue;
            MessageConsole.Instance.Clear();
        }
    }
}
