using System.Collections.Generic;

namespace Utility
{
    public static class DictionaryEX
    {
        /// <summary>
        /// The value of the key, or default when it is missing; with assertExist a missing key
        /// throws.
        /// </summary>
        public static TValue TryGetValue<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key,
            bool assertExist = false)
        {
            if (key != null && dict.TryGetValue(key, out var value)) return value;
            if (assertExist) throw new KeyNotFoundException($"Key not found: {key}");
            return default;
        }

        /// <summary>
        /// Adds the pairs whose keys are not in the dictionary yet.
        /// </summary>
        public static void AddRangeUnique<TKey, TValue>(this IDictionary<TKey, TValue> dict,
            IEnumerable<KeyValuePair<TKey, TValue>> pairs)
        {
            foreach (var pair in pairs)
            {
                if (!dict.ContainsKey(pair.Key)) dict.Add(pair.Key, pair.Value);
            }
        }
    }
}
