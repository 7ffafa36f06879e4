/*
 * A plain serializable object that carries its own key and display name, and makes and caches its
 * Setting through Setting.Get.
 */
using System;
using UnityEngine;

namespace Utility.SettingSystem
{
    /// <summary>
    /// A plain serializable setting object, keyed by its own key.
    /// </summary>
    [Serializable]
    public abstract class SettingObject : ISettingObject
    {
        [SerializeField] private string key;
        [SerializeField] private string showName;
        /// <summary>
        /// Not serialized. It holds the cached setting, which is made on the first GetSetting and
        /// replaced only when forceInit is passed.
        /// </summary>
        private Setting m_setting;

        protected SettingObject()
        {
        }

        protected SettingObject(string key)
        {
            this.key = key;
        }

        public string Key => key;

        public string ShowName
        {
            get => showName;
            set => showName = value;
        }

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
