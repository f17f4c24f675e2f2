/*
 * Two menu states from the first half of the game: level selection and save selection. Entering
 * save selection clears the save index to -1, destroys all cook objects, resets the UI blackboard
 * and the undo history, and flags the layout to reset its initial position. When the current level
 * has a tutorial, the save menu is passed through: its model is switched off next frame and the
 * incoming transition is re-requested.
 */
using GameCore.BigIcons;
using GameCore.Core;
using GameCore.Events;
using GameCore.FSM;
using GameCore.Models;
using GameCore.Phases.Undo;
using UnityEngine;

namespace GameCore.FSM
{
    public class GameStateLevelSelection : SingleModelGameState<LevelSelection>
    {
        public GameStateLevelSelection() : base(new LevelSelection(), true)
        {
        }
    }

    public class GameStateSaveSelection : SingleModelGameState<SaveSelection>
    {
        public GameStateSaveSelection() : base(new SaveSelection(), true)
        {
        }

        public override void Enter(string transition)
        {
            base.Enter(transition);

            GameStateBlackboard.SaveIndex = -1;
            CookObjects.DestroyAll();
            UI.Blackboard.ResetBB();
            UndoManager.Instance.ClearAll();
            Phases.LayoutPhase.ShouldResetInitialPosition = true;

            if (GameStateBlackboard.Level.HasTutorial)
            {
                ExecuteNextFrame.Execute(() => innerModel.Active = false);
                TransitionNextFrame(transition);
            }
        }
    }
}
