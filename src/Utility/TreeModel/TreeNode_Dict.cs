using System.Collections.Generic;

namespace Utility.TreeModel
{
    /// <summary>
    /// A tree node with its children kept by key and found by a path of keys.
    /// </summary>
    public abstract class TreeNode_Dict<TNode> where TNode : TreeNode_Dict<TNode>
    {
        protected string nodeKey;
        private readonly Dictionary<string, TNode> m_children = new Dictionary<string, TNode>();

        /// <summary>
        /// Throws when a child of that key is there already.
        /// </summary>
        public void AddChild(string key, TNode child)
        {
            m_children.Add(key, child);
        }

        /// <summary>
        /// The node at a path of child keys joined by TreeNodeUtility.PathSeparator, or null.
        /// </summary>
        public TNode GetDescendant(string path)
        {
            var node = (TNode)this;
            foreach (var key in path.Split(TreeNodeUtility.PathSeparator))
            {
                if (!node.m_children.TryGetValue(key, out node)) return null;
            }
            return node;
        }

        public bool IsLeaf()
        {
            return m_children.Count == 0;
        }
    }
}
