/*
 * Maps each of the four location types to its theme in Settings.Instance; any other value yields
 * null, which ColorThemeExtensions.Current passes on to its callers.
 */
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;

namespace GameCore.Extensions
{
  public static class LocationTypeExtensions
  {
    public static ColorTheme ColorTheme(this LocationType location)
    {
      switch (location)
      {
        case LocationType.Europe: return Settings.Instance.EuropeTheme;
        case LocationType.Asia: return Settings.Instance.AsiaTheme;
        case LocationType.Americas: return Settings.Instance.AmericasTheme;
        case LocationType.Egypt: return Settings.Instance.EgyptTheme;
        default: return null;
      }
    }
  }
}
