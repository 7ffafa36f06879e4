/*
 * Wraps a set as an IReadOnlyCollection with Contains, passing every call straight through, so
 * readers see later changes to the wrapped set but cannot add or remove through it.
 */
using System.Collections;
using System.Collections.Generic;

namespace Utility.DataStructure
{
    /// <summary>
    /// A read-only view of a set.
    /// </summary>
    public class ReadOnlySet<T> : IReadOnlyCollection<T>
    {
        private readonly ISet<T> m_set;

        public ReadOnlySet(ISet<T> set)
        {
            m_set = set;
        }

        public int Count => m_set.Count;

        public bool Contains(T item) => m_set.Contains(item);

        public IEnumerator<T> GetEnumerator() => m_set.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
