using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Utility.ExpressionTree
{
    /// <summary>
    /// A serializable node: the key of its node type, the parameter object handed to the node's
    /// Init, and its children.
    /// </summary>
    [Serializable]
    public class ExpTreeNodeSettingObject : IValidatable
    {
        public string nodeType;
        [SerializeReference] public object param;
        public List<ExpTreeNodeSettingObject> children = new List<ExpTreeNodeSettingObject>();

        public ExpTreeNodeSettingObject AddNewChild()
        {
            var child = new ExpTreeNodeSettingObject();
            children.Add(child);
            return child;
        }

        /// <summary>
        /// Makes this a node of type T, with a new parameter object of the type T's attribute names.
        /// </summary>
        public ExpTreeNodeSettingObject SetNodeType<T>() where T : ExpTreeNode
        {
            var attribute = typeof(T).GetCustomAttribute<ExpTreeNodeAttribute>(false);
            nodeType = attribute.Key;
            param = attribute.ParamType == null ? null : Activator.CreateInstance(attribute.ParamType);
            return this;
        }

        /// <summary>
        /// Valid when the node type is known, its parameter object is there and valid where the
        /// type takes one, and all children are valid.
        /// </summary>
        public bool IsValid()
        {
            var type = ExpTreeNodeAttribute.GetNodeType(nodeType);
            if (type == null)
            {
                return false;
            }

            var paramType = type.GetCustomAttribute<ExpTreeNodeAttribute>(false).ParamType;
            var paramValid = paramType == null || (param is IValidatable validatable ? validatable.IsValid() : param != null);
            return paramValid && children.ValidateItems();
        }

        internal ExpTreeNode SpawnNode()
        {
            var node = (ExpTreeNode)Activator.CreateInstance(ExpTreeNodeAttribute.GetNodeType(nodeType));
            node.Init(param);
            foreach (var child in children)
            {
                node.AddChild(child.SpawnNode());
            }

            return node;
        }
    }
}
