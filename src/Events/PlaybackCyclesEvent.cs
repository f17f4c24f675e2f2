/*
 * Event carrying a cycle count in a readonly field set by the constructor.
 */
using Redbus.Events;

namespace GameCore.Events
{
    public class PlaybackCyclesEvent : EventBase
    {
        public readonly int Cycles;

        public PlaybackCyclesEvent(int cycles)
        {
            Cycles = cycles;
        }
    }
}
