/*
 * Wraps string.IsNullOrEmpty and int.Parse as extension methods on string.
 */
namespace CookGame.Scripts.Misc
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string s) => string.IsNullOrEmpty(s);

        public static int AsInt(this string s) => int.Parse(s);
    }
}
