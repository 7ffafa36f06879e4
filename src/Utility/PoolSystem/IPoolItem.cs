namespace Utility.PoolSystem
{
    /// <summary>
    /// An object that a pool reuses; the pool calls these hooks when it hands the object out and
    /// when it takes it back.
    /// </summary>
    public interface IPoolItem
    {
        void OnSpawn(PoolEventContext context);
        void OnDespawn(PoolEventContext context);
    }
}
