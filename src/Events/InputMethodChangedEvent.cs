/*
 * Event carrying one flag, WasController, fixed at construction and read-only afterwards.
 */
using Redbus.Events;

namespace GameCore.Events
{
    public class InputMethodChangedEvent : EventBase
    {
        public bool WasController { get; }

        public InputMethodChangedEvent(bool wasController)
        {
            WasController = wasController;
        }
    }
}
