namespace Utility.SettingSystem
{
    /// <summary>
    /// An asset or serializable object that holds the data of one Setting.
    /// </summary>
    public interface ISettingObject
    {
    }
}
