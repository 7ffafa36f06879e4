/*
 * Ties an asset-keyed setting object to one setting type. The shared GetSetting creates that type,
 * and the typed GetSetting casts it back.
 */
using System;

namespace Utility.SettingSystem
{
    public abstract class SettingScriptableObject<TSetting> : SettingScriptableObject, ISettingObject<TSetting> where TSetting : Setting, new()
    {
        public override Type SettingType => typeof(TSetting);

        public new TSetting GetSetting(bool forceInit = false)
        {
            return (TSetting)base.GetSetting(forceInit);
        }
    }
}
