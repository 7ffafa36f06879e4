/*
 * Serializable data for an effector setting: lists of query entries and event entries, valid only
 * when both lists pass ValidateItems.
 */
using System;
using System.Collections.Generic;
using Utility.SettingSystem;

namespace Utility.GameSystem.LogicFramework.Effector
{
    [Serializable]
    public class LogicEffectorSettingObject : SettingObject<LogicEffectorSetting>
    {
        public List<OnQuerySetting> onQuerySettings = new List<OnQuerySetting>();
        public List<OnEventSetting> onEventSettings = new List<OnEventSetting>();

        public override bool IsValid()
        {
            return onQuerySettings.ValidateItems() && onEventSettings.ValidateItems();
        }
    }
}
