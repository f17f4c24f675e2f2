/*
 * Builds relative paths under the "saves" folder: per-slot save files whose names combine the
 * progression name, the current level's requirements and the slot number, and global files holding
 * the furthest level reached. Each path has a legacy twin built from the progression's LegacyName.
 * In exhibition builds run outside the editor, a time-based prefix is added to per-slot names and
 * ResetSavePrefix replaces it, so earlier save files stop being found.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using CookGame.Scripts.Cook.KitchenFactory;
using CookGame.Scripts.Misc;
using GameCore.FSM;
using UnityEngine;

namespace GameCore.Misc
{
    public static class SaveFileDetails
    {
        public const string SavesFolder = "saves";
        public const string SaveFileNamePrefix = "nn";
        public const string SaveFileNameSuffix = ".sav5";

        private static readonly bool ShouldResetSaves = GameMain.EXHIBITION_MODE && !DefaultNamespace.CompileFlags.UNITY_EDITOR;

        /// <summary>
        /// Empty outside exhibition builds, so names then carry no prefix.
        /// </summary>
        private static string SavePrefix = ShouldResetSaves ? DateTime.Now.Ticks.ToString() : "";
        public static void ResetSavePrefix()
        {
            if (ShouldResetSaves)
            {
                SavePrefix = DateTime.Now.Ticks.ToString();
            }
        }

        public static string SafeFileName(string s)
        {
            foreach (var invalidFileNameChar in Path.GetInvalidFileNameChars())
            {
                s = s.Replace(invalidFileNameChar, '_');
            }
            return s;
        }

        public static string ReqsToString()
        {
            var sb = new StringBuilder();
            // Example: with an empty prefix and requirements of 2 "Soup" and 1 "Tea", the result
            // is "__2xSoup_1xTea".
            sb.Append("_").Append(SavePrefix);
            GameStateBlackboard.Level.Requirements.Each(x => 
                sb.Append("_").Append(x.Quantity).Append('x')
                    .Append(SafeFileName(x.Requirement.name)));
            return sb.ToString();
        }
        
        public static void EnsureSavesFolderExists()
        {
            if (!Directory.Exists(SavesFolder))
            {
                Directory.CreateDirectory(SavesFolder);
            }
        }

        /// <summary>
        /// An index below 0 falls back to the save slot held in GameStateBlackboard.
        /// </summary>
        public static string SaveFileName(int index = -1)
        {
            if (index < 0)
            {
                index = GameStateBlackboard.SaveIndex;
            }
            return SaveFileName(index, Settings.Instance.Progression.name);
        }
        
        public static string SaveFileNameLegacy(int index = -1)
        {
            if (index < 0)
            {
                index = GameStateBlackboard.SaveIndex;
            }
            return SaveFileName(index, Settings.Instance.Progression.LegacyName);
        }

        public static string SaveFileName(int saveIndex, string name)
        {
            // Slot 0 gets no label, so it shares a name with the unlabeled form; e.g. progression
            // "Main", requirements "__2xSoup" and slot 3 give "saves" joined with
            // "nn_Main__2xSoup_3.sav5".
            var label = saveIndex > 0 ? $"_{saveIndex}" : "";
            return Path.Combine(SavesFolder, SaveFileNamePrefix + "_" + name + ReqsToString() + label + SaveFileNameSuffix);
        }
        
        public static string GlobalSaveFileName()
        {
            return Path.Combine(SavesFolder, Settings.Instance.Progression.name + "_max.sav");
        }
        
        public static string GlobalSaveFileNameLegacy()
        {
            return Path.Combine(SavesFolder, Settings.Instance.Progression.LegacyName + "_max.sav");
        }
    }
}
