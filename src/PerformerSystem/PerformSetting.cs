/*
 * Defines one perform of a performer (its kind, length, time points and the VFX, material, sound
 * and event entries it drives) and, at init, indexes those entries by what triggers them.
 * PerformSettingObject holds the serialized lists and computes the length and the time point keys.
 * PerformSetting.OnInit copies the length into every custom time point, sorts the points, and
 * builds two dictionaries of Triggers: one keyed by time point and one by the owning performer's
 * events. The performer reference must be set before OnInit, because the event keys come from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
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
    public class PerformSettingObject : SettingObject<PerformSetting>
    {
        /// <summary>
        /// Set by PerformerSetting.OnInit before the perform settings are built; EventTriggerDict
        /// takes its keys from this performer.
        /// </summary>
        public PerformerSettingObject performer;
        public PerformSetting.Types type = PerformSetting.Types.Action;
        public PerformSetting.StateRepeatModes stateRepeatMode = PerformSetting.StateRepeatModes.Reenter;
        public PerformSetting.AnimTypes animType = PerformSetting.AnimTypes.Simple;
        /// <summary>
        /// Length used by State performs; Action and Pose take their length from their clips.
        /// </summary>
        public float defaultLength = 1;
        public List<PerformTimePointSettingObject> customTimePoints = new List<PerformTimePointSettingObject>();
        public List<PerformAnimSettingObject> animSettings = new List<PerformAnimSettingObject>();
        public List<PerformVFXSettingObject> vfxSettings = new List<PerformVFXSettingObject>();
        public List<PerformMaterialSettingObject> materialSettings = new List<PerformMaterialSettingObject>();
        public List<PerformSFXSettingObject> sfxSettings = new List<PerformSFXSettingObject>();
        public List<PerformEventSettingObject> eventSettings = new List<PerformEventSettingObject>();
        /// <summary>
        /// Action and Pose sum the lengths of their clips, skipping null entries and missing clips;
        /// State returns defaultLength. For example, clips of 1.5 and 0.5 give 2, and an Action
        /// with no clips gives 0.
        /// </summary>
        public float GetLength() 
        {
            var value = 0f;

            switch (type)
            {
                case PerformSetting.Types.Action:
                case PerformSetting.Types.Pose:
                    foreach(var a in animSettings)
                    {
                        if (a?.anim != null)
                        {
                            value += a.anim.length;
                        }
                    }
                    break;
                case PerformSetting.Types.State:
                    value = defaultLength;
                    break;
            }

            return value; 
        }
        /// <summary>
        /// OnEnter and OnExit always come first, followed by each custom time point's key in list
        /// order; duplicate keys are added as they are.
        /// </summary>
        public void CollectTimePoints(ICollection<string> collection)
        {
            collection.Add("OnEnter");
            collection.Add("OnExit");

            foreach (var p in customTimePoints)
            {
                collection.Add(p.Key);
            }
        }
        public string[] CollectTimePoints()
        {
            // The array is copied out before the using block disposes the temporary list.
            using (var tempList = Buffers.SpawnList<string>())
            {
                CollectTimePoints(tempList);
                return tempList.ToArray();
            }
        }
    }

    public class PerformSetting : Setting<PerformSettingObject>
    {
        public enum Types
        {
            [InspectorName("动作")]
            Action,
            [InspectorName("姿态")]
            Pose,
            [InspectorName("状态")]
            State,
        }
        public enum AnimTypes
        {
            [InspectorName("简单")]
            Simple,
            [InspectorName("序列")]
            Sequence,
            [InspectorName("三段式")]
            ThreePhase,
        }
        public enum StateRepeatModes
        {
            [InspectorName("重新进入")]
            Reenter,
            [InspectorName("无视")]
            Ignore,
            [InspectorName("独立计时")]
            Independent,
            [InspectorName("累加时长")]
            AddLength,
            [InspectorName("覆写时长")]
            OverrideLength,
            [InspectorName("取最大时长")]
            TakeLongerLength,
            [InspectorName("取最小时长")]
            TakeShorterLength,
        }

        /// <summary>
        /// Groups the settings fired by one trigger key: what to spawn, what to despawn, which
        /// sounds to play and which events to raise. Any of the lists may be empty.
        /// </summary>
        public class Triggers
        {
            public ReadOnlyCollection<PerformVFXSetting> VFXList_Spawn { get; }
            public ReadOnlyCollection<PerformVFXSetting> VFXList_Despawn { get; }
            public ReadOnlyCollection<PerformMaterialSetting> MaterialList_Spawn { get; }
            public ReadOnlyCollection<PerformMaterialSetting> MaterialList_Despawn { get; }
            public ReadOnlyCollection<PerformSFXSetting> SFXList { get; }
            public ReadOnlyCollection<PerformEventSetting> EventList { get; }

            public Triggers(
                IEnumerable<PerformVFXSettingObject> vfxSpawn,
                IEnumerable<PerformVFXSettingObject> vfxDespawn,
                IEnumerable<PerformMaterialSettingObject> materialSpawn,
                IEnumerable<PerformMaterialSettingObject> materialDespawn,
                IEnumerable<PerformSFXSettingObject> sfx,
                IEnumerable<PerformEventSettingObject> events)
            {
                VFXList_Spawn = SettingUtility.TakeSettings(vfxSpawn, false, false).ToReadOnly();
                VFXList_Despawn = SettingUtility.TakeSettings(vfxDespawn, false, false).ToReadOnly();
                MaterialList_Spawn = SettingUtility.TakeSettings(materialSpawn, false, false).ToReadOnly();
                MaterialList_Despawn = SettingUtility.TakeSettings(materialDespawn, false, false).ToReadOnly();
                SFXList = SettingUtility.TakeSettings(sfx, false, false).ToReadOnly();
                EventList = SettingUtility.TakeSettings(events, false, false).ToReadOnly();
            }
        }

        public Types Type => SettingObject.type;
        public StateRepeatModes StateRepeatMode => SettingObject.stateRepeatMode;
        /// <summary>
        /// Computed once in OnInit from GetLength, so later changes to the clips or to
        /// defaultLength are not reflected here.
        /// </summary>
        public float DefaultLength { get; private set; }
        public ReadOnlyCollection<PerformTimePointSetting> CustomTimePoints { get; private set; }
        /// <summary>
        /// True only when there is at least one custom time point; OnEnter and OnExit are not
        /// counted.
        /// </summary>
        public bool HasTimePoint { get; private set; }
        public ReadOnlyDictionary<string, Triggers> TimePointTriggerDict { get; private set; }
        public ReadOnlyDictionary<string, Triggers> EventTriggerDict { get; private set; }

        protected override void OnInit()
        {
            base.OnInit();

            // Every custom time point receives this perform's length before its setting is built,
            // so its NormalizedTime is measured against it. With a length of 2, a point at time
            // 0.5 gets 0.25; with a length of 0 it gets NaN.
            DefaultLength = SettingObject.GetLength();
            foreach (var s in SettingObject.customTimePoints)
            {
                s.length = DefaultLength;
            }

            // Sorted by Time, so the collection runs from the earliest point to the latest
            // whatever the list order.
            CustomTimePoints = SettingUtility.TakeSettings(SettingObject.customTimePoints, true, false).OrderBy(t => t.Time).ToReadOnly();
            HasTimePoint = CustomTimePoints.Count > 0;
            
            // Each kind of entry is split by trigger type, once by its start trigger and once by
            // its end trigger where it has one; the two blocks below then split each group by key.
            var vfx_ts = SettingObject.vfxSettings.ToLookup(s => s.trigger_start.type);
            var vfx_te = SettingObject.vfxSettings.ToLookup(s => s.trigger_end.type);
            var m_ts = SettingObject.materialSettings.ToLookup(s => s.trigger_start.type);
            var m_te = SettingObject.materialSettings.ToLookup(s => s.trigger_end.type);
            var s_ts = SettingObject.sfxSettings.ToLookup(s => s.trigger_start.type);
            var e_ts = SettingObject.eventSettings.ToLookup(s => s.trigger_start.type);
            {
                var vfxSpawn = vfx_ts[PerformTrigger.TriggerTypes.TimePoint].ToLookup(s => s.trigger_start.key);
                // Only entries whose despawnType is ByEvent land in a despawn list; ByTime and
                // ByVFXLifetime entries are never collected for despawn here.
                var vfxDespawn = vfx_te[PerformTrigger.TriggerTypes.TimePoint].Where(s => s.despawnType == PerformVFXSetting.DespawnTypes.ByEvent).ToLookup(s => s.trigger_end.key);
                var materialSpawn = m_ts[PerformTrigger.TriggerTypes.TimePoint].ToLookup(s => s.trigger_start.key);
                var materialDespawn = m_te[PerformTrigger.TriggerTypes.TimePoint].Where(s => s.despawnType == PerformVFXSetting.DespawnTypes.ByEvent).ToLookup(s => s.trigger_end.key);
                var sfx = s_ts[PerformTrigger.TriggerTypes.TimePoint].ToLookup(s => s.trigger_start.key);
                var events = e_ts[PerformTrigger.TriggerTypes.TimePoint].ToLookup(s => s.trigger_start.key);
                // Keys are OnEnter, OnExit and each custom time point key. Indexing a lookup with
                // a key it lacks yields an empty sequence, so every key gets a Triggers, and
                // entries whose key matches no time point are left out. For example, a VFX started
                // by TimePoint "Hit" appears only if a custom time point keyed Hit exists.
                TimePointTriggerDict = (from key in SettingObject.CollectTimePoints()
                                        select (key, info:
                                            new Triggers(
                                                vfxSpawn[key],
                                                vfxDespawn[key],
                                                materialSpawn[key],
                                                materialDespawn[key],
                                                sfx[key],
                                                events[key]
                                                )))
                                        .ToReadOnlyDictionary(p => p.key, p => p.info);
            }
            { 
                // The same grouping as above, for entries triggered by events.
                var vfxSpawn = vfx_ts[PerformTrigger.TriggerTypes.Event].ToLookup(s => s.trigger_start.key);
                var vfxDespawn = vfx_te[PerformTrigger.TriggerTypes.Event].Where(s => s.despawnType == PerformVFXSetting.DespawnTypes.ByEvent).ToLookup(s => s.trigger_end.key);
                var materialSpawn = m_ts[PerformTrigger.TriggerTypes.Event].ToLookup(s => s.trigger_start.key);
                var materialDespawn = m_te[PerformTrigger.TriggerTypes.Event].Where(s => s.despawnType == PerformVFXSetting.DespawnTypes.ByEvent).ToLookup(s => s.trigger_end.key);
                var sfx = s_ts[PerformTrigger.TriggerTypes.Event].ToLookup(s => s.trigger_start.key);
                var events = e_ts[PerformTrigger.TriggerTypes.Event].ToLookup(s => s.trigger_start.key);
                // Keys come from the owning performer's custom events, so performer must already
                // be set; an entry keyed to an event the performer does not list is dropped.
                EventTriggerDict = (from key in SettingObject.performer.CollectEvents()
                                    select (key,
                                            info:
                                            new Triggers(
                                                vfxSpawn[key],
                                                vfxDespawn[key],
                                                materialSpawn[key],
                                                materialDespawn[key],
                                                sfx[key],
                                                events[key]
                                                )))
                                    .ToReadOnlyDictionary(p => p.key, p => p.info);
            }
        }

        /// <summary>
        /// An index of -1 sums every clip; any other index is clamped into range. An entry with no
        /// clip counts 0, as in GetLength.
        /// </summary>
        public float GetAnimationLength(int index = -1)
        {
            // For a State perform this sum can differ from DefaultLength, which comes from
            // defaultLength instead.
            if (index == -1)
            {
                var len = 0f;
                foreach (var a in SettingObject.animSettings)
                {
                    if (a?.anim != null)
                    {
                        len += a.anim.length;
                    }
                }
                return len;
            }
            else
            {
                // With three clips, for example, an index of 5 reads the third clip and -4 reads
                // the first.
                index = index.Clamp(0, SettingObject.animSettings.Count - 1);
                var anim = SettingObject.animSettings[index]?.anim;
                return anim != null ? anim.length : 0;
            }
        }
    }
}
