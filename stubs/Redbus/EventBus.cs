// Stand-in for the Redbus event bus package: synchronous publish to the subscribers of the event's type.
using System;
using System.Collections.Generic;
using System.Linq;
using Redbus.Events;

namespace Redbus.Events
{
    public abstract class EventBase
    {
    }
}

namespace Redbus
{
    public class SubscriptionToken
    {
        internal SubscriptionToken(Type eventType) => EventType = eventType;

        internal Type EventType { get; }
    }

    public class EventBus
    {
        /// <summary>
        /// No lock guards this table, whereas Redbus locks its subscription list, so this stub
        /// expects subscribe, unsubscribe and publish on one thread.
        /// </summary>
        private readonly Dictionary<Type, List<(SubscriptionToken token, Action<object> action)>> subscribers = new();

        public SubscriptionToken Subscribe<TEvent>(Action<TEvent> action) where TEvent : EventBase
        {
            var token = new SubscriptionToken(typeof(TEvent));
            if (!subscribers.TryGetValue(typeof(TEvent), out var list))
                subscribers[typeof(TEvent)] = list = new();
            list.Add((token, e => action((TEvent) e)));
            return token;
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            if (token != null && subscribers.TryGetValue(token.EventType, out var list))
                list.RemoveAll(s => s.token == token);
        }

        public void Publish<TEvent>(TEvent eventItem) where TEvent : EventBase
        {
            // A snapshot: handlers may subscribe or unsubscribe while the event is delivered.
            if (eventItem == null || !subscribers.TryGetValue(typeof(TEvent), out var list)) return;
            foreach (var (token, action) in list.ToList())
                if (list.Contains((token, action))) action(eventItem);
        }
    }
}
