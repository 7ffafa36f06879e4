/*
 * Three attributes pass key, display name and parameter type to their expression-tree base
 * attributes, putting "逻辑/" in front of the display name so every logic node shares one display
 * prefix.
 */
using System;
using Utility.ExpressionTree;

namespace Utility.GameSystem.LogicFramework.ExpressionTree
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class LogicExpTreeNodeAttribute : ExpTreeNodeAttribute
    {
        /// <summary>
        /// A showname of "Move" reaches the base as "逻辑/Move"; the other two constructors build the
        /// name the same way.
        /// </summary>
        public LogicExpTreeNodeAttribute(string key, string showname, Type paramType = null)
            : base(key, "逻辑/" + showname, paramType)
        {
        }
    }

    public class LogicExpTreeNode_ActionAttribute : ExpTreeNode_ActionAttribute
    {
        public LogicExpTreeNode_ActionAttribute(string key, string showname, Type paramType = null)
            : base(key, "逻辑/" + showname, paramType)
        {
        }
    }

    public class LogicExpTreeNode_ControlAttribute : ExpTreeNode_ControlAttribute
    {
        public LogicExpTreeNode_ControlAttribute(string key, string showname, Type paramType = null)
            : base(key, "逻辑/" + showname, paramType)
        {
        }
    }
}
