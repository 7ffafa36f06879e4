using System;

namespace Utility.SettingSystem
{
    /// <summary>
    /// The runtime form of a setting object, made by the object's GetSetting.
    /// </summary>
    public abstract class Setting
    {
        public ISettingObject SettingObject { get; private set; }

        public string Key => SettingObject.Key;

        public virtual string ShowName => SettingObject.ShowName;

        /// <summary>
        /// Runs once the setting is bound to its object.
        /// </summary>
        protected virtual void OnInit()
        {
        }

        /// <summary>
        /// Makes the setting of obj when there is none yet or forceInit asks for a new one. It is
        /// stored in setting before OnInit runs, since OnInit may ask obj for it again.
        /// </summary>
        internal static Setting Get(ISettingObject obj, Type settingType, ref Setting setting, bool forceInit)
        {
            if (setting != null && !forceInit) return setting;
            setting = (Setting)Activator.CreateInstance(settingType);
            setting.SettingObject = obj;
            setting.OnInit();
            return setting;
        }
    }
}
