using System;
using UnityEngine;

namespace Utility.PoolSystem
{
    /// <summary>
    /// A component of an object kept in UnityPools. Its Id is new on each spawn and cleared on
    /// despawn, so GuidRefs taken during one use give null after it.
    /// </summary>
    public abstract class UnityPoolItemComponent : MonoBehaviour, IPoolItem, IGuid
    {
        public Guid Id { get; private set; }

        /// <summary>
        /// An object placed in the scene, not spawned, has an Id from its Awake.
        /// </summary>
        protected virtual void Awake()
        {
            Id = Guid.NewGuid();
        }

        protected virtual void OnSpawn(PoolEventContext context)
        {
            Id = Guid.NewGuid();
        }

        protected virtual void OnDespawn(PoolEventContext context)
        {
            Id = default;
        }

        void IPoolItem.OnSpawn(PoolEventContext context) => OnSpawn(context);
        void IPoolItem.OnDespawn(PoolEventContext context) => OnDespawn(context);

        /// <summary>
        /// Gives the object back to its pool.
        /// </summary>
        public void Despawn()
        {
            UnityPools.Despawn(gameObject);
        }
    }
}
