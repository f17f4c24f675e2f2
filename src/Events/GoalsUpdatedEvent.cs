/*
 * Event carrying the level requirements array; the reference is stored as given, so the array's
 * contents can still change.
 */
using CookGame.Scripts.Phases;
using Redbus.Events;

namespace GameCore.Events
{
    public class GoalsUpdatedEvent : EventBase
    {
        public LevelRequirement[] Requirements { get; }

        public GoalsUpdatedEvent(LevelRequirement[] requirements)
        {
            Requirements = requirements;
        }
    }
}
