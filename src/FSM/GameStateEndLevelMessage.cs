/*
 * End-of-level message state. Its Enter activates and starts an EndMessagePhase at once, and its
 * Exit ends and deactivates it. Because addToParent is left true, the base class also toggles
 * Active one frame later.
 */
using GameCore.Models;
using GameCore.Phases;

namespace GameCore.FSM
{
    public class GameStateEndLevelMessage : SingleModelGameState<MessagePhase>
    {
        public GameStateEndLevelMessage() : base(new EndMessagePhase(), false)
        {
        }

        public override void Enter(string transition)
        {
            base.Enter(transition);
            innerModel.Active = true;
            innerModel.OnPhaseStart();
        }

        public override void Exit(string transition)
        {
            base.Exit(transition);
            innerModel.OnPhaseEnd();
            innerModel.Active = false;
        }
    }
}
