/*
 * Keeps its items in a list and runs the subclass's OnUpdate before Count or enumeration returns,
 * so every read sees refreshed contents; the base Add, Remove and Clear change the list directly
 * without updating. The m_updating flag makes a read from inside OnUpdate see the list as it
 * stands instead of recursing into another update.
 */
using System.Collections;
using System.Collections.Generic;

namespace Utility.DataStructure.SmartCollection
{
    /// <summary>
    /// A collection that brings itself up to date (OnUpdate) before it is read. Update is
    /// re-entrant: a call made while updating does nothing.
    /// </summary>
    public abstract partial class BaseSmartCollection<T> : IEnumerable<T>
    {
        private readonly List<T> m_items = new List<T>();
        private bool m_updating;

        public void Update()
        {
            if (m_updating) return;
            m_updating = true;
            try
            {
                OnUpdate();
            }
            finally
            {
                // Reset in finally, so an exception from OnUpdate does not leave every later
                // Update skipped.
                m_updating = false;
            }
        }

        protected virtual void OnUpdate()
        {
        }

        public virtual void Add(T item)
        {
            m_items.Add(item);
        }

        public virtual bool Remove(T item)
        {
            return m_items.Remove(item);
        }

        public virtual void Clear()
        {
            m_items.Clear();
        }

        public int Count
        {
            get
            {
                Update();
                return m_items.Count;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            Update();
            return m_items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
