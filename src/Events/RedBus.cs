/*
 * Wraps one static Redbus EventBus so any code can publish, subscribe and unsubscribe through
 * static calls. The bus exists only after a RedBus is constructed, and each construction replaces
 * it, so earlier subscriptions are dropped.
 */
using System;
using GameCore.Models;
using Redbus;
using Redbus.Events;

namespace GameCore.Events
{
    public class RedBus : GameModel
    {
        static EventBus eventBus;

        public RedBus() : base(true)
        {
            eventBus = new EventBus();
        }

        public static void DirectPublish<T>(T eventObj) where T : EventBase
        {
            eventBus.Publish(eventObj);
        }

        public static SubscriptionToken SubscribeWithoutCleanup<T>(Action<T> action) where T : EventBase
        {
            return eventBus.Subscribe(action);
        }

        public static void Unsubscribe(SubscriptionToken subscriptionToken)
        {
            eventBus.Unsubscribe(subscriptionToken);
        }
    }
}
