/*
 * A trigger is a type plus a string key, naming either a time point or an event; the helpers build
 * one trigger of each type and the two stock time point triggers.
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
    public struct PerformTrigger
    {
        public enum TriggerTypes
        {
            [InspectorName("时间点")]
            TimePoint,
            [InspectorName("事件")]
            Event,
        }

        public static PerformTrigger Event(string key)
        {
            return new PerformTrigger()
            {
                type = TriggerTypes.Event,
                key = key
            };
        }
        public static PerformTrigger TimePoint(string key)
        {
            return new PerformTrigger()
            {
                type = TriggerTypes.TimePoint,
                key = key
            };
        }

        /// <summary>
        /// These keys match the OnEnter and OnExit time points that every perform lists, so default
        /// triggers always find an entry in TimePointTriggerDict.
        /// </summary>
        public static PerformTrigger TimePoint_OnEnter => TimePoint("OnEnter");
        public static PerformTrigger TimePoint_OnExit => TimePoint("OnExit");

        public TriggerTypes type;
        public string key;

        public override string ToString()
        {
            // For example, TimePoint_OnEnter prints as TimePoint::OnEnter.
            return $"{type}::{key}";
        }
    }
}
