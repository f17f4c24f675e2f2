/*
 * Playback states: paused, playing in either direction, or finished.
 */
namespace GameCore.Phases
{
    public enum PlaybackState
    {
        Paused,
        PlayingForward,
        PlayingBackward,
        Finished
    }
}
