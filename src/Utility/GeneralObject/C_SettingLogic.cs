using Utility.SettingSystem;

namespace Utility.GeneralObject
{
    /// <summary>
    /// The component that holds the setting an object is made from.
    /// </summary>
    public class C_SettingLogic : GeneralObject.BaseComponent
    {
        public Setting Setting { get; private set; }

        public string Key => Setting?.Key;

        public void SetSetting(Setting setting)
        {
            Setting = setting;
        }
    }
}
