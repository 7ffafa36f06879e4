namespace Utility.SettingSystem
{
    /// <summary>
    /// The setting of a SingletonSettingObject, found in SettingCenter by its type alone.
    /// </summary>
    public abstract class SingletonSetting<TSettingObject> : Setting<TSettingObject> where TSettingObject : ISettingObject
    {
    }
}
