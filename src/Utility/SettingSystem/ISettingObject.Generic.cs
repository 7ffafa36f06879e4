namespace Utility.SettingSystem
{
    /// <summary>
    /// A setting object whose setting is of type TSetting.
    /// </summary>
    public interface ISettingObject<out TSetting> : ISettingObject where TSetting : Setting
    {
        new TSetting GetSetting(bool forceInit = false);
    }
}
