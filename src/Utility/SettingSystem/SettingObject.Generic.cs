/*
 * Binds a plain setting object to one setting type. The shared GetSetting creates a TSetting, and
 * the typed GetSetting casts its result back.
 */
using System;

namespace Utility.SettingSystem
{
    [Serializable]
    public abstract class SettingObject<TSetting> : SettingObject, ISettingObject<TSetting> where TSetting : Setting, new()
    {
        public SettingObject()
        {
        }

        public SettingObject(string key) : base(key)
        {
        }

        public override Type SettingType => typeof(TSetting);

        public new TSetting GetSetting(bool forceInit = false)
        {
            return (TSetting)base.GetSetting(forceInit);
        }
    }
}
