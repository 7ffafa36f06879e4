using System.Collections.Generic;
using UnityEngine;

namespace Utility.PoolSystem
{
    /// <summary>
    /// Pools of scene objects, one per prefab: Spawn clones the prefab through Object.Instantiate, or
    /// reuses a despawned clone, activates it and calls OnSpawn on its pool items; Despawn calls
    /// OnDespawn, deactivates the object and keeps it for the next Spawn.
    /// </summary>
    public static class UnityPools
    {
        private static readonly Dictionary<GameObject, Stack<GameObject>> m_pools = new Dictionary<GameObject, Stack<GameObject>>();
        private static readonly Dictionary<GameObject, GameObject> m_prefabs = new Dictionary<GameObject, GameObject>();

        public static T Spawn<T>(GameObject prefab) where T : Component
        {
            GameObject obj = null;
            if (m_pools.TryGetValue(prefab, out var pool))
            {
                // Clones destroyed while pooled are dropped.
                while (pool.Count > 0 && !obj) obj = pool.Pop();
            }

            if (!obj)
            {
                obj = Object.Instantiate(prefab);
                m_prefabs[obj] = prefab;
            }

            obj.SetActive(true);
            var context = new PoolEventContext();
            foreach (var item in obj.GetComponents<IPoolItem>()) item.OnSpawn(context);
            return obj.GetComponent<T>();
        }

        /// <summary>
        /// An object that was not spawned here, or is already despawned, is left alone.
        /// </summary>
        public static void Despawn(GameObject obj)
        {
            if (!obj || !obj.activeSelf || !m_prefabs.TryGetValue(obj, out var prefab)) return;

            var context = new PoolEventContext();
            foreach (var item in obj.GetComponents<IPoolItem>()) item.OnDespawn(context);
            obj.SetActive(false);
            obj.transform.SetParent(null);
            if (!m_pools.TryGetValue(prefab, out var pool)) m_pools.Add(prefab, pool = new Stack<GameObject>());
            pool.Push(obj);
        }
    }
}
