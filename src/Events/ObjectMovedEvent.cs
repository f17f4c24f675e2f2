/*
 * Data-free event type published on the bus with no values.
 */
using Redbus.Events;

namespace GameCore.Events
{
    public class ObjectMovedEvent : EventBase
    {
    }
}
