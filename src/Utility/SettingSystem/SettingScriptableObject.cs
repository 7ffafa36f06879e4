using System;
using UnityEngine;

namespace Utility.SettingSystem
{
    /// <summary>
    /// A setting object kept as a ScriptableObject asset, keyed by the asset name.
    /// </summary>
    public abstract class SettingScriptableObject : ScriptableObject, ISettingObject
    {
        private Setting m_setting;

        public string Key => name;

        public string ShowName => name;

        public abstract Type SettingType { get; }

        public virtual bool IsValid()
        {
            return true;
        }

        public Setting GetSetting(bool forceInit = false)
        {
            return Setting.Get(this, SettingType, ref m_setting, forceInit);
        }
    }
}
