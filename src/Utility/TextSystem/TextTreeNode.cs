using System.Collections.Generic;
using Utility.PoolSystem;

namespace Utility.TextSystem
{
    /// <summary>
    /// A pooled node of a text tree: it writes its start, its children one level deeper, then its
    /// end. Despawning a node despawns its children.
    /// </summary>
    public abstract class TextTreeNode : PoolItem
    {
        private readonly List<TextTreeNode> m_children = new List<TextTreeNode>();

        public void AddChild(TextTreeNode child)
        {
            m_children.Add(child);
        }

        public void Write(TextBuilder builder)
        {
            OnStart(builder);
            builder.Indent(1);
            foreach (var child in m_children) child.Write(builder);
            builder.Dedent(1);
            OnEnd(builder);
        }

        protected virtual void OnStart(TextBuilder builder)
        {
        }

        protected virtual void OnEnd(TextBuilder builder)
        {
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            foreach (var child in m_children) SimplePools.Despawn(child);
            m_children.Clear();
        }
    }
}
