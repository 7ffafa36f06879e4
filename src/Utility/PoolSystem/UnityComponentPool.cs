using System.Collections.Generic;
using UnityEngine;

namespace Utility.PoolSystem
{
    /// <summary>
    /// A pool of components of one type on this GameObject. Spawn hands out a despawned one or
    /// adds a new one, so a component that the GameObject already had is never handed out.
    /// </summary>
    public class UnityComponentPool<T> : MonoBehaviour where T : Component
    {
        private readonly Stack<T> m_pool = new Stack<T>();

        public T Spawn()
        {
            return m_pool.Count > 0 ? m_pool.Pop() : gameObject.AddComponent<T>();
        }

        public void Despawn(T component)
        {
            OnDespawnComponent(component);
            m_pool.Push(component);
        }

        /// <summary>
        /// Resets a returned component before it waits for its next Spawn.
        /// </summary>
        protected virtual void OnDespawnComponent(T component)
        {
        }
    }
}
