/*
 * Data-free event type published on RedBus; the type is the whole message.
 */
using Redbus.Events;

namespace GameCore.Events
{
    public class BotCollisionEvent : EventBase
    {
    }
}
