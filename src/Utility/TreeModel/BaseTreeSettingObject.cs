using System;
using Utility.SettingSystem;

namespace Utility.TreeModel
{
    /// <summary>
    /// A serializable tree of node setting objects, held by its root.
    /// </summary>
    [Serializable]
    public abstract class BaseTreeSettingObject<TTreeSetting, TNodeSettingObject> : SettingObject<TTreeSetting>, ITreeSettingObject
        where TTreeSetting : Setting, new()
        where TNodeSettingObject : ISettingObject, new()
    {
        public TNodeSettingObject root = new TNodeSettingObject();

        ISettingObject ITreeSettingObject.Root => root;
    }
}
