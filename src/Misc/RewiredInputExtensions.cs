/*
 * Extension methods on a Rewired Player that tell whether the joystick or the keyboard was used
 * last.
 */
using Rewired;
using UnityEngine;

namespace GameCore.Misc
{
    public static class RewiredInputExtensions
    {
        public static bool JoystickMoved(this Player input)
        {
            foreach (var arbitraryController in input.controllers.Joysticks)
            {
                // A joystick counts only if it was active after the keyboard and within the last
                // second of unscaled time.
                if (input.controllers.Keyboard.GetLastTimeActive() < arbitraryController.GetLastTimeActive()
                    && ReInput.time.unscaledTime - arbitraryController.GetLastTimeActive() < 1.0)
                {
                    return true;
                }
            }

            return false;
        }
        
        public static bool KeyboardMoved(this Player input)
        {
            return input.controllers.Keyboard.GetAnyButtonDown();
        }
    }
}
