using Utility.SettingSystem;

namespace Utility.ExpressionTree
{
    /// <summary>
    /// The setting of an expression tree, from which ExpTree.SpawnTree builds runnable trees.
    /// </summary>
    public class ExpTreeSetting : Setting<ExpTreeSettingObject>
    {
    }
}
