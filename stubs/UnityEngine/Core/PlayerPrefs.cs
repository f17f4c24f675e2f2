// Stand-in for UnityEngine's PlayerPrefs: int values kept in PlayerPrefs.txt (key<TAB>value lines) in the current directory.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static Dictionary<string, int> s_values;

        private static Dictionary<string, int> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, int>();
                if (File.Exists(FileName))
                    foreach (var line in File.ReadAllLines(FileName))
                    {
                        var parts = line.Split('\t');
                        if (parts.Length == 2 && int.TryParse(parts[1], out var v)) s_values[parts[0]] = v;
                    }
                return s_values;
            }
        }

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        /// <summary>
        /// Only Save writes the file, while Unity also saves on quit.
        /// </summary>
        public static void Save() => File.WriteAllLines(FileName, Values.Select(x => x.Key + "\t" + x.Value));
    }
}
