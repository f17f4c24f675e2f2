/*
 * Event pairing a bot cook object with an integer index, both fixed at construction and exposed
 * through privately set properties.
 */
using GameCore.Core;
using Redbus.Events;

namespace GameCore.Events
{
    public class BotTimelineClickEvent : EventBase
    {
        public BotTimelineClickEvent(CookObject bot, int index)
        {
            Bot = bot;
            this.index = index;
        }

        public CookObject Bot { get; private set; }

        public int index { get; private set; }
    }
}
