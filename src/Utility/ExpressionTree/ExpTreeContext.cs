using Utility.PoolSystem;
using Utility.TextSystem;

namespace Utility.ExpressionTree
{
    /// <summary>
    /// What an expression tree runs in: pooled, handed back by Dispose. Logger, when set, takes
    /// the lines the nodes write.
    /// </summary>
    public abstract class ExpTreeContext : DisposablePoolItem
    {
        public TextBuilder Logger { get; set; }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            Logger = null;
        }
    }
}
