/*
 * Event carrying one game state value, fixed at construction and read-only.
 */
using Redbus.Events;

namespace GameCore.Events
{
    public class GameStateEvent : EventBase
    {
        public GameStateEvent(GameStateEnum state)
        {
            State = state;
        }

        public GameStateEnum State { get; }
    }
}
