using System.Collections.Generic;
using Utility.PoolSystem;

namespace Utility.DataStructure
{
    /// <summary>
    /// Items by key, spawned from the shared pools when first asked for and despawned on Clear.
    /// </summary>
    public class PooledAutoItemDictionary<TKey, TItem> where TItem : class, new()
    {
        private readonly Dictionary<TKey, TItem> m_dict = new Dictionary<TKey, TItem>();

        public ICollection<TItem> Values => m_dict.Values;

        /// <summary>
        /// The item of the key; with autoCreate a missing one is spawned, without it null.
        /// </summary>
        public TItem Get(TKey key, bool autoCreate)
        {
            if (!m_dict.TryGetValue(key, out var item) && autoCreate)
            {
                item = SimplePools.Spawn<TItem>();
                m_dict.Add(key, item);
            }

            return item;
        }

        public void Clear()
        {
            foreach (var item in m_dict.Values) SimplePools.Despawn(item);
            m_dict.Clear();
        }
    }
}
