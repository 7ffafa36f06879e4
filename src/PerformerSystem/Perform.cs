/*
 * Drives one pooled playback instance for a Performer, built from a PerformSetting. Spawn takes an
 * anim or state subclass from the pool and binds the performer and setting; subclasses then call
 * InternalEnter, InternalUpdate with elapsed time, and InternalExit, in that order. Each of these
 * fires keyed time points, whose trigger sets spawn and despawn VFX, swap and restore materials,
 * play sounds and raise performer events, and the performer is also told of each time point. VFX
 * placement follows the current target list, which callers fill and which is cleared on exit and
 * on return to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utility.PoolSystem;
using Utility.SettingSystem;
using Utility.TaskSystem;

namespace Utility.GameSystem.PerformerSystem
{
    public class Perform : PoolItem, IPerformInternal, IGuid
    {
        // ================================ FUNCTION ================================





        public static Perform Spawn(Performer performer, PerformSetting setting)
        {
            // Action and Pose make an anim perform and State a state perform; any other type
            // leaves perform null, and the next assignment throws.
            Perform perform = null;
            switch (setting.Type)
            {
                case PerformSetting.Types.Action:
                case PerformSetting.Types.Pose:
                    perform = SimplePools.Spawn<AnimPerform>();
                    break;
                case PerformSetting.Types.State:
                    perform = SimplePools.Spawn<StatePerform>();
                    break;
            }
            
            perform.Performer = performer;
            perform.Setting = setting;

            return perform;
        }

        public void Despawn()
        {
            SimplePools.Despawn(this);
        }

        /// <summary>
        /// Clears the references and targets so that an instance reused by Spawn does not carry
        /// over the previous performer, setting or targets.
        /// </summary>
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            Performer = null;
            Setting = null;
            TargetList.Clear();
        }


        // ================================ PROPERTY ================================

        public Performer Performer { get; private set; }
        public PerformSetting Setting { get; private set; }

        /// <summary>
        /// Created once per instance and reused across pool cycles; callers fill it through
        /// PerformContext, and it is emptied on exit and on despawn.
        /// </summary>
        public List<PosRef> TargetList { get; } = new List<PosRef>();

        public Guid Id { get; private set; }
        /// <summary>
        /// Id gets a fresh Guid on enter and goes back to default on exit, so this is true only
        /// between InternalEnter and InternalExit.
        /// </summary>
        public bool IsActive => Id != default;
        public float TimeScale => Performer?.TimeScale ?? 1;

        void IPerformInternal.OnEvent(string eventKey) => OnEvent(eventKey);


        // ================================ PROTECTED ================================

        private int m_timePointIndex = 0;

        protected IPerformerInternal PerformerInternal => Performer;

        public override string ToString() => Setting?.Key ?? "NoSetting";

        private void InvokeTimePoint(string timePoint)
        {
            // Uses the indexer rather than TryGetValue as OnEvent does, so every key that reaches
            // here, OnEnter and OnExit included, needs an entry in TimePointTriggerDict.
            InternalTrigger(Setting.TimePointTriggerDict[timePoint]);
            PerformerInternal.OnTimePoint(this, timePoint);
        }

        private void OnEvent(string eventKey)
        {
            // Event keys with no entry in EventTriggerDict are ignored.
            if (Setting.EventTriggerDict.TryGetValue(eventKey, out PerformSetting.Triggers triggers))
                InternalTrigger(triggers);
        }

        protected void InternalEnter()
        {
            // Id is set before OnEnter fires, so its handlers already see the perform as active;
            // resetting the index lets every custom time point fire again on re-entry.
            Id = Guid.NewGuid();
            m_timePointIndex = 0;
            InvokeTimePoint("OnEnter");
        }

        protected void InternalExit()
        {
            // OnExit fires while Id and targets are still set, so exit triggers can still aim VFX
            // at the targets; only afterwards is the perform marked inactive and its targets
            // dropped.
            InvokeTimePoint("OnExit");
            Id = default;
            TargetList.Clear();
        }

        /// <summary>
        /// time is the elapsed time since enter as supplied by the subclass, such as StatePerform's
        /// Time; each PosRef's Update result is written back into its slot.
        /// </summary>
        protected void InternalUpdate(float time)
        {
            // 更新 targets 列表
            for (int i = 0; i < TargetList.Count; i++)
                TargetList[i] = TargetList[i].Update();

            // 时间点更新
            if (Setting.HasTimePoint)
            {
                // Points must be in ascending Time order, because the scan resumes at
                // m_timePointIndex and stops at the first point still in the future, so each fires
                // once per enter. Example: points at 0.2 and 0.5 with time 0.3 fire the first,
                // move the index to 1 and stop; a later call with 0.6 fires the second, and one
                // large step can fire several at once.
                for (int i = m_timePointIndex; i < Setting.CustomTimePoints.Count; i++)
                {
                    var timePointSetting = Setting.CustomTimePoints[i];
                    if (time >= timePointSetting.Time)
                    {
                        InvokeTimePoint(timePointSetting.Key);
                        m_timePointIndex++;
                    }
                    else break; // 待触发的时间点时间比较大，不用继续循环了
                }
            }
        }


        /// <summary>
        /// Applies a trigger set in fixed order: VFX spawns, VFX despawns, material replacements,
        /// material restores, sounds, then performer events.
        /// </summary>
        protected void InternalTrigger(PerformSetting.Triggers triggers)
        {
            var list = triggers.VFXList_Spawn;
            for (var i = 0; i < list.Count; i++)
            {
                var vfxSpawn = list[i];
                // A positive SpawnInterval only matters for ManyToOne and ManyToMany, which are
                // handed to the performer's task updater as a staggered routine and skipped here;
                // other relation types with an interval still spawn at once below.
                if (vfxSpawn.SpawnInterval > 0)
                {
                    // 目标和特效是多对 一出多个特效 或者 多对多出特效 则进程序
                    if (vfxSpawn.TargetRelationType == PerformVFXSetting.TargetRelationTypes.ManyToOne ||
                        vfxSpawn.TargetRelationType == PerformVFXSetting.TargetRelationTypes.ManyToMany)
                    {
                        Performer.TaskUpdater.AddNew(() => SpawnVFXRoutine(vfxSpawn));
                        continue;
                    }
                }

                var count = Math.Max(1, TargetList.Count); // 如果没有目标，按 1 对待
                var targetRelationType = vfxSpawn.TargetRelationType;
                switch (targetRelationType)
                {
                    // One VFX per target, each bound to its own target; with no targets a single
                    // VFX is spawned and left without targets.
                    case PerformVFXSetting.TargetRelationTypes.OneToOne:
                    {
                        for (var j = 0; j < count; j++)
                        {
                            var vfx = PerformerInternal.SpawnVFX(this, vfxSpawn) as TargetedPerformObject;
                            if (vfx != null && !TargetList.IsEmpty())
                            {
                                vfx.SetTargets(TargetList[j]);
                                vfx.SetPreferTarget(vfxSpawn.TargetPrefer);
                            }
                        }

                        break;
                    }
                    case PerformVFXSetting.TargetRelationTypes.OneToMany:
                    {
                        // 一个特效作用在多个目标上
                        var targetCounter = vfxSpawn.FollowTarget ? 1 : vfxSpawn.GetTargetCount();
                        // The flag is cleared on vfxSpawn itself, so it stays false on that
                        // setting object and later triggers of it group targets by GetTargetCount
                        // instead of one per target.
                        vfxSpawn.FollowTarget =
                            false; // 跟随目标仅在首次创建特效时使用
                        // Example: 7 targets with a group size of 3 gives 3 groups, the last of 1.
                        // Clamp keeps at least one group.
                        var groupCount = NumberEX.Clamp((count + targetCounter - 1) / targetCounter, 1);
                        for (var g = 0; g < groupCount; g++)
                        {
                            var groupStart = g * targetCounter;

                            var groupCount2 = 0;
                            // The group size is the remainder capped at the full size: with 7
                            // targets and size 3, group 2 starts at 6 and gets 7 - 6 = 1 target.
                            if (count - groupStart > targetCounter)
                                groupCount2 = targetCounter;
                            else
                                groupCount2 = count - groupStart;

                            var vfx = PerformerInternal.SpawnVFX(this, vfxSpawn) as TargetedPerformObject;
                            if (vfx != null && !TargetList.IsEmpty())
                            {
                                // Each VFX receives its group's slice of targets as one list.
                                vfx.SetTargets(TargetList.GetRange(groupStart, groupCount2));
                                vfx.SetPreferTarget(vfxSpawn.TargetPrefer);
                            }
                        }

                        break;
                    }
                    case PerformVFXSetting.TargetRelationTypes.ManyToOne:
                    {
                        // 多个特效作用一个目标
                        for (var j = 0; j < count; j++)
                        {
                            // Re-read for every target, so each target can get its own number of
                            // VFX.
                            var oneTargetVfxCount = vfxSpawn.GetOneTargetVFXCount();

                            // The using disposes the pooled list at the end of each target's
                            // iteration.
                            using var vfxList = Buffers.SpawnList<TargetedPerformObject>();
                            for (var v = 0; v < oneTargetVfxCount; v++)
                            {
                                var vfx = PerformerInternal.SpawnVFX(this, vfxSpawn) as TargetedPerformObject;
                                if (vfx != null && !TargetList.IsEmpty())
                                {
                                    vfx.SetTargets(TargetList[j]);
                                    vfxList.Add(vfx);
                                    vfx.SetPreferTarget(vfxSpawn.TargetPrefer);
                                }
                            }

                            // VFX sharing one target are linked to each other only when more than
                            // one was bound to it.
                            if (vfxList.Count > 1)
                            {
                                foreach (var vfx in vfxList)
                                {
                                    if (vfx == null)
                                        continue;
                                    vfx.SetSameTargetedPerformObjects(vfxList);
                                }
                            }
                        }

                        break;
                    }
                    case PerformVFXSetting.TargetRelationTypes.ManyToMany:
                    {
                        // 多个特效作用多个目标
                        var targetCounter = vfxSpawn.GetTargetCount();
                        // Groups form as in OneToMany, but instead of one VFX per group, each
                        // target inside a group gets its own batch of oneTargetVfxCount linked
                        // VFX.
                        var groupCount = NumberEX.Clamp((count + targetCounter - 1) / targetCounter, 1);
                        var oneTargetVfxCount = vfxSpawn.GetOneTargetVFXCount();
                        for (var g = 0; g < groupCount; g++)
                        {
                            var groupStart = g * targetCounter;

                            var groupCount2 = 0;
                            if (count - groupStart > targetCounter)
                                groupCount2 = targetCounter;
                            else
                                groupCount2 = count - groupStart;

                            for (var j2 = 0; j2 < groupCount2; j2++)
                            {
                                using var vfxList = Buffers.SpawnList<TargetedPerformObject>();
                                for (var v = 0; v < oneTargetVfxCount; v++)
                                {
                                    var vfx = PerformerInternal.SpawnVFX(this, vfxSpawn) as TargetedPerformObject;
                                    if (vfx != null && !TargetList.IsEmpty())
                                    {
                                        // Element j2 of the slice is the same as
                                        // TargetList[groupStart + j2].
                                        vfx.SetTargets(TargetList.GetRange(groupStart, groupCount2)[j2]);
                                        vfxList.Add(vfx);
                                        vfx.SetPreferTarget(vfxSpawn.TargetPrefer);
                                    }
                                }

                                if (vfxList.Count > 1)
                                {
                                    foreach (var vfx in vfxList)
                                    {
                                        if (vfx == null)
                                            continue;
                                        vfx.SetSameTargetedPerformObjects(vfxList);
                                    }
                                }
                            }
                        }

                        break;
                    }
                    default:
                        // An unknown relation type throws, so the remaining VFX, materials, sounds
                        // and events of this trigger set are not applied.
                        throw new ArgumentOutOfRangeException();
                }
            }

            var vfxsDespawn = triggers.VFXList_Despawn;
            for (var i = 0; i < vfxsDespawn.Count; i++)
                PerformerInternal.DespawnVFX(vfxsDespawn[i]);

            var materialsSpawn = triggers.MaterialList_Spawn;
            for (var i = 0; i < materialsSpawn.Count; i++)
                PerformerInternal.ReplaceMaterial(this, materialsSpawn[i]);

            var materialDespawn = triggers.MaterialList_Despawn;
            for (var i = 0; i < materialDespawn.Count; i++)
                PerformerInternal.ReReplaceMaterial(materialDespawn[i]);

            var sfxList = triggers.SFXList;
            for (var i = 0; i < sfxList.Count; i++)
                PerformerInternal.PlaySFX(sfxList[i]);

            var eventList = triggers.EventList;
            for (var i = 0; i < eventList.Count; i++)
                this.Performer.InvokeEvent(eventList[i].EventKey);

            // Runs on the performer's TaskUpdater, so it outlives this call and reads TargetList
            // live, while count is taken once when the routine starts.
            IEnumerator SpawnVFXRoutine(PerformVFXSetting vfxSpawn)
            {
                // 目标数
                var count = Math.Max(1, TargetList.Count); // 如果没有目标，按 1 对待
                var targetRelationType = vfxSpawn.TargetRelationType;
                switch (targetRelationType)
                {
                    case PerformVFXSetting.TargetRelationTypes.ManyToOne:
                    {
                        // 多个特效作用一个目标
                        for (var j = 0; j < count; j++)
                        {
                            var oneTargetVfxCount = vfxSpawn.GetOneTargetVFXCount(); // 多少个特效对应一个目标

                            using var vfxList = Buffers.SpawnList<TargetedPerformObject>();
                            for (var v = 0; v < oneTargetVfxCount; v++)
                            {
                                var vfx = PerformerInternal.SpawnVFX(this, vfxSpawn) as TargetedPerformObject;
                                if (vfx != null && !TargetList.IsEmpty())
                                {
                                    vfx.SetTargets(TargetList[j]);
                                    vfxList.Add(vfx);
                                    vfx.SetPreferTarget(vfxSpawn.TargetPrefer);
                                }
                            }

                            if (vfxList.Count > 1)
                            {
                                foreach (var vfx in vfxList)
                                {
                                    if (vfx == null)
                                        continue;
                                    vfx.SetSameTargetedPerformObjects(vfxList);
                                }
                            }

                            // Waits after every target, the last included: with 3 targets and
                            // interval 0.5 the batches appear at 0, 0.5 and 1.0 and the routine
                            // ends at 1.5.
                            yield return Tasks.WaitTime(vfxSpawn.SpawnInterval);
                        }

                        break;
                    }
                    case PerformVFXSetting.TargetRelationTypes.ManyToMany:
                    {
                        // 多个特效作用多个目标
                        var targetCounter = vfxSpawn.GetTargetCount();
                        var groupCount = NumberEX.Clamp((count + targetCounter - 1) / targetCounter, 1);
                        var oneTargetVfxCount = vfxSpawn.GetOneTargetVFXCount();
                        // Groups run one after another; within a group every target's batch starts
                        // at once through a parallel composite, and the next group begins only
                        // after all of them finish their wait.
                        for (var group = 0; group < groupCount; group++)
                        {
                            var groupStart = group * targetCounter;
                            var groupCount2 = 0;
                            if (count - groupStart > targetCounter)
                                groupCount2 = targetCounter;
                            else
                                groupCount2 = count - groupStart;

                            IEnumerator Routine(int index)
                            {
                                using var vfxList = Buffers.SpawnList<TargetedPerformObject>();
                                for (var v = 0; v < oneTargetVfxCount; v++)
                                {
                                    var vfx = PerformerInternal.SpawnVFX(this, vfxSpawn) as TargetedPerformObject;
                                    if (vfx != null)
                                    {
                                        // Targets may change while earlier groups wait, for
                                        // example when exit clears them; if the list no longer
                                        // covers this group, the VFX is still spawned but left
                                        // unbound and unlinked.
                                        if (TargetList.Count < groupStart + groupCount2)
                                            continue;
                                        vfx.SetTargets(TargetList.GetRange(groupStart, groupCount2)[index]);
                                        vfxList.Add(vfx);
                                        vfx.SetPreferTarget(vfxSpawn.TargetPrefer);
                                    }
                                }

                                if (vfxList.Count > 1)
                                {
                                    foreach (var vfx in vfxList)
                                    {
                                        if (vfx == null)
                                            continue;
                                        vfx.SetSameTargetedPerformObjects(vfxList);
                                    }
                                }

                                yield return Tasks.WaitTime(vfxSpawn.SpawnInterval);
                            }

                            IEnumerator Routine2()
                            {
                                var composite = Tasks.Composite.Parallel();
                                for (var i = 0; i < groupCount2; i++)
                                {
                                    // Copies the loop variable so each lambda captures its own
                                    // index rather than the shared i.
                                    var index = i;
                                    composite.AddNew(() => Routine(index));
                                }

                                yield return composite;
                            }

                            yield return Routine2();
                        }

                        break;
                    }
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
