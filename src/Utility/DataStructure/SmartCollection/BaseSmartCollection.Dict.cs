using System;
using System.Collections.Generic;

namespace Utility.DataStructure.SmartCollection
{
    public abstract partial class BaseSmartCollection<T>
    {
        /// <summary>
        /// A view of the items by a key taken from each item when the view is read.
        /// </summary>
        protected Dict<TKey> DictBy<TKey>(Func<T, TKey> getKey)
        {
            return new Dict<TKey>(this, getKey);
        }

        public class Dict<TKey>
        {
            private readonly BaseSmartCollection<T> m_owner;
            private readonly Func<T, TKey> m_getKey;

            internal Dict(BaseSmartCollection<T> owner, Func<T, TKey> getKey)
            {
                m_owner = owner;
                m_getKey = getKey;
            }

            /// <summary>
            /// The first item whose key is now equal to key, or default when none has it.
            /// </summary>
            public T TryGetValue(TKey key)
            {
                TryGetValue(key, out T item);
                return item;
            }

            public bool TryGetValue(TKey key, out T item)
            {
                foreach (T each in m_owner)
                {
                    if (EqualityComparer<TKey>.Default.Equals(m_getKey(each), key))
                    {
                        item = each;
                        return true;
                    }
                }
                item = default;
                return false;
            }
        }
    }
}
