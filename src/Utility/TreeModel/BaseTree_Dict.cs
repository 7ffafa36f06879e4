namespace Utility.TreeModel
{
    /// <summary>
    /// A tree of TreeNode_Dict nodes.
    /// </summary>
    public abstract class BaseTree_Dict<TNode> where TNode : TreeNode_Dict<TNode>
    {
        public TNode Root { get; protected set; }
    }
}
