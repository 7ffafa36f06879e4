/*
 * Holds a named event entry for a perform and the trigger that fires it, exposed read-only through
 * the runtime setting.
 */
using System;
using UnityEngine;
using Serializable = System.SerializableAttribute;
using NonSerialized = System.NonSerializedAttribute;
using UnityEngine.Scripting;

using ObjectModel = System.Collections.ObjectModel;
using UnityEngine.Serialization;
using Utility.SettingSystem;

namespace Utility.GameSystem.PerformerSystem
{
    [Serializable]
    public class PerformEventSettingObject : SettingObject<PerformEventSetting>
    {
        public string eventKey;
        /// <summary>
        /// By default the event fires at the perform's OnEnter time point.
        /// </summary>
        public PerformTrigger trigger_start = PerformTrigger.TimePoint_OnEnter;
    }

    public class PerformEventSetting : Setting<PerformEventSettingObject>
    {
        public string EventKey => SettingObject.eventKey;
        public PerformTrigger Trigger_Start => SettingObject.trigger_start;
    }
}
