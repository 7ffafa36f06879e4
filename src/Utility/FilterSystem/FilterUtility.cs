using System.Collections.Generic;

namespace Utility.FilterSystem
{
    public static class FilterUtility
    {
        /// <summary>
        /// True when every filter matches the item; no filters match everything.
        /// </summary>
        public static bool MatchAll<T>(IEnumerable<IFilter<T>> filters, T item)
        {
            foreach (var filter in filters)
            {
                if (!filter.Match(item)) return false;
            }

            return true;
        }
    }
}
