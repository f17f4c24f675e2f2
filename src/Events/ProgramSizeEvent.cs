/*
 * Event carrying a program size integer in a readonly field set by the constructor.
 */
using Redbus.Events;

namespace GameCore.Events
{
    public class ProgramSizeEvent : EventBase
    {
        public readonly int ProgramSize;

        public ProgramSizeEvent(int programSize)
        {
            ProgramSize = programSize;
        }
    }
}
