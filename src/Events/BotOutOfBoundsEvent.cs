/*
 * Event type with no payload; subscribers react to its type alone.
 */
using Redbus.Events;

namespace GameCore.Events
{
    public class BotOutOfBoundsEvent : EventBase
    {
    }
}
