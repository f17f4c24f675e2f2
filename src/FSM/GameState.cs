/*
 * Base class for every game state. Each state records which half of the game it belongs to, and on
 * every Enter it asks the singleton state machine to EnsureProperState for that half. Subclasses
 * ask for transitions by publishing a transition event one frame later.
 */
using GameCore.Events;
using UnityEngine;

namespace GameCore.FSM
{
    public class GameState
    {
        GameStateMachine stateMachine;
        public string Name() => GetType().Name;
        public bool BackOnEsc = true;
        bool firstHalfOfGame;

        /// <summary>
        /// The half flag is fixed at construction and is handed to EnsureProperState on every
        /// Enter.
        /// </summary>
        protected GameState(bool firstHalfOfGame)
        {
            this.firstHalfOfGame = firstHalfOfGame;
        }

        public virtual void Enter(string transition)
        {
            GameStateMachine.Instance.EnsureProperState(firstHalfOfGame);
        }

        public virtual void Exit(string transition)
        {
        }

        public virtual void Init(GameStateMachine stateMachine)
        {
            this.stateMachine = stateMachine;
        }

        /// <summary>
        /// Deferring the publish by a frame means the transition fires after the current Enter or
        /// Exit call has finished. With no argument it requests the forward transition.
        /// </summary>
        protected void TransitionNextFrame(string transition = GameStateTransitionEvent.FORWARD_KEY)
        {
            ExecuteNextFrame.Execute(() => GameCore.Events.RedBus.DirectPublish(new GameStateTransitionEvent(transition)));
        }

        /// <summary>
        /// Uses the full type name, so two state classes that share a short Name still get distinct
        /// keys.
        /// </summary>
        public string Key => GetType().FullName;
    }
}
