/*
 * Keeps the set of statuses attached to one logic object and exposes it to the logic framework as
 * queries, actions and events. New statuses go through Add, which spawns and initialises one and
 * then either merges it into an existing status with the same key or stores it through
 * Internal_Add. Every stored status is held three ways at once (the ordered statusList, the id
 * dictionary and the grouped Statuses collection), so add and remove must keep all three in step.
 * Lifetime ticking and death checks set m_Ticking, which turns removals into dead-marking until
 * the check loop is done. SetupCategory registers the enum classes below and ties their setting
 * parameters to a concrete status setting type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utility.DataSystem;
using Utility.DataStruct;
using Utility.DataStructure;
using Utility.DataStructure.SmartCollection;
using Utility.DataStructure.SmartCollection.ExtendedCollection;
using Utility.Extensions;
using Utility.GameSystem.LogicFramework;
using Utility.GameSystem.LogicFramework.Definition;
using Utility.GameSystem.LogicFramework.Internal;
using Utility.PoolSystem;
using static Utility.GameSystem.LogicFramework.LogicCenter;
using static Utility.GameSystem.LogicFramework.LogicUtility;
using static Utility.GameSystem.StatusSystem.C_BaseStatusGroup.Actions;
using static Utility.GameSystem.StatusSystem.C_BaseStatusGroup.Events;
using static Utility.GameSystem.StatusSystem.C_BaseStatusGroup.Properties;

namespace Utility.GameSystem.StatusSystem
{
    public abstract class C_BaseStatusGroup : LogicGeneralObject.LogicBaseComponent
    {
        /// <summary>
        /// Concrete status type this group holds; DuplicateStatus rejects any entity that is not an
        /// instance of it.
        /// </summary>
        public abstract Type StatusType { get; }
        /// <summary>
        /// Returns a fresh status for the setting key; Add calls Init on it straight after, so the
        /// returned object needs no setup of its own.
        /// </summary>
        protected abstract BaseStatus SpawnStatus(string key);

        /// <summary>
        /// Gives a status back to the pool only when it reports this group as its owner, so a
        /// status belonging to another group, or null, is left alone.
        /// </summary>
        protected virtual void DespawnStatus(BaseStatus status)
        {
            if (status != null && status.StatusGroup == this)
            {
                SimplePools.Despawn(status);
            }
        }

        /// <summary>
        /// Kept in ascending setting Order by Internal_Add; Count and GetEnumerator expose this
        /// list, so enumeration follows that order.
        /// </summary>
        protected List<BaseStatus> statusList = new List<BaseStatus>();
        /// <summary>
        /// Lookup by status Id for RemoveById and Internal_Remove; Dictionary.Add throws on a
        /// repeated Id, so each stored status must have a distinct Id.
        /// </summary>
        protected Dictionary<Guid, BaseStatus> idStatusDict = new Dictionary<Guid, BaseStatus>();

        // Set while statuses are ticked or checked: a removal asked for then only marks the status
        // dead, and RemoveDiedStatus takes it out after its check loop.
        private bool m_Ticking;

        /// <summary>
        /// Grouped view of the same statuses by key, status type, source and key plus source, used
        /// for merge lookups, bulk removal and queries.
        /// </summary>
        public readonly Statuses statuses = new Statuses();

        public int Count => statusList.Count;

        public IEnumerator<BaseStatus> GetEnumerator() => statusList.GetEnumerator();

        /// <summary>
        /// Links the status to the owning object under the Status relation, stores it in all three
        /// collections, then fires the add callback and event.
        /// </summary>
        protected BaseStatus Internal_Add(BaseStatus status)
        {
            LogicUtility.Connect(Obj.Id, status.Id, "Status");
            statuses.Add(status);
            idStatusDict.Add(status.Id, status);
            statusList.Add(status);
            // Sorting is needed only when the new status has a lower Order than the current last
            // one. Example: Orders [1, 3] plus a new 2 gives 3 > 2, so the list is sorted to [1,
            // 2, 3]; adding 5 instead appends with no sort. Equal Orders never trigger a sort here
            // because the test is strict.
            if (statusList.Count > 1 &&
                ((BaseStatusSetting) statusList[statusList.Count - 2].SettingLogic.Setting).Order > ((BaseStatusSetting) status.SettingLogic.Setting).Order)
            {
                statusList.Sort((a, b) => ((BaseStatusSetting) a.SettingLogic.Setting).Order.CompareTo(((BaseStatusSetting) b.SettingLogic.Setting).Order));
            }

            OnAddStatus(status);
            return status;
        }

        /// <summary>
        /// Lets the existing status a absorb b. If TryMerge reports that b still has to be added, b
        /// becomes a separate status; otherwise a keeps the merged state, its merge callback and
        /// event fire, and b goes back to the pool. The return value is whichever status remains in
        /// the group.
        /// </summary>
        protected BaseStatus Internal_Merge(BaseStatus a, BaseStatus b)
        {
            a.TryMerge(b, out var needAdd);
            if (needAdd)
            {
                return Internal_Add(b);
            }
            else
            {
                OnMergeStatus(a);
                DespawnStatus(b);
                return a;
            }
        }

        /// <summary>
        /// Removal has two modes. During a tick or death check the status is only marked not alive,
        /// and RemoveDiedStatus removes it after its loop. Otherwise a status whose Id is unknown
        /// is ignored, and a known one is unlinked, taken out of all three collections, given its
        /// remove callback and event, and only then despawned, so callbacks still see a live
        /// object.
        /// </summary>
        protected void Internal_Remove(BaseStatus status)
        {
            if (m_Ticking)
            {
                status.Data.Alive = false;
            }
            else if (idStatusDict.ContainsKey(status.Id))
            {
                LogicUtility.Disconnect(Obj.Id, status.Id);
                statuses.Remove(status);
                idStatusDict.Remove(status.Id);
                statusList.Remove(status);
                OnRemoveStatus(status);
                DespawnStatus(status);
            }
        }

        /// <summary>
        /// The status callback runs before the local event, so event handlers see a status that has
        /// already handled its own add.
        /// </summary>
        protected virtual void OnAddStatus(BaseStatus status)
        {
            status.Callbacks.OnAdd(this);
            LocalEvent(StatusGroup_OnAddStatus).SetParams(status.Id).Execute();
        }

        protected virtual void OnRemoveStatus(BaseStatus status)
        {
            status.Callbacks.OnRemove();
            LocalEvent(StatusGroup_OnRemoveStatus).SetParams(status.Id).Execute();
        }

        protected virtual void OnMergeStatus(BaseStatus status)
        {
            status.Callbacks.OnMerge();
            LocalEvent(StatusGroup_OnMergeStatus).SetParams(status.Id).Execute();
        }

        /// <summary>
        /// Resetting the component empties the group through Clear.
        /// </summary>
        protected override void OnReset()
        {
            base.OnReset();
            Clear();
        }

        /// <summary>
        /// Hook for subclasses to change the incoming layer count; the default returns it
        /// unchanged.
        /// </summary>
        protected virtual double CalcApplyLayerNumber(string key, Guid sourceId, double rawLayer) => rawLayer;

        /// <summary>
        /// Builds a status and then merges or adds it, returning the status that ends up in the
        /// group, or null for a null key.
        /// </summary>
        public BaseStatus Add(string key, Guid sourceId, double lifetime = 0, double layer = 1, double value_0 = 0,
            double value_1 = 0, double value_2 = 0, double value_3 = 0)
        {
            if (key == null)
            {
                Debug.LogWarning("Status key is null");
                return null;
            }

            // The adjusted layer is what Init receives, so merges see the value after the hook.
            layer = CalcApplyLayerNumber(key, sourceId, layer);

            // The new status is fully initialised before any merge lookup, so TryMerge compares
            // two complete statuses.
            var newStatus = SpawnStatus(key);
            newStatus.Init(this, sourceId, lifetime, layer, value_0, value_1, value_2, value_3);

            // AdvanceMerge only changes which existing status is picked. It prefers one with the
            // same key and source and falls back to any with the same key. Example: Burn from
            // source A exists and Burn from source B arrives; there is no (Burn, B) group, so it
            // merges into A's Burn.
            if (((BaseStatusSetting) newStatus.SettingLogic.Setting).StatusMergeType == BaseStatusSetting.StatusMergeTypes.AdvanceMerge)
            {
                var sameKeySourceIdGroup = statuses.GroupByKeySourceId[(key, sourceId)];
                if (sameKeySourceIdGroup.Count != 0)
                {
                    return Internal_Merge(sameKeySourceIdGroup.First(), newStatus);
                }

                var sameKeyGroup = statuses.GroupByKey[key];
                if (sameKeyGroup.Count != 0)
                {
                    return Internal_Merge(sameKeyGroup.First(), newStatus);
                }

                return Internal_Add(newStatus);
            }
            else
            {
                // Other merge types merge into the first status with the same key whatever its
                // source, and add only when the key is new.
                var sameKeyGroup = statuses.GroupByKey[key];
                if (sameKeyGroup.Count == 0)
                {
                    return Internal_Add(newStatus);
                }
                else
                {
                    return Internal_Merge(sameKeyGroup.First(), newStatus);
                }
            }
        }

        /// <summary>
        /// Despawns every status and empties all three collections directly. Unlike
        /// Internal_Remove, it fires no remove callbacks or events and calls no Disconnect.
        /// </summary>
        public void Clear()
        {
            foreach (var status in statusList)
            {
                SimplePools.Despawn(status);
            }

            statusList.Clear();
            idStatusDict.Clear();
            statuses.Clear();
        }

        /// <summary>
        /// Removes every status with this setting key, from any source. The group is copied into a
        /// pooled list first because each Internal_Remove changes the group being read; disposing
        /// the list returns it to the pool.
        /// </summary>
        public void RemoveByKey(string key)
        {
            using (var removeBuffer = Buffers.SpawnList<BaseStatus>(statuses.GroupByKey[key]))
            {
                foreach (var e in (List<BaseStatus>) removeBuffer)
                {
                    Internal_Remove(e);
                }
            }
        }

        /// <summary>
        /// Same copy-then-remove pattern as RemoveByKey, selecting statuses by source Id.
        /// </summary>
        public void RemoveBySource(Guid sourceId)
        {
            using (var removeBuffer = Buffers.SpawnList<BaseStatus>(statuses.GroupBySourceId[sourceId]))
            {
                foreach (var e in (List<BaseStatus>) removeBuffer)
                {
                    Internal_Remove(e);
                }
            }
        }

        /// <summary>
        /// Removes only statuses that match both the key and the source, using the same buffered
        /// pattern.
        /// </summary>
        public void RemoveByKey(string key, Guid sourceId)
        {
            using (var removeBuffer = Buffers.SpawnList<BaseStatus>(statuses.GroupByKeySourceId[(key, sourceId)]))
            {
                foreach (var e in (List<BaseStatus>) removeBuffer)
                {
                    Internal_Remove(e);
                }
            }
        }

        /// <summary>
        /// An unknown Id does nothing.
        /// </summary>
        public void RemoveById(Guid id)
        {
            if (idStatusDict.TryGetValue(id, out var status))
            {
                Internal_Remove(status);
            }
        }

        /// <summary>
        /// Snapshots all statuses into a pooled list so the predicate can be tested and removals
        /// made without changing the collection being enumerated.
        /// </summary>
        public void RemoveIf(Predicate<BaseStatus> pred)
        {
            using (var removeBuffer = Buffers.SpawnList<BaseStatus>(statuses))
            {
                foreach (var status in (List<BaseStatus>) removeBuffer)
                {
                    if (pred(status))
                    {
                        Internal_Remove(status);
                    }
                }
            }
        }

        /// <summary>
        /// Enumerates the live collection with no copy, which works because it returns right after
        /// the single removal. A null predicate removes the first status enumerated.
        /// </summary>
        public void RemoveFirst(Predicate<BaseStatus> pred)
        {
            foreach (var status in statuses)
            {
                if (pred == null || pred(status))
                {
                    Internal_Remove(status);
                    return;
                }
            }
        }

        /// <summary>
        /// Runs CheckAlive on every status in list order and removes the dead ones afterwards.
        /// </summary>
        public void RemoveDiedStatus()
        {
            //减少列表分配
            Buffers.List<BaseStatus> removeBuffer = null;

            // While this flag is set, any removal triggered from inside CheckAlive only marks the
            // status dead, so statusList does not shift under the index loop.
            m_Ticking = true;
            for (var i = 0; i < statusList.Count; i++)
            {
                var status = statusList[i];
                status.CheckAlive();
                if (!status.Alive)
                {
                    // The pooled list is spawned only when the first dead status appears, so a
                    // pass with no deaths allocates nothing.
                    if (removeBuffer == null)
                    {
                        removeBuffer = Buffers.SpawnList<BaseStatus>(null);
                    }

                    ((List<BaseStatus>) removeBuffer).Add(status);
                }
            }

            // The flag is cleared before removing so these Internal_Remove calls really take the
            // statuses out instead of marking them again.
            m_Ticking = false;
            if (removeBuffer != null)
            {
                var removeList = (List<BaseStatus>) removeBuffer;
                for (var i = 0; i < removeList.Count; i++)
                {
                    Internal_Remove(removeList[i]);
                }

                removeBuffer.Dispose();
            }
        }

        /// <summary>
        /// Advances each status by dt with removals deferred, then lets RemoveDiedStatus drop the
        /// statuses that have expired; RemoveDiedStatus clears the flag when it finishes.
        /// </summary>
        public void UpdateLifeTime(double dt)
        {
            m_Ticking = true;
            for (var i = 0; i < statusList.Count; i++)
            {
                statusList[i].UpdateLifeTime(dt);
            }

            RemoveDiedStatus();
        }

        /// <summary>
        /// Answers only local property keys from the grouped collection; any other key, or a
        /// non-local query, goes to the base component.
        /// </summary>
        protected override bool OnQuery(OnQueryContext context)
        {
            if (context.IsLocal)
            {
                var parameters = context.Parameters;
                switch (context.LocalKey)
                {
                    #region StatusGroup_Count_Positive

                    case StatusGroup_Count_Positive:
                    {
                        // Counts statuses whose setting has the Positive status type.
                        var count = statuses.GroupByStatusType.GetItemCount(BaseStatusSetting.StatusTypes.Positive);
                        return context.TryAdd_Base(count);
                    }

                    #endregion

                    #region StatusGroup_Count_Negative

                    case StatusGroup_Count_Negative:
                    {
                        var count = statuses.GroupByStatusType.GetItemCount(BaseStatusSetting.StatusTypes.Negative);
                        return context.TryAdd_Base(count);
                    }

                    #endregion

                    #region StatusGroup_Count_Setting

                    case StatusGroup_Count_Setting:
                    {
                        // Parameter 0 is the setting key, and the count covers all sources of that
                        // key.
                        var key = parameters[0].AsString();
                        var count = statuses.GroupByKey.GetItemCount(key);
                        return context.TryAdd_Base(count);
                    }

                    #endregion

                    #region StatusGroup_IdGroup_Positive

                    case StatusGroup_IdGroup_Positive:
                    {
                        var group = statuses.GroupByStatusType[BaseStatusSetting.StatusTypes.Positive];
                        // Returns the Ids of the matching statuses wrapped as a group value for
                        // the caller.
                        return context.TryAdd_Base(Data.New(group));
                    }

                    #endregion

                    #region StatusGroup_IdGroup_Negative

                    case StatusGroup_IdGroup_Negative:
                    {
                        var group = statuses.GroupByStatusType[BaseStatusSetting.StatusTypes.Negative];
                        return context.TryAdd_Base(Data.New(group));
                    }

                    #endregion

                    #region StatusGroup_IdGroup_Neutral

                    case StatusGroup_IdGroup_Neutral:
                    {
                        var group = statuses.GroupByStatusType[BaseStatusSetting.StatusTypes.Neutral];
                        return context.TryAdd_Base(Data.New(group));
                    }

                    #endregion

                    #region StatusGroup_IdGroup_Setting

                    case StatusGroup_IdGroup_Setting:
                    {
                        var key = parameters[0].AsString();
                        // Parameter 0 is the setting key; the result holds the Ids of all statuses
                        // with that key.
                        var group = statuses.GroupByKey[key];
                        return context.TryAdd_Base(Data.New(group));
                    }

                    #endregion
                }
            }

            return base.OnQuery(context);
        }

        /// <summary>
        /// Events this group raises; each one passes the affected status Id as parameter 0.
        /// </summary>
        [EventEnum]
        public static class Events
        {
            [Event("状态组/状态添加时"), Param_Guid(0, "状态Id")]
            public const string StatusGroup_OnAddStatus = "StatusGroup_OnAddStatus";

            [Event("状态组/状态融合时"), Param_Guid(0, "状态Id")]
            public const string StatusGroup_OnMergeStatus = "StatusGroup_OnMergeStatus";

            [Event("状态组/状态移除时"), Param_Guid(0, "状态Id")]
            public const string StatusGroup_OnRemoveStatus = "StatusGroup_OnRemoveStatus";
        }

        /// <summary>
        /// Runs local actions by reading their parameters in the order declared in Actions;
        /// unmatched or non-local actions go to the base component.
        /// </summary>
        protected override bool OnAction(OnActionContext context)
        {
            if (context.IsLocal)
            {
                var parameters = context.Parameters;
                switch (context.LocalKey)
                {
                    #region StatusGroup_AddStatus_Self

                    case StatusGroup_AddStatus_Self:
                    {
                        var key = parameters[0].AsString();
                        var lifetime = parameters[1].AsDouble();
                        var layer = parameters[2].AsDouble();
                        var value0 = parameters[3].AsDouble();
                        var value1 = parameters[4].AsDouble();
                        var value2 = parameters[5].AsDouble();
                        var value3 = parameters[6].AsDouble();
                        // Unlike the Standard action, the source is always this object, so every
                        // parameter index is one lower.
                        var sourceId = Obj.Id;
                        Add(key, sourceId, lifetime, layer, value0, value1, value2, value3);
                        return true;
                    }

                    #endregion

                    #region StatusGroup_AddStatus_Standard

                    case StatusGroup_AddStatus_Standard:
                    {
                        var key = parameters[0].AsString();
                        var sourceId = parameters[1].AsGuid();
                        var lifetime = parameters[2].AsDouble();
                        var layer = parameters[3].AsDouble();
                        var value0 = parameters[4].AsDouble();
                        var value1 = parameters[5].AsDouble();
                        var value2 = parameters[6].AsDouble();
                        var value3 = parameters[7].AsDouble();
                        Add(key, sourceId, lifetime, layer, value0, value1, value2, value3);
                        return true;
                    }

                    #endregion

                    #region StatusGroup_ApplyStatus_Standard

                    case StatusGroup_ApplyStatus_Standard:
                    {
                        // Parameter 0 is the target; the rest are forwarded to the target's
                        // AddStatus_Standard with this object's Id put in the source slot.
                        var object0Id = parameters[0].AsGuid();
                        var object0 = GetEntity(object0Id);
                        // A missing target is skipped silently and the action still reports
                        // success.
                        if (object0 != null)
                        {
                            object0.LocalAction(StatusGroup_AddStatus_Standard)
                                .SetMaster(context.Operation)
                                .SetParams(parameters[1], Obj.Id, parameters[2], parameters[3], parameters[4],
                                    parameters[5], parameters[6], parameters[7])
                                .Execute();
                        }

                        return true;
                    }

                    #endregion

                    #region StatusGroup_RemoveStatus

                    case StatusGroup_RemoveStatus:
                    {
                        // The parameter is a setting key, not a status Id; every status with that
                        // key is removed.
                        var id = parameters[0].AsString();
                        RemoveByKey(id);
                        return true;
                    }

                    #endregion

                    #region StatusGroup_RemoveStatus_ById

                    case StatusGroup_RemoveStatus_ById:
                    {
                        var statusId = parameters[0].AsGuid();
                        RemoveById(statusId);
                        return true;
                    }

                    #endregion

                    #region StatusGroup_RemoveStatus_BySourceId

                    case StatusGroup_RemoveStatus_BySourceId:
                    {
                        var sourceId = parameters[0].AsGuid();
                        RemoveBySource(sourceId);
                        return true;
                    }

                    #endregion

                    #region StatusGroup_DuplicateStatus

                    case StatusGroup_DuplicateStatus:
                    {
                        var statusId = parameters[0].AsGuid();
                        var newSourceId = parameters[1].AsGuid();
                        // Because the copy goes through Add, it follows the normal merge rules and
                        // can merge into an existing status with the same key, possibly the one it
                        // was copied from.
                        var status = GetEntity<BaseStatus>(statusId);
                        if (status != null && StatusType.IsInstanceOfType(status))
                        {
                            // The copy keeps the lifetime, layer and values; only the source is new.
                            Add(status.SettingLogic.Key, newSourceId, status.LifeTime, status.Layer, status.Value_0,
                                status.Value_1, status.Value_2, status.Value_3);
                        }
                        else
                        {
                            // Thrown when the Id resolves to nothing or to a status that is not of
                            // this group's StatusType.
                            throw new Exception("Invalid target");
                        }

                        return true;
                    }
                    #endregion
                }
            }

            return base.OnAction(context);
        }

        /// <summary>
        /// Registers the relation, property, event and action enums into the category, points the
        /// Status relation at the status category named by statusCategoryKey, and types every
        /// setting-key parameter as statusSettingType. The parses run before the lookups below,
        /// which read setting objects for these keys. ApplyStatus uses parameter index 1 because
        /// index 0 is the target Id.
        /// </summary>
        public static void SetupCategory(LogicCategorySettingObject category, string statusCategoryKey,
            Type statusSettingType)
        {
            LogicSettingCenter.ParseLogicEnumClass(category, typeof(Relations));
            LogicSettingCenter.ParseLogicEnumClass(category, typeof(Properties));
            LogicSettingCenter.ParseLogicEnumClass(category, typeof(Events));
            LogicSettingCenter.ParseLogicEnumClass(category, typeof(Actions));
            category.GetRelationSettingObject(Relations.Status).targetCategory =
                LogicSettingCenter.GetCategorySettingObject(statusCategoryKey);
            category.GetPropertySettingObject(StatusGroup_Count_Setting).paramSettings[0].underLyingType = statusSettingType;
            category.GetPropertySettingObject(StatusGroup_IdGroup_Setting).paramSettings[0].underLyingType = statusSettingType;
            category.GetActionSettingObject(StatusGroup_AddStatus_Self).paramSettings[0].underLyingType = statusSettingType;
            category.GetActionSettingObject(StatusGroup_AddStatus_Standard).paramSettings[0].underLyingType = statusSettingType;
            category.GetActionSettingObject(StatusGroup_ApplyStatus_Standard).paramSettings[1].underLyingType = statusSettingType;
            category.GetActionSettingObject(StatusGroup_RemoveStatus).paramSettings[0].underLyingType = statusSettingType;
        }

        /// <summary>
        /// Action keys for OnAction; each parameter index declared here matches the parameters
        /// index read in the matching case.
        /// </summary>
        [ActionEnum]
        public static class Actions
        {
            #region StatusGroup_AddStatus_Self

            [Action("状态组/添加状态-自身")]
            [Param_Setting(0, null, "状态设定")]
            [Param_Number(1, "生命时长", 0)]
            [Param_Number(2, "层数", 1)]
            [Param_Number(3, "数值0", 0)]
            [Param_Number(4, "数值1", 0)]
            [Param_Number(5, "数值2", 0)]
            [Param_Number(6, "数值3", 0)]
            public const string StatusGroup_AddStatus_Self = nameof(StatusGroup_AddStatus_Self);

            #endregion

            #region StatusGroup_AddStatus_Standard

            [Action("状态组/添加状态-标准")]
            [Param_Setting(0, null, "状态设定")]
            [Param_Guid(1, "来源Id")]
            [Param_Number(2, "生命时长", 0)]
            [Param_Number(3, "层数", 1)]
            [Param_Number(4, "数值0", 0)]
            [Param_Number(5, "数值1", 0)]
            [Param_Number(6, "数值2", 0)]
            [Param_Number(7, "数值3", 0)]
            public const string StatusGroup_AddStatus_Standard = nameof(StatusGroup_AddStatus_Standard);

            #endregion

            #region StatusGroup_ApplyStatus_Standard

            [Action("状态组/施加状态-标准")]
            [Param_Guid(0, "目标Id")]
            [Param_Setting(1, null, "状态设定")]
            [Param_Number(2, "生命时长", 0)]
            [Param_Number(3, "层数", 1)]
            [Param_Number(4, "数值0", 0)]
            [Param_Number(5, "数值1", 0)]
            [Param_Number(6, "数值2", 0)]
            [Param_Number(7, "数值3", 0)]
            public const string StatusGroup_ApplyStatus_Standard = nameof(StatusGroup_ApplyStatus_Standard);

            #endregion

            #region StatusGroup_RemoveStatus

            [Action("状态组/移除状态")]
            [Param_Setting(0, null, "状态设定")]
            public const string StatusGroup_RemoveStatus = nameof(StatusGroup_RemoveStatus);

            #endregion

            #region StatusGroup_RemoveStatus_ById

            [Action("状态组/移除状态-Id")]
            [Param_Guid(0, "状态Id")]
            public const string StatusGroup_RemoveStatus_ById = nameof(StatusGroup_RemoveStatus_ById);

            #endregion

            #region StatusGroup_RemoveStatus_BySourceId

            [Action("状态组/移除状态-来源Id")]
            [Param_Guid(0, "来源Id")]
            public const string StatusGroup_RemoveStatus_BySourceId = nameof(StatusGroup_RemoveStatus_BySourceId);

            #endregion

            #region StatusGroup_DuplicateStatus

            [Action("状态组/复制状态")]
            [Param_Guid(0, "状态Id")]
            [Param_Guid(1, "新来源Id")]
            public const string StatusGroup_DuplicateStatus = nameof(StatusGroup_DuplicateStatus);
            #endregion
        }

        /// <summary>
        /// Every property is marked local, matching the context.IsLocal check in OnQuery.
        /// </summary>
        [PropertyEnum]
        public static class Properties
        {
            #region StatusGroup_Count_Positive

            [IsLocal(true)]
            [Number("状态组/数量/正面")]
            public const string StatusGroup_Count_Positive = nameof(StatusGroup_Count_Positive);

            #endregion

            #region StatusGroup_Count_Negative

            [IsLocal(true)]
            [Number("状态组/数量/负面")]
            public const string StatusGroup_Count_Negative = nameof(StatusGroup_Count_Negative);

            #endregion

            #region StatusGroup_Count_Setting

            [IsLocal(true)]
            [Number("状态组/数量/设定")]
            [Param_Setting(0, null, "状态设定")]
            public const string StatusGroup_Count_Setting = nameof(StatusGroup_Count_Setting);

            #endregion

            #region StatusGroup_IdGroup_Positive

            [IsLocal(true)]
            [GuidGroup("状态组/Id组/正面")]
            public const string StatusGroup_IdGroup_Positive = nameof(StatusGroup_IdGroup_Positive);

            #endregion

            #region StatusGroup_IdGroup_Negative

            [IsLocal(true)]
            [GuidGroup("状态组/Id组/负面")]
            public const string StatusGroup_IdGroup_Negative = nameof(StatusGroup_IdGroup_Negative);

            #endregion

            #region StatusGroup_IdGroup_Neutral

            [IsLocal(true)]
            [GuidGroup("状态组/Id组/中性")]
            public const string StatusGroup_IdGroup_Neutral = nameof(StatusGroup_IdGroup_Neutral);

            #endregion

            #region StatusGroup_IdGroup_Setting

            [IsLocal(true)]
            [GuidGroup("状态组/Id组/设定")]
            [Param_Setting(0, null, "状态设定")]
            public const string StatusGroup_IdGroup_Setting = nameof(StatusGroup_IdGroup_Setting);

            #endregion
        }

        /// <summary>
        /// Status is the group relation that Internal_Add and Internal_Remove connect and
        /// disconnect; SetupCategory sets its target category.
        /// </summary>
        [RelationEnum]
        public static class Relations
        {
            #region Status

            [Contains("状态所有者", "状态", null, isGroup: true)]
            public const string Status = nameof(Status);

            #endregion
        }

        /// <summary>
        /// Collection whose four groupings are built in the constructor, so every Add or Remove on
        /// it updates all groups together.
        /// </summary>
        public class Statuses : SmartCollection<BaseStatus>
        {
            public Grouped<string> GroupByKey { get; }
            public Grouped<BaseStatusSetting.StatusTypes> GroupByStatusType { get; }
            public Grouped<Guid> GroupBySourceId { get; }
            public Grouped<(string, Guid)> GroupByKeySourceId { get; }

            public Statuses()
            {
                GroupByKey = GroupBy(s => s.SettingLogic.Key);
                GroupByStatusType = GroupBy(s => ((BaseStatusSetting) s.SettingLogic.Setting).StatusType);
                GroupBySourceId = GroupByData(s => s.SourceId);
                // Groups on the (key, source) pair, which the AdvanceMerge lookup and the
                // key-and-source removal use.
                GroupByKeySourceId = GroupByKeyData(s => s.SettingLogic.Key, s => s.SourceId);
            }
        }
    }

    /// <summary>
    /// Typed variant that fixes StatusType to TStatus so callers get typed results from Add.
    /// </summary>
    public abstract class C_BaseStatusGroup<TStatus> : C_BaseStatusGroup
        where TStatus : BaseStatus
    {
        public override Type StatusType => typeof(TStatus);

        /// <summary>
        /// Hides the base Add and casts its result. A null key yields null, and that passes the
        /// cast as null.
        /// </summary>
        public new TStatus Add(string key, Guid sourceId, double lifetime = 0, double layer = 1, double value_0 = 0,
            double value_1 = 0, double value_2 = 0, double value_3 = 0)
        {
            return (TStatus) base.Add(key, sourceId, lifetime, layer, value_0, value_1, value_2, value_3);
        }
    }
}
