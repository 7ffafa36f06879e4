/*
 * Data object for one action field of a category; its constructor marks every action as local,
 * which IsLocal then reports.
 */
using Utility.SettingSystem;


namespace Utility.GameSystem.LogicFramework.Internal
{
    //
    // Summary:
    //     行为设定数据对象
    public class LogicActionSettingObject : LogicFieldSettingObject<LogicActionSetting>
    {
        public LogicActionSettingObject(LogicCategorySettingObject categoryObject, string localKey) : base(categoryObject, localKey)
        {
            isLocal = true;
        }
    }
}
