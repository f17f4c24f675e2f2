/*
 * Data-free event type; subscribers react to its type alone.
 */
using Redbus.Events;

namespace GameCore.Events
{
    public class LogInputToAnalytics : EventBase
    {
    }
}
