/*
 * Playback states that share handling of a PlaybackPhase passed to them. With addToParent false,
 * they manage its Active flag themselves. Playing activates the phase and starts it next frame
 * only while it is inactive, so toggling between playing and paused keeps playback going. Leaving
 * by any transition other than play or pause ends the phase and deactivates it.
 */
using GameCore.Phases;

namespace GameCore.FSM
{
    public class GameStatePlaybackBase : SingleModelGameState<PlaybackPhase>
    {
        protected GameStatePlaybackBase(PlaybackPhase innerModel) : base(innerModel, false, false)
        {
        }
        
        public override void Exit(string transition)
        {
            base.Exit(transition);

            if (transition != "play" && transition != "pause")
            {
                innerModel.OnPhaseEnd();
                innerModel.Active = false;
            }
        }
    }

    public class GameStatePlaybackPlaying : GameStatePlaybackBase
    {
        public GameStatePlaybackPlaying(PlaybackPhase innerModel) : base(innerModel)
        {
        }

        public override void Enter(string transition)
        {
            base.Enter(transition);
            if (innerModel.Active == false)
            {
                innerModel.Active = true;
                ExecuteNextFrame.Execute(() => innerModel.OnPhaseStart());
            }
        }
    }

    public class GameStatePlaybackPaused : GameStatePlaybackBase
    {
        public GameStatePlaybackPaused(PlaybackPhase innerModel) : base(innerModel)
        {
        }
    }
}
