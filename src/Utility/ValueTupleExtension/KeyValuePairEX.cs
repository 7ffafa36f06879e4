using System.Collections.Generic;

namespace ValueTupleExtension
{
    public static class KeyValuePairEX
    {
        /// <summary>
        /// Lets `foreach (var (key, value) in dict)` split a pair on profiles whose KeyValuePair
        /// has no Deconstruct of its own (where it has one, that one is used).
        /// </summary>
        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }
    }
}
