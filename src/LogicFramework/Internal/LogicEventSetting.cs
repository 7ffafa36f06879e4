namespace Utility.GameSystem.LogicFramework.Internal
{
    //
    // Summary:
    //     事件设定 (逻辑事件定义)
    public class LogicEventSetting : LogicFieldSetting<LogicEventSettingObject>
    {

    }
}
