/*
 * Event type with no data; publishing it is the whole message.
 */
using Redbus.Events;

namespace GameCore.Events
{
    public class LevelLoadedEvent : EventBase
    {
    }
}
