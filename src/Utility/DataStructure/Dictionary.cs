using System.Collections.Generic;

namespace Utility.DataStructure
{
    /// <summary>
    /// A two-level dictionary: values by a first and a second key. It reads and writes in JSON as
    /// nested objects.
    /// </summary>
    public class Dictionary<TKey1, TKey2, TValue> : Dictionary<TKey1, Dictionary<TKey2, TValue>>
    {
        public TValue this[TKey1 key1, TKey2 key2]
        {
            get => this[key1][key2];
            set
            {
                if (!TryGetValue(key1, out var inner)) Add(key1, inner = new Dictionary<TKey2, TValue>());
                inner[key2] = value;
            }
        }

        public bool ContainsKey(TKey1 key1, TKey2 key2)
        {
            return TryGetValue(key1, out var inner) && inner.ContainsKey(key2);
        }

        public bool TryGetValue(TKey1 key1, TKey2 key2, out TValue value)
        {
            value = default;
            return TryGetValue(key1, out var inner) && inner.TryGetValue(key2, out value);
        }

        /// <summary>
        /// Removes the value; a first key left with no values goes too.
        /// </summary>
        public bool Remove(TKey1 key1, TKey2 key2)
        {
            if (!TryGetValue(key1, out var inner) || !inner.Remove(key2)) return false;
            if (inner.Count == 0) Remove(key1);
            return true;
        }
    }
}
