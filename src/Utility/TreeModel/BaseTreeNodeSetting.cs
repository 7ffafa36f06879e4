/*
 * Gives a node setting its tree view through its setting object. Children and leafness are read
 * from the setting object's serialized children list, and each child is mapped back to its own
 * setting by GetSetting.
 */
using System.Collections.Generic;
using System.Linq;
using Utility.SettingSystem;

namespace Utility.TreeModel
{
    public abstract class BaseTreeNodeSetting<TSelf, TNodeSettingObject> : Setting<TNodeSettingObject>
        where TSelf : BaseTreeNodeSetting<TSelf, TNodeSettingObject>, new()
        where TNodeSettingObject : BaseTreeNodeSettingObject<TNodeSettingObject, TSelf>
    {
        /// <summary>
        /// The sequence is lazy, so GetSetting runs for each child every time it is enumerated.
        /// </summary>
        public IEnumerable<TSelf> ChildList => SettingObject.children.Select(c => c.GetSetting());

        public bool IsLeaf()
        {
            return SettingObject.children.Count == 0;
        }
    }
}
