using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Utility.DataStructure.SmartCollection
{
    public abstract partial class BaseSmartCollection<T>
    {
        /// <summary>
        /// A view of the items grouped by a key taken from each item when the view is read.
        /// </summary>
        protected Grouped<TKey> GroupBy<TKey>(Func<T, TKey> getKey)
        {
            return new Grouped<TKey>(this, getKey);
        }

        public class Grouped<TKey>
        {
            private readonly BaseSmartCollection<T> m_owner;
            private readonly Func<T, TKey> m_getKey;

            internal Grouped(BaseSmartCollection<T> owner, Func<T, TKey> getKey)
            {
                m_owner = owner;
                m_getKey = getKey;
            }

            /// <summary>
            /// The items whose key is now equal to key, in collection order; empty for a key that
            /// no item has. A null key gives the items whose key is null.
            /// </summary>
            public Group this[TKey key] => new Group(m_owner, m_owner.Where(item => HasKey(item, key)).ToList());

            public int GetItemCount(TKey key) => m_owner.Count(item => HasKey(item, key));

            /// <summary>
            /// Removes from the collection the items whose key is null.
            /// </summary>
            public void RemoveAllInvalid()
            {
                foreach (var item in m_owner.Where(item => m_getKey(item) == null).ToList()) m_owner.Remove(item);
            }

            private bool HasKey(T item, TKey key) => EqualityComparer<TKey>.Default.Equals(m_getKey(item), key);
        }

        /// <summary>
        /// The items of one key, as they were when the group was taken.
        /// </summary>
        public class Group : IEnumerable<T>
        {
            private readonly BaseSmartCollection<T> m_owner;
            private readonly List<T> m_items;

            internal Group(BaseSmartCollection<T> owner, List<T> items)
            {
                m_owner = owner;
                m_items = items;
            }

            public int Count => m_items.Count;

            /// <summary>
            /// Removes the group's items from the collection.
            /// </summary>
            public void RemoveAll()
            {
                foreach (var item in m_items) m_owner.Remove(item);
                m_items.Clear();
            }

            public IEnumerator<T> GetEnumerator() => m_items.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
