namespace Utility.SettingSystem
{
    /// <summary>
    /// An asset or serializable object that holds the data of one Setting.
    /// </summary>
    public interface ISettingObject
    {
        string Key { get; }

        string ShowName { get; }

        Setting GetSetting(bool forceInit = false);
    }
}
