/*
 * Wraps a predicate as a pooled IFilter: Spawn takes an instance from the shared pools and stores
 * the function, Match calls it, and despawning drops the function reference.
 */
using System;
using Utility.PoolSystem;

namespace Utility.FilterSystem
{
    /// <summary>
    /// A pooled filter that asks a function.
    /// </summary>
    public class DelegateFilter<T> : PoolItem, IFilter<T>
    {
        private Func<T, bool> m_func;

        public static DelegateFilter<T> Spawn(Func<T, bool> func)
        {
            var filter = SimplePools.Spawn<DelegateFilter<T>>();
            filter.m_func = func;
            return filter;
        }

        public bool Match(T item) => m_func(item);

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            m_func = null;
        }
    }
}
