using System.Collections.Generic;

namespace CookGame.Scripts.Misc
{
    public static class ListExtensions
    {
        /// <summary>
        /// Removes the items from index to the end.
        /// </summary>
        public static void RemoveFrom<T>(this List<T> list, int index) => list.RemoveRange(index, list.Count - index);
    }
}
