/*
 * Gives out lists, sets, dictionaries and queues from SimplePools, so short-lived collections can
 * be reused. Each type extends its framework collection and adds Dispose, which sends it back to
 * the pool, so a using block returns it. OnDespawn clears it on the way back, so the next spawn
 * starts empty and OnSpawn has nothing to do.
 */
using System;
using System.Collections.Generic;
using Utility.PoolSystem;

namespace Utility
{
    /// <summary>
    /// Pooled temporary collections; dispose one to hand it back.
    /// </summary>
    public static class Buffers
    {
        public static List<T> SpawnList<T>()
        {
            return SimplePools.Spawn<List<T>>();
        }

        public static List<T> SpawnList<T>(IEnumerable<T> items)
        {
            // The list starts as an empty pooled one, and a null source leaves it empty instead of
            // throwing.
            var list = SpawnList<T>();
            if (items != null) list.AddRange(items);
            return list;
        }

        public static Set<T> SpawnSet<T>()
        {
            return SimplePools.Spawn<Set<T>>();
        }

        /// <summary>
        /// This shares its name with the framework List, so inside Buffers, List&lt;T&gt; means
        /// this pooled type; SpawnList returns it, and Queue works the same way.
        /// </summary>
        public class List<T> : System.Collections.Generic.List<T>, IDisposable, IPoolItem
        {
            public void Dispose() => SimplePools.Despawn(this);

            void IPoolItem.OnSpawn(PoolEventContext context)
            {
            }

            /// <summary>
            /// Clearing on return is what lets the next SpawnList hand this list out empty.
            /// </summary>
            void IPoolItem.OnDespawn(PoolEventContext context) => Clear();
        }

        public class Set<T> : HashSet<T>, IDisposable, IPoolItem
        {
            public void Dispose() => SimplePools.Despawn(this);

            void IPoolItem.OnSpawn(PoolEventContext context)
            {
            }

            void IPoolItem.OnDespawn(PoolEventContext context) => Clear();
        }

        public static Dict<TKey, TValue> SpawnDict<TKey, TValue>()
        {
            return SimplePools.Spawn<Dict<TKey, TValue>>();
        }

        public static Queue<T> SpawnQueue<T>()
        {
            return SimplePools.Spawn<Queue<T>>();
        }

        public class Dict<TKey, TValue> : Dictionary<TKey, TValue>, IDisposable, IPoolItem
        {
            public void Dispose() => SimplePools.Despawn(this);

            void IPoolItem.OnSpawn(PoolEventContext context)
            {
            }

            void IPoolItem.OnDespawn(PoolEventContext context) => Clear();
        }

        public class Queue<T> : System.Collections.Generic.Queue<T>, IDisposable, IPoolItem
        {
            public void Dispose() => SimplePools.Despawn(this);

            void IPoolItem.OnSpawn(PoolEventContext context)
            {
            }

            void IPoolItem.OnDespawn(PoolEventContext context) => Clear();
        }
    }
}
