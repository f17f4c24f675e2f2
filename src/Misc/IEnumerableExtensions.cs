using System;
using System.Collections.Generic;
using System.Linq;

namespace CookGame.Scripts.Misc
{
    public static class IEnumerableExtensions
    {
        public static void Each<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
        }

        public static void EachWithIndex<T>(this IEnumerable<T> source, Action<T, int> action)
        {
            var i = 0;
            foreach (var item in source) action(item, i++);
        }

        /// <summary>
        /// Walks from the last item to the first.
        /// </summary>
        public static void ReverseEach<T>(this IList<T> source, Action<T> action)
        {
            for (var i = source.Count - 1; i >= 0; i--) action(source[i]);
        }

        /// <summary>
        /// A null sequence counts as empty.
        /// </summary>
        public static bool Empty<T>(this IEnumerable<T> source) => source == null || !source.Any();

        public static IEnumerable<T> NotNull<T>(this IEnumerable<T> source) where T : class => source.Where(x => x != null);

        /// <summary>
        /// Keeps the first occurrence of each item, in the original order.
        /// </summary>
        public static IEnumerable<T> DistinctPreservingOrder<T>(this IEnumerable<T> source)
        {
            var seen = new HashSet<T>();
            return source.Where(seen.Add);
        }

        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }

        /// <summary>
        /// -1 when the item is absent.
        /// </summary>
        public static int IndexOf<T>(this T[] array, T item) => Array.IndexOf(array, item);
    }
}
