/*
 * Ties each field data object type to its setting type: SettingType reports TSetting, and
 * GetSetting narrows the base result to TSetting, throwing if the base returns another type.
 */
using System;

using Utility.SettingSystem;


namespace Utility.GameSystem.LogicFramework.Internal
{
    //
    // Summary:
    //     逻辑字段设定数据对象泛型版本
    public abstract class LogicFieldSettingObject<TSetting> : LogicFieldSettingObject where TSetting : LogicFieldSetting, new()
    {
        //
        // Summary:
        //     配置类型
        public override Type SettingType => typeof(TSetting);

        protected LogicFieldSettingObject(LogicCategorySettingObject categoryObject, string localKey) : base(categoryObject, localKey)
        {
        }

        //
        // Summary:
        //     获取设定
        public new TSetting GetSetting(bool forceInit = false)
        {
            return (TSetting)base.GetSetting(forceInit);
        }
    }
}
