/*
 * Gives the colour theme of the current level's location, or null when no level is set.
 */
using CookGame.Scripts.Misc;
using GameCore.FSM;

namespace GameCore.Extensions
{
  public static class ColorThemeExtensions
  {
    public static ColorTheme Current()
    {
      var level = GameStateBlackboard.Level;
      return level?.Location.ColorTheme();
    }
  }
}
