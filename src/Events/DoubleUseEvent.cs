/*
 * Event that CookObject publishes when UsedThisTurn is set true twice; it carries that object.
 */
using GameCore.Core;
using Redbus.Events;

namespace GameCore.Events
{
    public class DoubleUseEvent : EventBase
    {
        public CookObject CookObject { get; }

        public DoubleUseEvent(CookObject cookObject)
        {
            CookObject = cookObject;
        }
    }
}
