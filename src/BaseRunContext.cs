/*
 * A pooled context pairs a parameter object with a result object. Both are created once per
 * instance and reset when the instance is built and again when it returns to the pool. A context
 * taken from the pool therefore always starts with empty param and result.
 */
using Utility.DataSystem;
using Utility.PoolSystem;

namespace Utility.GameSystem
{
    public class BaseRunContext : DisposablePoolItem
    {
    }

    /// <summary>
    /// The constraints tie TParam and TResult to this class's nested BaseParam and BaseResult, so
    /// each context type declares its own pair.
    /// </summary>
    public class BaseRunContext<TParam, TResult> : BaseRunContext
        where TParam : BaseRunContext<TParam, TResult>.BaseParam, new()
        where TResult : BaseRunContext<TParam, TResult>.BaseResult, new()
    {
        public readonly TParam param = new TParam();
        public readonly TResult result = new TResult();

        protected BaseRunContext()
        {
            param.Reset();
            result.Reset();
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            param.Reset();
            result.Reset();
        }

        public void Despawn()
        {
            // Hands this instance back to SimplePools; OnDespawn then resets both data objects for
            // the next user.
            SimplePools.Despawn(this);
        }
        
        
        public class BaseParam : DataItem
        {
        }

        public class BaseResult : DataItem
        {
        }
    }
}
