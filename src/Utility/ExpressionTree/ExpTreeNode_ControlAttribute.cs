using System;

namespace Utility.ExpressionTree
{
    /// <summary>
    /// Marks a node that decides which of its children run, and how often.
    /// </summary>
    public class ExpTreeNode_ControlAttribute : ExpTreeNodeAttribute
    {
        public ExpTreeNode_ControlAttribute(string key, string showName, Type paramType = null)
            : base(key, showName, paramType)
        {
        }
    }
}
