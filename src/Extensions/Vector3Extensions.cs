/*
 * Converts Vector3 values to 2D pairs and returns copies with chosen components replaced. Vectors
 * are structs passed by value, so the caller's vector stays unchanged and the result must be used.
 */
using UnityEngine;

namespace GameCore.Extensions
{
    public static class Vector3Extensions
    {
        public static Vector2 ToVector2XZ(this Vector3 v3)
        {
            return new Vector2(v3.x, v3.z);
        }

        public static Vector2 ToVector2XY(this Vector3 v3)
        {
            return new Vector2(v3.x, v3.y);
        }

        /// <summary>
        /// Measures distance on the ground plane, so height in Y adds nothing; (0,5,0) to (3,0,4)
        /// gives 5.
        /// </summary>
        public static float Distance2D(this Vector3 v3, Vector3 other)
        {
            return Vector2.Distance(v3.ToVector2XZ(), other.ToVector2XZ());
        }

        public static Vector3 WithX(this Vector3 v3, float x)
        {
            v3.x = x;
            return v3;
        }

        public static Vector3 WithY(this Vector3 v3, float y)
        {
            v3.y = y;
            return v3;
        }

        public static Vector3 WithZ(this Vector3 v3, float z)
        {
            v3.z = z;
            return v3;
        }

        public static Vector3 WithXZ(this Vector3 v3, float x, float z)
        {
            v3.x = x;
            v3.z = z;
            return v3;
        }
    }
}
