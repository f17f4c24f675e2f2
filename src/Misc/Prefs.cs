/*
 * Persists game progress: the selected level and save slot go through Unity PlayerPrefs, while the
 * furthest level reached lives in a text file under the saves folder, at paths built by
 * SaveFileDetails. Reading MaxLevelReached tries the current file first, then the legacy file, and
 * only then an older PlayerPrefs value. When it falls back to PlayerPrefs, it copies that value
 * into the current file so later reads find it there.
 */
using CookGame.Scripts.Cook.Kitchen.Views;
using CookGame.Scripts.Misc;
using UnityEngine;

namespace GameCore.Misc
{
    public static class Prefs
    {
        private const string SelectedLevelKey = "nn_levelSelected";
        private const string SelectedSaveKey = "nn_saveSelected";
        /// <summary>
        /// Demo and full-game progress use separate PlayerPrefs keys; the demo key gets a "_demo"
        /// suffix.
        /// </summary>
        private static string MaxLevelReachedKey => "nn_maxLevelReached" + 
                                                     (Settings.Instance.ProgressionIsFullGame ? "" : "_demo");

        /// <summary>
        /// With save false, the value is not flushed to disk here; PlayerPrefs writes it on a later
        /// Save or on a normal application quit.
        /// </summary>
        public static void SetInt(string key, int value, bool save = true)
        {
            PlayerPrefs.SetInt(key, value);
            if (save)
            {
                PlayerPrefs.Save();
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }
        
        public static int MaxLevelReached
        {
            get
            {
                if (Settings.Instance.Progression.name.Contains("Tests"))
                {
                    return 9999;
                }
                var fileName = SaveFileDetails.GlobalSaveFileName();
                var fileNameLegacy = SaveFileDetails.GlobalSaveFileNameLegacy();
                int index = -1; 
                if (System.IO.File.Exists(fileName))
                {
                    // A file that fails to parse leaves index at 0 rather than -1, so the
                    // PlayerPrefs fallback below runs only when neither file exists or a file
                    // holds a negative number.
                    int.TryParse(System.IO.File.ReadAllText(fileName).Trim(), out index);
                }
                else if (System.IO.File.Exists(fileNameLegacy))
                {
                    int.TryParse(System.IO.File.ReadAllText(fileNameLegacy).Trim(), out index);
                }
                if (index < 0)
                {
                    index = GetInt(MaxLevelReachedKey, 0);
                    if (index > 0)
                    {
                        // Migrates the old PlayerPrefs value into the current file; a stored 0 is
                        // not written, and with nothing stored the getter returns 0.
                        MaxLevelReached = index;
                    }
                }

                return index;
            }
            set
            {
                SaveFileDetails.EnsureSavesFolderExists();
                // File.Delete does not throw when the legacy file is absent, but it needs the
                // folder, which the line above creates.
                System.IO.File.Delete(SaveFileDetails.GlobalSaveFileNameLegacy());
                System.IO.File.WriteAllText(SaveFileDetails.GlobalSaveFileName(), value.ToString());
            }
        }
        
        public static int LevelIndex
        {
            // Returns -1 when the key was never set.
            get => GetInt(SelectedLevelKey, -1); 
            set => SetInt(SelectedLevelKey, value);
        }
        
        public static int SaveIndex
        {
            get => GetInt(SelectedSaveKey, -1);
            set => SetInt(SelectedSaveKey, value);
        }
    }
}
