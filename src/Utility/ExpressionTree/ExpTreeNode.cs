using System.Collections.Generic;

namespace Utility.ExpressionTree
{
    /// <summary>
    /// One node of a spawned tree: Init takes the parameter object kept in its setting, Execute
    /// runs it in a context, and the node itself decides whether and how its children run.
    /// </summary>
    public abstract class ExpTreeNode
    {
        private readonly List<ExpTreeNode> m_children = new List<ExpTreeNode>();

        public int ChildCount => m_children.Count;

        public ExpTreeNode GetChild(int index)
        {
            return m_children[index];
        }

        public virtual void Init(object param)
        {
        }

        public void Execute(ExpTreeContext context)
        {
            OnExecute(context);
        }

        protected abstract void OnExecute(ExpTreeContext context);

        internal void AddChild(ExpTreeNode child)
        {
            m_children.Add(child);
        }
    }
}
