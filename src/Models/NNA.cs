/*
 * Game milestones call the public methods, each passing a fixed AnalyticsKey and at most one
 * string value to Send, which writes one Unity log line per call.
 */
using UnityEngine;

namespace GameCore.Models
{
    /// <summary>
    /// Analytics facade; the service behind it only logs each event.
    /// </summary>
    public static class NNA
    {
        public static void SessionStart(string version) => Send(AnalyticsKey.SessionStart, version);
        public static void LevelStarted(string levelName) => Send(AnalyticsKey.LevelStarted, levelName);
        public static void LevelFinished() => Send(AnalyticsKey.LevelFinished);
        public static void PlaybackStarted() => Send(AnalyticsKey.PlaybackStarted);
        public static void GifExported() => Send(AnalyticsKey.GifExported);

        /// <summary>
        /// The value defaults to empty, so events such as LevelFinished log the key's name followed
        /// by a trailing space.
        /// </summary>
        private static void Send(AnalyticsKey key, string value = "")
        {
            Debug.Log($"Analytics: {key.Name()} {value}");
        }
    }
}
