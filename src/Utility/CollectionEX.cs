using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Utility.DataStructure;

namespace Utility
{
    public static class CollectionEX
    {
        /// <summary>
        /// Replaces the contents of the collection with the given items.
        /// </summary>
        public static void ClearAndAdd<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            collection.Clear();
            foreach (var item in items) collection.Add(item);
        }

        public static void Add<T>(this ICollection<T> collection, params T[] items)
        {
            foreach (var item in items) collection.Add(item);
        }

        public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
        {
            return collection == null || collection.Count == 0;
        }

        /// <summary>
        /// The item at the index, or default when the index is out of range.
        /// </summary>
        public static T TryGet<T>(this IList<T> list, int index)
        {
            return index >= 0 && index < list.Count ? list[index] : default;
        }

        public static ReadOnlyCollection<T> ToReadOnly<T>(this IList<T> list)
        {
            return new ReadOnlyCollection<T>(list);
        }

        public static ReadOnlyDictionary<TKey, TValue> ToReadOnly<TKey, TValue>(this IDictionary<TKey, TValue> dict)
        {
            return new ReadOnlyDictionary<TKey, TValue>(dict);
        }

        public static ReadOnlyDictionary<TKey, TValue> ToReadOnlyDictionary<TSource, TKey, TValue>(
            this IEnumerable<TSource> source, Func<TSource, TKey> getKey, Func<TSource, TValue> getValue)
        {
            return new ReadOnlyDictionary<TKey, TValue>(source.ToDictionary(getKey, getValue));
        }

        /// <summary>
        /// Adds the items; a null source adds nothing.
        /// </summary>
        public static void AddRangeOrNull<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            if (items == null) return;
            foreach (var item in items) collection.Add(item);
        }

        /// <summary>
        /// A read-only copy of the items.
        /// </summary>
        public static ReadOnlyCollection<T> ToReadOnly<T>(this IEnumerable<T> items)
        {
            return new ReadOnlyCollection<T>(items.ToList());
        }

        /// <summary>
        /// A read-only view of the set that follows its changes.
        /// </summary>
        public static ReadOnlySet<T> ToReadOnly<T>(this HashSet<T> set)
        {
            return new ReadOnlySet<T>(set);
        }

        public static ReadOnlySet<T> ToReadOnlySet<T>(this IEnumerable<T> items)
        {
            return new ReadOnlySet<T>(new HashSet<T>(items));
        }

        public static bool IsEmpty<T>(this ICollection<T> collection)
        {
            return collection.Count == 0;
        }
    }
}
