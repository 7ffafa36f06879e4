using System.Collections.Generic;

namespace Utility
{
    public static class ListEX
    {
        public static bool IsNullOrEmpty<T>(IList<T> list)
        {
            return list == null || list.Count == 0;
        }

        /// <summary>
        /// Adds the item unless the list holds it already.
        /// </summary>
        public static void AddUnique<T>(this List<T> list, T item)
        {
            if (!list.Contains(item)) list.Add(item);
        }

        /// <summary>
        /// The first item, or default when the list is empty.
        /// </summary>
        public static T TryGetFirst<T>(this IList<T> list)
        {
            return list.Count > 0 ? list[0] : default;
        }
    }
}
