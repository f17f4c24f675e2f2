/*
 * Setters that return a changed copy, plus a conversion that places X and Y in a Vector3 with Z
 * zero; the caller's vector is never modified.
 */
using UnityEngine;

namespace GameCore.Extensions
{
    public static class Vector2Extensions
    {
        public static Vector2 WithX(this Vector2 v2, float x)
        {
            v2.x = x;
            return v2;
        }

        public static Vector2 WithY(this Vector2 v2, float y)
        {
            v2.y = y;
            return v2;
        }

        public static Vector3 ToVector3XY(this Vector2 v2)
        {
            return new Vector3(v2.x, v2.y, 0);
        }
    }
}
