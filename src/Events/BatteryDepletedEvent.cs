/*
 * Data-free event that CookObject publishes whenever a battery level is set below zero.
 */
using Redbus.Events;

namespace GameCore.Events
{
    public class BatteryDepletedEvent : EventBase
    {
    }
}
