/*
 * Describes a material applied during a perform: which material, at which index, at which anchor,
 * and the triggers that start and end it. The runtime setting exposes the serialized fields and
 * turns the despawn type into a duration.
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
    public class PerformMaterialSettingObject : SettingObject<PerformMaterialSetting>
    {
        public Material material;
        public int index;

        public string spawnAnchor;
        public PerformVFXSetting.DespawnTypes despawnType;
        public PerformTrigger trigger_start = PerformTrigger.TimePoint_OnEnter;
        /// <summary>
        /// PerformSetting collects an entry for despawn by this trigger only when despawnType is
        /// ByEvent.
        /// </summary>
        public PerformTrigger trigger_end = PerformTrigger.TimePoint_OnExit;
        /// <summary>
        /// Only read when despawnType is ByTime.
        /// </summary>
        public float despawnTime = 5;
    }

    public class PerformMaterialSetting : Setting<PerformMaterialSettingObject>
    {
        public Material Material => SettingObject.material;
        public int Index => SettingObject.index;
        public PerformTrigger Trigger_Start => SettingObject.trigger_start;
        public string SpawnAnchor => SettingObject.spawnAnchor;
        public PerformVFXSetting.DespawnTypes DespawnType => SettingObject.despawnType;
        public PerformTrigger Trigger_End => SettingObject.trigger_end;
        public float DespawnTime => GetDespawnTime();

        /// <summary>
        /// A finite value comes back only for ByTime, for example the default 5; ByVFXLifetime,
        /// ByEvent and any other enum value all give positive infinity.
        /// </summary>
        public float GetDespawnTime()
        {
            switch (DespawnType)
            {
                case PerformVFXSetting.DespawnTypes.ByVFXLifetime:
                    return float.PositiveInfinity;
                case PerformVFXSetting.DespawnTypes.ByEvent:
                    return float.PositiveInfinity;
                case PerformVFXSetting.DespawnTypes.ByTime:
                    return SettingObject.despawnTime;
            }
            return float.PositiveInfinity;
        }
    }
}
