using System.Collections.Generic;

namespace Utility.TreeModel
{
    /// <summary>
    /// A tree node whose children are kept by key.
    /// </summary>
    public abstract class BaseTreeNode_Dict<TNode> where TNode : BaseTreeNode_Dict<TNode>
    {
        protected Dictionary<string, TNode> childDict = new Dictionary<string, TNode>();

        internal void ClearChildren(bool recursive)
        {
            if (recursive)
            {
                foreach (var child in childDict.Values) child.ClearChildren(true);
            }

            childDict.Clear();
        }
    }
}
