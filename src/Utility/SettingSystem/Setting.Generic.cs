namespace Utility.SettingSystem
{
    /// <summary>
    /// A setting with its object typed.
    /// </summary>
    public abstract class Setting<TSettingObject> : Setting where TSettingObject : ISettingObject
    {
        public new TSettingObject SettingObject => (TSettingObject)base.SettingObject;
    }
}
