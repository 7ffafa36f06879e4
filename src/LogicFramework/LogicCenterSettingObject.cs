/*
 * Serialized switches read by LogicCenterSetting: a master debug flag plus one flag per operation
 * type.
 */
using Utility.SettingSystem;

namespace Utility.GameSystem.LogicFramework
{
    public class LogicCenterSettingObject : SingletonSettingObject<LogicCenterSetting>
    {
        public bool debugLog;
        public bool logQuery;
        public bool logEvent;
        public bool logAction;
    }
}
