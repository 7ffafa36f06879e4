/*
 * Extension helpers that build three results from the two draws of an IRandomSource: a float in a
 * range, a uniform pick from a list, and a weighted pick. The weighted pick falls back to the
 * uniform pick when no weight is positive.
 */
using System;
using System.Collections.Generic;

namespace Utility.Random
{
    public static class RandomExtension
    {
        public static float GetFloat(this IRandomSource rnd, float min, float max)
        {
            return (float)(min + (max - min) * rnd.GetDouble());
        }

        public static T GetItem<T>(this IRandomSource rnd, IList<T> list)
        {
            return list.Count == 0 ? default : list[rnd.GetInt(0, list.Count - 1)];
        }

        /// <summary>
        /// An item picked with a chance in proportion to its weight; default for an empty list.
        /// </summary>
        public static T GetItem_Weighted<T>(this IRandomSource rnd, IList<T> list, Func<T, float> getWeight)
        {
            float total = 0;
            foreach (var item in list) total += Math.Max(0, getWeight(item));
            if (list.Count == 0) return default;
            if (total <= 0) return rnd.GetItem(list);

            var point = rnd.GetDouble() * total;
            foreach (var item in list)
            {
                // Example: weights 1 and 3 give a total of 4. A draw of 0.5 sets point to 2, which
                // becomes 1 after the first item and -2 at the second, so the second item is
                // picked.
                point -= Math.Max(0, getWeight(item));
                if (point < 0) return item;
            }

            return list[list.Count - 1];
        }
    }
}
