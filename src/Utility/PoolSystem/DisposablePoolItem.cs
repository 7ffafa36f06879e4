using System;

namespace Utility.PoolSystem
{
    /// <summary>
    /// A pool item that goes back to the shared pool when disposed.
    /// </summary>
    public class DisposablePoolItem : PoolItem, IDisposable
    {
        public void Dispose()
        {
            SimplePools.Despawn(this);
        }
    }
}
