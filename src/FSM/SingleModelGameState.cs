/*
 * Game state that owns a single GameModel. With addToParent set, Init registers the model with the
 * state machine, initializes it and leaves it inactive, and Enter and Exit switch Active on or off
 * one frame later. With addToParent clear, the model is initialized but never added or toggled
 * here, so subclasses must manage activation.
 */
using GameCore.Models;
using UnityEngine.SceneManagement;

namespace GameCore.FSM
{
    public class SingleModelGameState<T> : GameState where T:GameModel
    {
        protected readonly T innerModel;
        bool addToParent;

        public SingleModelGameState(T innerModel, bool firstHalfOfGame, bool addToParent = true) : base(firstHalfOfGame)
        {
            this.innerModel = innerModel;
            this.addToParent = addToParent;
        }

        public override void Init(GameStateMachine stateMachine)
        {
            base.Init(stateMachine);
            
            if (addToParent)
                stateMachine.Add(innerModel);
            // An owned model starts out inactive and is switched on only when the state is entered.
            innerModel.SafeInit();
            if (addToParent)
                innerModel.Active = false;
        }

        public override void Enter(string transition)
        {
            base.Enter(transition);
            if (addToParent)
                ExecuteNextFrame.Execute(() => innerModel.Active = true);
        }

        public override void Exit(string transition)
        {
            base.Exit(transition);
            if (addToParent)
                ExecuteNextFrame.Execute(() => innerModel.Active = false);
        }
    }
}
