/*
 * Event carrying one integer metric value, set in the constructor and read-only to others.
 */
using Redbus.Events;

namespace GameCore.Events
{
    public class BotAreaMetricEvent : EventBase
    {
        public BotAreaMetricEvent(int metricValue)
        {
            this.metricValue = metricValue;
        }

        public int metricValue { get; private set; }
    }
}
