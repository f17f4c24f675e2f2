/*
 * Transitions out of a game phase: playback, failure, success, level changes or a timed restart.
 */
namespace GameCore.Phases
{
    public enum GamePhaseTransition
    {
        Playback,
        Fail,
        Success,
        NextLevel,
        PreviousLevel,
        SuccessSkipHistogram,
        TimedRestart
    }
}
