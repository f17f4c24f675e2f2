/*
 * Holds one level's settings as a Unity asset. Each array field starts as an empty array rather
 * than null, and Location starts at Europe.
 */
using CookGame.Scripts.Phases;
using UnityEngine;

namespace CookGame.Scripts.Cook
{
    /// <summary>
    /// One level: dishes to sell, menu limits, preset objects and messages.
    /// </summary>
    public class LevelDef : ScriptableObject
    {
        public LevelRequirement[] Requirements = new LevelRequirement[0];
        public CookDef[] CustomProducers = new CookDef[0];
        public LevelConstraint[] Constraints = new LevelConstraint[0];
        public string[] SavedData = new string[0];
        public bool HasTutorial;
        public bool SkipHistogram;
        public int MaxCmdSingleBot;
        public int MaxCmdAllBots;
        /// <summary>
        /// Europe is one of the four region values that also have a ColorTheme field in Settings.
        /// </summary>
        public LocationType Location = LocationType.Europe;
        public string MessageDescription;
        public string EndMessageTitle;
        public string EndMessageDescription;
        public string[] ToDisable = new string[0];
        public int[] ToDisableControls = new int[0];
        public string[] ToDisableExtraMenuItems = new string[0];
        public string[] ToDisableMenuLines = new string[0];
    }
}
