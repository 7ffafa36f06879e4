/*
 * Data object for one event field of a category; it adds nothing to the base, so isLocal stays
 * false.
 */
using Utility.SettingSystem;


namespace Utility.GameSystem.LogicFramework.Internal
{
    //
    // Summary:
    //     事件设定数据对象
    public class LogicEventSettingObject : LogicFieldSettingObject<LogicEventSetting>
    {
        public LogicEventSettingObject(LogicCategorySettingObject categoryObject, string localKey) : base(categoryObject, localKey)
        {
        }
    }
}
