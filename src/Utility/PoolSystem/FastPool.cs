using System.Collections.Generic;

namespace Utility.PoolSystem
{
    /// <summary>
    /// A pool of its own for one type, for hot paths; calls the IPoolItem hooks like SimplePools.
    /// </summary>
    public class FastPool<T> where T : class, new()
    {
        private readonly Stack<T> m_items = new Stack<T>();

        public T Spawn()
        {
            var item = m_items.Count > 0 ? m_items.Pop() : new T();
            (item as IPoolItem)?.OnSpawn(new PoolEventContext());
            return item;
        }

        public void Despawn(T item)
        {
            if (item == null) return;
            (item as IPoolItem)?.OnDespawn(new PoolEventContext());
            m_items.Push(item);
        }
    }
}
