using System;
using System.Collections.Generic;
using Utility.SettingSystem;

namespace Utility.TreeModel
{
    /// <summary>
    /// A serializable tree node: its key and its children.
    /// </summary>
    [Serializable]
    public abstract class BaseTreeNodeSettingObject<TSelf, TNodeSetting> : SettingObject<TNodeSetting>
        where TSelf : BaseTreeNodeSettingObject<TSelf, TNodeSetting>
        where TNodeSetting : Setting, new()
    {
        public List<TSelf> children = new List<TSelf>();
    }
}
