/*
 * Keys for analytics records; the Sys-prefixed entries name device and system properties.
 */
namespace GameCore.Models
{
    public enum AnalyticsKey
    {
        SysDeviceModel,
        SysMemorySize,
        SysGraphicsMemorySize,
        SysGraphicsDeviceName,
        SysGraphicsShaderLevel,
        SysGraphicsDeviceVersion,
        SysOperatingSystem,
        SysProcessorType,
        SysProcessorCount,
        SysProcessorFrequency,
        SysUnityEditor,
        
        /// <summary>
        /// From here on, entries name session, level, playback and export events rather than
        /// hardware details.
        /// </summary>
        AverageFps,
        InputRecords,
        SessionStart,
        LevelStarted,
        SteamUser,
        LevelFinished,
        PlaybackStarted,
        LevelEnd,
        LevelStart,
        BuildFlavor,
        GifExported
    }
}
