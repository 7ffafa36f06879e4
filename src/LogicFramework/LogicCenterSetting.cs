/*
 * Decides whether an operation is logged: nothing is logged unless the master debugLog switch is
 * on, and then each operation type has its own switch in the singleton setting object, with
 * unknown types never logged.
 */
using System;
using Utility.GameSystem.LogicFramework.Internal;
using Utility.SettingSystem;

namespace Utility.GameSystem.LogicFramework
{
    public class LogicCenterSetting : SingletonSetting<LogicCenterSettingObject>
    {
        public bool DebugLog => SettingObject.debugLog;

        public bool ShouldLogOperation(LogicOperation operation)
        {
            if (!DebugLog) return false;
            switch (operation.Type)
            {
                case LogicOperation.Types.Query: return SettingObject.logQuery;
                case LogicOperation.Types.Event: return SettingObject.logEvent;
                case LogicOperation.Types.Action: return SettingObject.logAction;
                default: return false;
            }
        }
    }
}
