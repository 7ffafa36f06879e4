using System;
using UnityEngine;
using Utility.SettingSystem;

namespace Utility.GameSystem.PerformerSystem
{
    [Serializable]
    public class PerformVFXSettingObject : SettingObject<PerformVFXSetting>
    {
        public VFXPerformObject prefab;

        public string spawnAnchor;
        /// <summary>
        /// Keeps the effect parented to the anchor, so it moves with it.
        /// </summary>
        public bool stayWithAnchor;
        public bool enableSpawnOffset;
        public OffsetTypes spawnOffsetType;
        public Vector3 spawnOffset;
        public float offsetRange;
        /// <summary>
        /// ByEvent makes trigger_end put this effect into a despawn list.
        /// </summary>
        public PerformVFXSetting.DespawnTypes despawnType;
        public PerformTrigger trigger_start = PerformTrigger.TimePoint_OnEnter;
        public PerformTrigger trigger_end = PerformTrigger.TimePoint_OnExit;
        public float despawnTime = 5;
        /// <summary>
        /// Seconds between the waves of a ManyToOne or ManyToMany spawn; 0 spawns all at once.
        /// </summary>
        public float spawnInterval;
        public PerformVFXSetting.TargetRelationTypes targetRelationType;
        public PerformVFXSetting.TargetPreferTypes targetPrefer;
        public bool followTarget;
        public int targetCount = 1;
        public int oneTargetVfxCount = 1;
    }

    public class PerformVFXSetting : Setting<PerformVFXSettingObject>, IPerformObjectSetting
    {
        public enum DespawnTypes
        {
            [InspectorName("特效生命周期")]
            ByVFXLifetime,
            [InspectorName("事件")]
            ByEvent,
            [InspectorName("时间")]
            ByTime,
        }
        public enum TargetRelationTypes
        {
            [InspectorName("一对一")]
            OneToOne,
            [InspectorName("一对多")]
            OneToMany,
            [InspectorName("多对一")]
            ManyToOne,
            [InspectorName("多对多")]
            ManyToMany,
        }
        public enum TargetPreferTypes
        {
            [InspectorName("第一个")]
            First,
            [InspectorName("最后一个")]
            Last,
            [InspectorName("最近")]
            Closest,
            [InspectorName("最远")]
            Farthest,
            [InspectorName("随机")]
            Random,
        }

        public PerformObject Prefab => SettingObject.prefab;
        public string SpawnAnchor => SettingObject.spawnAnchor;
        public bool StayWithAnchor => SettingObject.stayWithAnchor;
        public bool EnableSpawnOffset => SettingObject.enableSpawnOffset;
        public OffsetTypes SpawnOffsetType => SettingObject.spawnOffsetType;
        public Vector3 SpawnOffset => SettingObject.spawnOffset;
        public float OffsetRange => SettingObject.offsetRange;
        public DespawnTypes DespawnType => SettingObject.despawnType;
        /// <summary>
        /// Only ByTime yields a finite time, as for material swaps; spawned objects count it down.
        /// </summary>
        public float DespawnTime => DespawnType == DespawnTypes.ByTime ? SettingObject.despawnTime : float.PositiveInfinity;
        public float DespawnCountDown => DespawnTime;
        public float SpawnInterval => SettingObject.spawnInterval;
        public TargetRelationTypes TargetRelationType => SettingObject.targetRelationType;
        public TargetPreferTypes TargetPrefer => SettingObject.targetPrefer;
        /// <summary>
        /// Starts from the setting object; performs may turn it off at run time.
        /// </summary>
        public bool FollowTarget { get; set; }

        /// <summary>
        /// Targets that one effect takes, at least 1.
        /// </summary>
        public int GetTargetCount() => SettingObject.targetCount.Clamp(1);

        /// <summary>
        /// Effects spawned for one target, at least 1.
        /// </summary>
        public int GetOneTargetVFXCount() => SettingObject.oneTargetVfxCount.Clamp(1);

        protected override void OnInit()
        {
            base.OnInit();
            FollowTarget = SettingObject.followTarget;
        }
    }
}
