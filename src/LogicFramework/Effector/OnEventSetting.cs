/*
 * Serializable entry binding an event key to an expression tree. A new entry's tree starts with
 * one DoActionNode child, and the entry is valid with a non-blank key and a valid tree.
 */
using System;
using Utility.ExpressionTree;
using Utility.GameSystem.LogicFramework.ExpressionTree;
using Utility.TreeModel;

namespace Utility.GameSystem.LogicFramework.Effector
{
    [Serializable]
    public class OnEventSetting : IValidatable
    {
        public OnEventSetting()
        {
            expressionTree.Root.AddNewChild().SetNodeType<DoActionNode>();
        }

        public string eventKey;
        public ExpTreeSettingObject expressionTree = new ExpTreeSettingObject();

        public bool IsValid()
        {
            return eventKey.NotNullOrWhiteSpace() && expressionTree.IsValid();
        }
    }
}
