using System;
using Utility.SettingSystem;

namespace Utility.ExpressionTree
{
    /// <summary>
    /// A serializable expression tree, held by its root. The root has no node type: it only holds
    /// the nodes that run first.
    /// </summary>
    [Serializable]
    public class ExpTreeSettingObject : SettingObject<ExpTreeSetting>
    {
        public ExpTreeNodeSettingObject root = new ExpTreeNodeSettingObject();

        public ExpTreeNodeSettingObject Root => root;

        public override bool IsValid()
        {
            return root.children.ValidateItems();
        }
    }
}
