/*
 * Event carrying a location type, set once in the constructor and read-only.
 */
using CookGame.Scripts.Cook;
using Redbus.Events;

namespace GameCore.Events
{
    public class LocationChangeEvent : EventBase
    {
        public LocationChangeEvent(LocationType location)
        {
            Location = location;
        }

        public LocationType Location { get; }
    }
}
