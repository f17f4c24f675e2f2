/*
 * Enumerates the game's input states: level message, layout sub-modes, playback playing or paused,
 * and histogram.
 */
namespace GameCore.Events
{
    public enum GameStateEnum
    {
        LevelMessage,
        LayoutFree,
        LayoutMenuShown,
        LayoutMove,
        LayoutCode,
        LayoutLink,
        PlaybackPlaying,
        PlaybackPaused,
        Histogram
    }
}
