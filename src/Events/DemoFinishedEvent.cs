/*
 * Event type with no data; the type alone is the signal.
 */
using Redbus.Events;

namespace GameCore.Events
{
    public class DemoFinishedEvent : EventBase
    {
    }
}
