/*
 * Event carrying a cook definition and a forward flag, both in readonly fields set by the
 * constructor.
 */
using CookGame.Scripts.Cook;
using Redbus.Events;

namespace GameCore.Events
{
    public class CookItemSellEvent : EventBase
    {
        public readonly CookDef CookDef;
        public readonly bool Forward;

        public CookItemSellEvent(CookDef cookDef, bool forward)
        {
            CookDef = cookDef;
            Forward = forward;
        }
    }
}
