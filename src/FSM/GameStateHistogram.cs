/*
 * Histogram phase state, which Escape does not leave. When the current level sets SkipHistogram,
 * entering only requests a forward transition for the next frame. Exit checks the same flag, so
 * OnPhaseEnd runs only when OnPhaseStart ran.
 */
using GameCore.Phases;

namespace GameCore.FSM
{
    public class GameStateHistogram : SingleModelGameState<HistogramPhase>
    {
        public GameStateHistogram() : base(new HistogramPhase(), false)
        {
            BackOnEsc = false;
        }

        public override void Enter(string transition)
        {
            base.Enter(transition);
            
            if (GameStateBlackboard.Level.SkipHistogram)
                TransitionNextFrame();
            else
                innerModel.OnPhaseStart();
        }

        public override void Exit(string transition)
        {
            base.Exit(transition);

            if (GameStateBlackboard.Level.SkipHistogram == false)
                innerModel.OnPhaseEnd();
        }
    }
}
