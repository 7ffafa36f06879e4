/*
 * Gets the root node's setting from the setting object's untyped Root and casts it to
 * TNodeSetting, which throws if the root's setting is another type.
 */
using Utility.SettingSystem;

namespace Utility.TreeModel
{
    public abstract class BaseTreeSetting<TTreeSettingObject, TNodeSetting> : Setting<TTreeSettingObject>
        where TTreeSettingObject : ITreeSettingObject
        where TNodeSetting : Setting
    {
        public TNodeSetting GetRoot()
        {
            return (TNodeSetting)SettingObject.Root.GetSetting();
        }
    }
}
