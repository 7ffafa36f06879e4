using System;

namespace Utility.ExpressionTree
{
    /// <summary>
    /// Marks a node that does something, such as running an action.
    /// </summary>
    public class ExpTreeNode_ActionAttribute : ExpTreeNodeAttribute
    {
        public ExpTreeNode_ActionAttribute(string key, string showName, Type paramType = null)
            : base(key, showName, paramType)
        {
        }
    }
}
