/*
 * Static state shared between UI and playback: selected entity, command index and program metrics,
 * layout cursor, bot movement coordinates and playback speed selection. Playback speed comes from
 * an index into the settings' BPM table, clamped so it always stays in range.
 */
using CookGame.Scripts.Misc;
using GameCore.Commands;
using GameCore.Core;
using GameCore.Models;
using UnityEngine;

namespace GameCore.UI
{
    public static class Blackboard
    {
        public static CookEntity SelectedCookEntity;

        public static float BBCmdIndex;
        /// <summary>
        /// Floors the fractional index, e.g. 2.7 gives 2.
        /// </summary>
        public static int BBCmdIndexInt => Mathf.FloorToInt(BBCmdIndex);
        public static int BBMetricProgramSize;
        public static int BBMetricTotalCycles;
        public static int BBMetricBotArea;
        public static string BBHistogramLines;

        public static int LayoutCursorX;
        public static int LayoutCursorY;

        private static int BotMoveFrameCount;
        public static float BotMoveX;
        public static float BotMoveY;

        public static int PlaybackBpmIndex;
        public static int PlaybackExtraBpmIndex;
        
        public static bool SlowPlaybackSpeed;
        public static bool PlaybackStartStep { get; set; }
        public static double DspStartTime;
        public static int DspStartIndex;

        /// <summary>
        /// Extra steps actually applied after clamping; e.g. with 5 BPM values, base 2, extra 3,
        /// not slow: safe index is clamp(6,0,4)=4, so this returns 4-2-1=1.
        /// </summary>
        public static int ActualPlaybackExtraBpmIndex => SafePlaybackBpmIndex - PlaybackBpmIndex - (SlowPlaybackSpeed ? 0 : 1);
        /// <summary>
        /// When not in slow mode one step is added, and the sum is clamped to the table bounds.
        /// </summary>
        public static int SafePlaybackBpmIndex => Mathf.Clamp(PlaybackBpmIndex + PlaybackExtraBpmIndex + (SlowPlaybackSpeed ? 0 : 1),
            0, Settings.Instance.PlaybackSpeed.BpmValues.Length - 1);

        /// <summary>
        /// Converts beats per minute to beats per second, e.g. 120 gives 2.
        /// </summary>
        public static float ComputedSpeed => Settings.Instance.PlaybackSpeed.BpmValues[SafePlaybackBpmIndex] / 60f;

        public static void SetBotMoveXY(CookObject cookObject)
        {
            // Only the first call in a frame records a position; later calls in the same frame are
            // ignored.
            if (BotMoveFrameCount >= Time.frameCount) return;

            BotMoveFrameCount = Time.frameCount;
            BotMoveX = cookObject.position.x;
            // World z is stored as the Y value because movement lies on the ground plane.
            BotMoveY = cookObject.position.z;
        }

        public static void ResetBB()
        {
            // Only the command index is reset; metrics and playback fields keep their values.
            BBCmdIndex = 0;
        }
    }
}
