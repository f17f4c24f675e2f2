/*
 * Process-wide static storage shared by states and input code: the chosen level index and
 * definition, the save slot index and a save override string.
 */
using CookGame.Scripts;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using GameCore.Phases;

namespace GameCore.FSM
{
    public class GameStateBlackboard
    {
        public static int LevelIndex;
        public static LevelDef Level;
        public static int SaveIndex;
        public static string SaveOverride;
    }
}
