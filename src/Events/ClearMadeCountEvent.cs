/*
 * Data-free event type; publishing it carries no values.
 */
using Redbus.Events;

namespace GameCore.Events
{
    public class ClearMadeCountEvent : EventBase
    {
    }
}
