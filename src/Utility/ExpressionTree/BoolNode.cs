namespace Utility.ExpressionTree
{
    /// <summary>
    /// A condition: executing it sets Value. Under a tree's root, a false Value stops the nodes
    /// after it.
    /// </summary>
    public abstract class BoolNode : ExpTreeNode
    {
        public bool Value { get; protected set; }
    }
}
