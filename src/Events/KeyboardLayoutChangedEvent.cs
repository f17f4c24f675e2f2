/*
 * Event carrying a keyboard layout value that the constructor sets and a get-only property
 * exposes.
 */
using GameCore.UI.OptionsMenu;
using Redbus.Events;

namespace GameCore.Events
{
    public class KeyboardLayoutChangedEvent : EventBase
    {
        public KeyboardLayoutChangedEvent(KeyboardLayout keyboardLayout)
        {
            KeyboardLayout = keyboardLayout;
        }

        public KeyboardLayout KeyboardLayout { get; }
    }
}
