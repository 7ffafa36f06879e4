using Utility.PoolSystem;

namespace Utility.TextSystem
{
    /// <summary>
    /// A text tree node with a header written before its children and a footer after them.
    /// </summary>
    public class SimpleTextTreeNode : TextTreeNode
    {
        public TextBuilder Header { get; } = new TextBuilder();
        public TextBuilder Footer { get; } = new TextBuilder();

        protected override void OnStart(TextBuilder builder)
        {
            builder.Append(Header);
        }

        protected override void OnEnd(TextBuilder builder)
        {
            builder.Append(Footer);
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            Header.Clear();
            Footer.Clear();
        }
    }
}
