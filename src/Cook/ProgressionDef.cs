using UnityEngine;

namespace CookGame.Scripts.Cook
{
    /// <summary>
    /// An ordered list of levels.
    /// </summary>
    public class ProgressionDef : ScriptableObject
    {
        public string LegacyName;
        public LevelDef[] Levels = new LevelDef[0];
    }
}
