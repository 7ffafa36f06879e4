namespace Utility.GameSystem.LogicFramework.Internal
{
    //
    // Summary:
    //     行为设定
    public class LogicActionSetting : LogicFieldSetting<LogicActionSettingObject>
    {

    }
}
