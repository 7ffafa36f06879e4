/*
 * Shared base for pooled query, event and action operations. It carries the field setting,
 * invoker, parameters, tags and targeting options. Its status moves to Setup on spawn and to
 * Executing when TryExecute hands the operation to LogicCenterInternal, then back to Inactive on
 * despawn. Subclasses spawn from their own pool and call Init, and their OnDespawn overrides chain
 * into the base reset here. Any call that changes targeting clears CanUseCachedTargets, which
 * stays cleared until despawn.
 */
using System;
using System.Collections.Generic;
using Utility.DataStruct;
using Utility.FilterSystem;
using Utility.PoolSystem;
using Utility.TaskSystem;
using Utility.TextSystem.UnityRichText;

namespace Utility.GameSystem.LogicFramework.Internal
{
    /// <summary>
    /// Implementing IDisposable lets a using block return the operation to its pool through
    /// Despawn.
    /// </summary>
    public abstract class LogicOperation : IPoolItem, IDisposable
    {
        /// <summary>
        /// Done is not assigned anywhere in this class; the other three values are set by spawn,
        /// TryExecute and despawn.
        /// </summary>
        public enum Statuses
        {
            Inactive,
            Setup,
            Executing,
            Done,
        }
        public enum Types
        {
            None,
            Query,
            Event,
            Action,
        }


        public abstract Types Type { get; }

        public abstract void Despawn();

        public        Statuses Status { get; private set; }


        public LogicFieldSetting FieldSetting { get; private set; }


        public string CategoryKey => FieldSetting.Category;
        public string LocalKey => FieldSetting.LocalKey;
        /// <summary>
        /// These read FieldSetting, which is null after despawn, so they fail on an operation that
        /// is back in the pool.
        /// </summary>
        public string Key => FieldSetting.Key;


        /// <summary>
        /// Query operations override this with a key that also includes the component.
        /// </summary>
        public virtual string CacheKey => Key;


        public DataList Parameters { get; } = new();


        public HashSet<string> Tags { get; } = new();


        public ILogicEntity InvokerEntity { get; protected set; }


        public LogicOperation MasterOperation { get; private set; }

        public bool IsCategory(string category)
        {
            return CategoryKey == category;
        }

        public bool IsLocal { get; protected set; }


        /// <summary>
        /// Stays true only while targeting is untouched; each targeting setter below sets it to
        /// false.
        /// </summary>
        public bool CanUseCachedTargets { get; protected set; } = true;

        public bool UseDefaultTargets { get; protected set; } = true;

        public HashSet<LogicRelationSetting> ExtraTargetRelations { get; } = new();

        public List<IFilter<LogicRelationSetting>> RelationFilters { get; } = new();
        public List<IFilter<(LogicRelationSetting, ILogicEntity)>> EntityFilters { get; } = new();


        public LogNode_Operation LogNode { get; set; }

        protected LogicOperation() { }

        /// <summary>
        /// Called by the subclass Spawn after the pool's OnSpawn. IsLocal starts from the setting,
        /// and SetLocal can override it afterwards.
        /// </summary>
        protected void Init(ILogicEntity invoker, LogicFieldSetting setting)
        {
            InvokerEntity = invoker;
            FieldSetting = setting;
            IsLocal = setting.IsLocal;
        }

        #region NoPublicMethods

        void IDisposable.Dispose()
        {
            Despawn();
        }

        /// <summary>
        /// Pool hooks are explicit interface members, so they stay off the public surface and
        /// forward to the overridable methods.
        /// </summary>
        void IPoolItem.OnSpawn(PoolEventContext context)
        {
            OnSpawn(context);
        }

        protected virtual void OnSpawn(PoolEventContext context)
        {
            Status = Statuses.Setup;
        }

        void IPoolItem.OnDespawn(PoolEventContext context)
        {
            OnDespawn(context);
        }

        /// <summary>
        /// Returns every property to its constructed default so that a reused instance carries
        /// nothing over from its previous use.
        /// </summary>
        protected virtual void OnDespawn(PoolEventContext context)
        {
            Status = Statuses.Inactive;

            FieldSetting = null;
            MasterOperation = null;
            InvokerEntity = null;
            
            Parameters.Clear();
            Tags.Clear();
            
            LogNode = null;

            IsLocal = false;
            CanUseCachedTargets = true;

            UseDefaultTargets = true;
            ExtraTargetRelations.Clear();
            SimplePools.ClearCollection(RelationFilters);
            SimplePools.ClearCollection(EntityFilters);
        }

        #endregion


        #region Operations

        /// <summary>
        /// Status switches to Executing before ExecuteOperation runs, so a nested TryExecute on the
        /// same operation during execution does nothing.
        /// </summary>
        public void TryExecute()
        {
            switch (Status)
            {
                // An operation that has been despawned, or not yet spawned, cannot run.
                case Statuses.Inactive: throw new Exception("Cannot execute in Inactive status");
                case Statuses.Setup:
                    Status = Statuses.Executing;
                    LogicCenterInternal.ExecuteOperation(this);
                    break;
                // Will no longer execute after start executing
                case Statuses.Executing:
                case Statuses.Done:     break;
            }
        }

        /// <summary>
        /// Returns this so that setup calls can be chained after Spawn.
        /// </summary>
        public LogicOperation SetTags(IEnumerable<string> tags)
        {
            Tags.AddRangeOrNull(tags);
            return this;
        }

        public void SetLocal(bool isLocal)
        {
            IsLocal = isLocal;
        }

        public void SetMasterOperation(LogicOperation master)
        {
            MasterOperation = master;
        }

        /// <summary>
        /// Targets computed for the defaults no longer apply once targeting changes, so the cache
        /// flag is cleared here and in the three methods below.
        /// </summary>
        public void SetUseDefaultTargets(bool useDefault)
        {
            CanUseCachedTargets = false;
            UseDefaultTargets = useDefault;
        }

        public void AddExtraTargetRelations(LogicRelationSetting relationSetting)
        {
            CanUseCachedTargets = false;
            ExtraTargetRelations.Add(relationSetting);
        }

        public void AddRelationFilter(IFilter<LogicRelationSetting> filter)
        {
            CanUseCachedTargets = false;
            RelationFilters.Add(filter);
        }

        public void AddEntityFilter(IFilter<(LogicRelationSetting, ILogicEntity)> filter)
        {
            CanUseCachedTargets = false;
            EntityFilters.Add(filter);
        }

        public bool FilterRelation(LogicRelationSetting relation)
        {
            return FilterUtility.MatchAll(RelationFilters, relation);
        }

        public bool FilterEntity(LogicRelationSetting relation, ILogicEntity entity)
        {
            return FilterUtility.MatchAll(EntityFilters, (relation, entity));
        }

        #endregion
    }
}
