using System;
using System.Collections.Generic;
using System.Reflection;

namespace Utility.ExpressionTree
{
    /// <summary>
    /// Names a node type by its key and the type of the parameter object its Init takes, if any;
    /// the show name is for an editor's list.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ExpTreeNodeAttribute : Attribute
    {
        private static Dictionary<string, Type> m_nodeTypes;

        public string Key { get; }
        public Type ParamType { get; }

        public ExpTreeNodeAttribute(string key, string showName, Type paramType = null)
        {
            Key = key;
            ParamType = paramType;
        }

        /// <summary>
        /// The node type of a key, found among the loaded assemblies' types that carry this
        /// attribute; null when none does.
        /// </summary>
        public static Type GetNodeType(string key)
        {
            if (m_nodeTypes == null)
            {
                m_nodeTypes = new Dictionary<string, Type>();
                foreach (var type in ReflectionEX.GetTypesWithAttribute<ExpTreeNodeAttribute>(false, true))
                {
                    m_nodeTypes[type.GetCustomAttribute<ExpTreeNodeAttribute>(false).Key] = type;
                }
            }

            return key != null && m_nodeTypes.TryGetValue(key, out var nodeType) ? nodeType : null;
        }
    }
}
