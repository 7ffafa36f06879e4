namespace Utility.ExpressionTree
{
    /// <summary>
    /// A node that does something when executed.
    /// </summary>
    public abstract class ActionNode : ExpTreeNode
    {
    }
}
