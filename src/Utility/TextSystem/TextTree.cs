using Utility.PoolSystem;

namespace Utility.TextSystem
{
    /// <summary>
    /// A pooled tree of text nodes; its root is made on spawn and despawned with the tree.
    /// </summary>
    public class TextTree : PoolItem
    {
        public TextTreeNode Root { get; private set; }

        protected virtual TextTreeNode CreateRoot()
        {
            return SimplePools.Spawn<SimpleTextTreeNode>();
        }

        public string GetText()
        {
            var builder = new TextBuilder();
            Root.Write(builder);
            return builder.ToString();
        }

        protected override void OnSpawn(PoolEventContext context)
        {
            base.OnSpawn(context);
            Root = CreateRoot();
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            SimplePools.Despawn(Root);
            Root = null;
        }
    }
}
