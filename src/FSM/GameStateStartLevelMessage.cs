/*
 * Start-of-level message state, which Escape does not leave. Its Enter activates and starts the
 * MessagePhase at once, and its Exit ends and deactivates it. Because addToParent is left true,
 * the base also toggles Active one frame later.
 */
using GameCore.Models;
using GameCore.Phases;

namespace GameCore.FSM
{
    public class GameStateStartLevelMessage : SingleModelGameState<MessagePhase>
    {
        public GameStateStartLevelMessage() : base(new MessagePhase(), false)
        {
            BackOnEsc = false;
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
