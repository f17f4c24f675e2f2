/*
 * Gives an AnalyticsKey value its enum member name through Enum.GetName, which yields null for a
 * value with no named member.
 */
using System;
using GameCore.Misc;

namespace GameCore.Models {
    public static class AnalyticsKeyExtensions {
        public static string Name(this AnalyticsKey key)
        {
            return Enum.GetName(typeof(AnalyticsKey), key);
        }
    }
}
