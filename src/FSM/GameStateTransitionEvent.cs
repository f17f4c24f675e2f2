/*
 * Bus event carrying the name of a requested state transition. The forward and back names are
 * constants, each with a shared instance. Any other string, such as play or pause, can also be
 * sent.
 */
using Redbus.Events;

namespace GameCore.FSM
{
    public class GameStateTransitionEvent : EventBase
    {
        public const string FORWARD_KEY = "forward";
        public const string BACK_KEY = "back";
        
        public static GameStateTransitionEvent Forward = new GameStateTransitionEvent(FORWARD_KEY);
        public static GameStateTransitionEvent Back = new GameStateTransitionEvent(BACK_KEY);
        
        public string Transition;

        public GameStateTransitionEvent(string transition)
        {
            Transition = transition;
        }
    }
}
