using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Utility.SettingSystem
{
    /// <summary>
    /// Finds the settings of the setting assets under Resources by type and key.
    /// </summary>
    public static class SettingCenter
    {
        private static readonly List<SettingScriptableObject> m_settingObjects = new List<SettingScriptableObject>();

        /// <summary>
        /// Loads every setting asset under Resources, in place of those loaded before.
        /// </summary>
        public static void LoadSettings()
        {
            m_settingObjects.Clear();
            m_settingObjects.AddRange(Resources.LoadAll<SettingScriptableObject>(""));
        }

        /// <summary>
        /// The first setting of type T, as for a singleton setting.
        /// </summary>
        public static T GetSetting<T>(bool throwIfMissing = true) where T : Setting
        {
            return (T)GetSetting(typeof(T), null, throwIfMissing);
        }

        public static T GetSetting<T>(string key, bool throwIfMissing = true) where T : Setting
        {
            return (T)GetSetting(typeof(T), key, throwIfMissing);
        }

        public static IEnumerable<T> GetSettings<T>() where T : Setting
        {
            return m_settingObjects.Where(o => typeof(T).IsAssignableFrom(o.SettingType)).Select(o => (T)o.GetSetting());
        }

        /// <summary>
        /// The setting of the given type and key, or of the given type alone when key is null;
        /// null or an exception when there is none.
        /// </summary>
        public static Setting GetSetting(Type settingType, string key, bool throwIfMissing)
        {
            var settingObject = m_settingObjects.FirstOrDefault(o => settingType.IsAssignableFrom(o.SettingType) && (key == null || o.Key == key));
            if (settingObject == null && throwIfMissing)
            {
                throw new KeyNotFoundException($"No setting {settingType.Name} with key {key}");
            }
            return settingObject?.GetSetting();
        }
    }
}
