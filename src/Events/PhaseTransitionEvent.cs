/*
 * Event carrying a phase transition in a public field that, unlike the other payloads here, stays
 * writable.
 */
using GameCore.Phases;
using Redbus.Events;

namespace GameCore.Events
{
    public class PhaseTransitionEvent : EventBase
    {
        public GamePhaseTransition transition;

        public PhaseTransitionEvent(GamePhaseTransition transition)
        {
            this.transition = transition;
        }
    }
}
