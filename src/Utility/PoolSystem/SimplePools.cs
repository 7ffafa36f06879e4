using System;
using System.Collections.Generic;

namespace Utility.PoolSystem
{
    /// <summary>
    /// One shared pool per type. Instances are made through their parameterless constructor,
    /// public or not, and reused after Despawn.
    /// </summary>
    public static class SimplePools
    {
        private static readonly Dictionary<Type, Stack<object>> m_pools = new Dictionary<Type, Stack<object>>();

        public static T Spawn<T>(object param = null)
        {
            return (T)Spawn(typeof(T), param);
        }

        public static object Spawn(Type type, object param = null)
        {
            object obj;
            lock (m_pools)
            {
                obj = m_pools.TryGetValue(type, out var stack) && stack.Count > 0
                    ? stack.Pop()
                    : Activator.CreateInstance(type, true);
            }

            (obj as IPoolItem)?.OnSpawn(new PoolEventContext(param));
            return obj;
        }

        public static void Despawn(object obj)
        {
            if (obj == null) return;

            (obj as IPoolItem)?.OnDespawn(new PoolEventContext());
            lock (m_pools)
            {
                if (!m_pools.TryGetValue(obj.GetType(), out var stack))
                    m_pools.Add(obj.GetType(), stack = new Stack<object>());
                stack.Push(obj);
            }
        }

        /// <summary>
        /// Despawns every item of the collection, then empties it.
        /// </summary>
        public static void ClearCollection<T>(ICollection<T> collection)
        {
            foreach (var item in collection) Despawn(item);
            collection.Clear();
        }
    }
}
