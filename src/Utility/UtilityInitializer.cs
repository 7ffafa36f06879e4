/*
 * Starts shared systems in a fixed order: JSON support first, then logic settings, then general
 * settings.
 */
using Utility.GameSystem.LogicFramework.Internal;
using Utility.Json;
using Utility.SettingSystem;

namespace Utility
{
    public static class UtilityInitializer
    {
        public static void Init()
        {
            JsonUtility.Init();
            LogicSettingCenter.LoadSettings();
            SettingCenter.LoadSettings();
        }
    }
}
