/*
 * Static mouse registry. It maps view objects to the action id a left click on them counts as,
 * keeps a clickable flag per view, and reports whether the mouse moved this frame.
 */
using System.Collections.Generic;
using CookGame.Scripts.Misc;
using UnityEngine;

namespace GameCore.Input
{
    public class MouseInput
    {
        public static bool MouseMovedThisFrame => GameInput.Instance.GetAxis2D(RewiredAction.MousePositionX, RewiredAction.MousePositionY).magnitude > 0f;
        public static Dictionary<GameObject, int> viewToRewiredActionId = new Dictionary<GameObject, int>();
        public static Dictionary<GameObject, bool> viewClickable = new Dictionary<GameObject, bool>();
    }
}
