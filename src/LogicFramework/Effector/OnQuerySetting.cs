/*
 * Serializable entry binding a property component to the expression tree that computes its query
 * value. New trees start with a QueryReturnNode child, and validity needs an existing component
 * and a valid tree.
 */
using System;
using Utility.ExpressionTree;
using Utility.GameSystem.LogicFramework.ExpressionTree;
using Utility.TreeModel;

namespace Utility.GameSystem.LogicFramework.Effector
{
    [Serializable]
    public class OnQuerySetting : IValidatable
    {
        public OnQuerySetting()
        {
            expressionTree.Root.AddNewChild().SetNodeType<QueryReturnNode>();
        }

        public LogicPropertyComponent propertyComponent;
        public ExpTreeSettingObject expressionTree = new ExpTreeSettingObject();

        public bool IsValid()
        {
            return propertyComponent.Exist() && expressionTree.IsValid();
        }
    }
}
