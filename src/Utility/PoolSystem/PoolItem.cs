/*
 * The interface hooks forward to protected virtual methods, so subclasses override OnSpawn and
 * OnDespawn, and outside code calls them only through IPoolItem.
 */
namespace Utility.PoolSystem
{
    public abstract class PoolItem : IPoolItem
    {
        protected virtual void OnSpawn(PoolEventContext context)
        {
        }

        protected virtual void OnDespawn(PoolEventContext context)
        {
        }

        void IPoolItem.OnSpawn(PoolEventContext context) => OnSpawn(context);
        void IPoolItem.OnDespawn(PoolEventContext context) => OnDespawn(context);
    }
}
