namespace Utility.SettingSystem
{
    /// <summary>
    /// A setting asset of which the game has one per type.
    /// </summary>
    public abstract class SingletonSettingObject<TSetting> : SettingScriptableObject<TSetting> where TSetting : Setting, new()
    {
    }
}
