/*
 * Event type without payload; the type alone is the signal.
 */
using Redbus.Events;

namespace GameCore.Events
{
    public class ObjectAddedOrRemovedEvent : EventBase
    {
    }
}
