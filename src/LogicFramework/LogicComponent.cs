/*
 * Lets a logic component create entity and group references, bind each one to its owning object
 * and a relation setting, and keep them in a list so that resetting the component resets every
 * reference. Relations are looked up in LogicSettingCenter by category and key; the backward
 * variants take the Backward side of the relation they find. C_LogicSettingLogic connects a
 * setting-driven component to ILogicComponent by forwarding the interface calls to overridable
 * methods, offering its setting as a collected component, and marking the entity graph node dirty
 * when the setting changes. The generic subclass types the setting and can resolve it from
 * SettingCenter by key or by type.
 */
using System.Collections.Generic;
using Utility;
using System.Runtime.CompilerServices;
using UnityEngine;
using Utility.GeneralObject;
using Utility.SettingSystem;

using EXP = System.Collections.Generic.KeyValuePair<string, Utility.DataStruct.Data>;

using Data = Utility.DataStruct.Data;

using Utility.GameSystem.LogicFramework.Internal;
using Utility.DataStruct;

namespace Utility.GameSystem.LogicFramework
{
    /// <summary>
    /// This class is a helper class to simplify the reference expression for LogicEntity;
    /// </summary>
    public class C_BaseEntityRefs : LogicGeneralObject.LogicBaseComponent
    {
        /// <summary>
        /// This is a normal reference;
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public class EntityRef<T> : LogicEntityRef<T> where T : ILogicEntity
        { }
        /// <summary>
        /// This is a group reference;
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public class GroupRef<T> : LogicEntityGroupRef<T> where T : ILogicEntity
        { }

        /// <summary>
        /// Holds every reference that has gone through AddRef; OnReset walks this list, and nothing
        /// removes entries, so references stay registered across resets.
        /// </summary>
        protected readonly List<ILogicEntityRef> entityRefList = new List<ILogicEntityRef>();

        /// <summary>
        /// This function stores a reference to statics check;
        /// </summary>
        public TRef AddRef<TRef>(TRef entityRef, Internal.LogicRelationSetting relation) where TRef : ILogicEntityRef
        {
            // Init runs before the reference is stored and returned, so the caller receives an
            // already bound instance of its own concrete type and can keep it in a typed field.
            entityRef.Init(Obj, relation);
            entityRefList.Add(entityRef);
            return entityRef;
        }

        public EntityRef<T> AddNewRef<T>(Internal.LogicRelationSetting relation) where T : ILogicEntity
        { return AddRef(new EntityRef<T>(), relation); }
        /// <summary>
        /// The relation is resolved in this component's own LogicCategoryKey, so localRelationKey
        /// only needs to be unique within that category.
        /// </summary>
        public EntityRef<T> AddNewRef<T>(string localRelationKey) where T : ILogicEntity
        {
            var relation = LogicSettingCenter.GetRelation(LogicCategoryKey, localRelationKey, false);
            return AddNewRef<T>(relation);
        }
        /// <summary>
        /// The caller names the category that defines the relation, and the reference then follows
        /// that relation in its Backward direction.
        /// </summary>
        public EntityRef<T> AddNewBackwardRef<T>(string category, string localRelationKey) where T : ILogicEntity
        {
            var relation = LogicSettingCenter
                .GetRelation(category, localRelationKey, false).Backward;

            return AddNewRef<T>(relation);
        }
        /// <summary>
        /// The category is derived from the target type T, so the relation is the one declared on
        /// T's category, taken in reverse.
        /// </summary>
        public EntityRef<T> AddNewBackwardRef<T>(string localRelationKey) where T : ILogicEntity
        {
            var relation = LogicSettingCenter
                .GetRelation(LogicSettingCenter.GetCategoryKey(typeof(T)), localRelationKey, false)
                .Backward;

            return AddNewRef<T>(relation);
        }
        public GroupRef<T> AddNewGroupRef<T>(Internal.LogicRelationSetting relation) 
            where T : ILogicEntity
        { return AddRef(new GroupRef<T>(), relation); }
        public GroupRef<T> AddNewGroupRef<T>(string localRelationKey) where T : ILogicEntity
        {
            var relation = LogicSettingCenter.GetRelation(LogicCategoryKey, localRelationKey, false);

            return AddNewGroupRef<T>(relation);
        }
        public GroupRef<T> AddNewBackwardGroupRef<T>(string category, string localRelationKey)
            where T : ILogicEntity
        {
            var relation = LogicSettingCenter
                .GetRelation(category, localRelationKey, false).Backward;

            return AddNewGroupRef<T>(relation);
        }
        /// <summary>
        /// Covers custom reference types: any ILogicEntityRef with a parameterless constructor can
        /// be created and registered the same way.
        /// </summary>
        public TRef AddNewTRef<TRef>(Internal.LogicRelationSetting relation)
            where TRef : ILogicEntityRef, new()
        { return AddRef(new TRef(), relation); }
        public TRef AddNewTRef<TRef>(string localRelationKey)
            where TRef : ILogicEntityRef, new()
        {
            var relation = LogicSettingCenter.GetRelation(LogicCategoryKey, localRelationKey, false);
            return AddNewTRef<TRef>(relation);
        }
        public TRef AddNewBackwardTRef<TRef>(string category, string localRelationKey)
            where TRef : ILogicEntityRef, new()
        {
            var relation = LogicSettingCenter
                .GetRelation(category, localRelationKey, false).Backward;

            return AddNewTRef<TRef>(relation);
        }

        /// <summary>
        /// The base reset runs first, then each registered reference is reset in the order it was
        /// added.
        /// </summary>
        protected override void OnReset()
        {
            base.OnReset();
            foreach (var entityRef in entityRefList)
            {
                entityRef.Reset();
            }
        }
    }


    public class C_LogicSettingLogic : Utility.GeneralObject.C_SettingLogic, ILogicComponent
    {
        /// <summary>
        /// Explicit interface members forward to the protected virtual methods below, so subclasses
        /// override those without the handlers becoming public.
        /// </summary>
        void ILogicComponent.OnCollectComponents(OnCollectComponentContext context) => OnCollectComponents(context);
        bool ILogicComponent.OnQuery(OnQueryContext context) => OnQuery(context);
        bool ILogicComponent.OnEvent   (OnEventContext    context) => OnEvent(context);
        bool ILogicComponent.OnAction  (OnActionContext   context) => OnAction(context);

        /// <summary>
        /// The entity collects its logic components once, so a new setting has them collected
        /// again.
        /// </summary>
        public new void SetSetting(Setting setting)
        {
            base.SetSetting(setting);
            // The null-conditional call means that if the entity has no graph node yet, only the
            // setting is stored.
            LogicCenterInternal.EntityGraph.GetNode<LogicEntityGraphNode>(Obj.Id)?.SetComponentsDirty();
        }

        /// <summary>
        /// A setting that itself implements ILogicComponent is added under the name "Setting",
        /// which lets it take part in queries, events and actions like any other component.
        /// </summary>
        protected virtual void OnCollectComponents(OnCollectComponentContext context) 
        { if(Setting is ILogicComponent settingComponent) context.Add(settingComponent, "Setting"); }
        /// <summary>
        /// The defaults return false, which reports the query, event or action as not handled by
        /// this component.
        /// </summary>
        protected virtual bool OnQuery(OnQueryContext context) { return false; }
        protected virtual bool OnEvent(OnEventContext context) { return false; }
        protected virtual bool OnAction(OnActionContext context) { return false; }
    }

    public class C_LogicSettingLogic<TSetting> : C_LogicSettingLogic 
        where TSetting : LogicSetting
    {
        /// <summary>
        /// The cast throws if the stored setting is not a TSetting.
        /// </summary>
        public new TSetting Setting => (TSetting)base.Setting;
        /// <summary>
        /// Every overload here calls C_LogicSettingLogic.SetSetting, so each one also marks the
        /// graph node dirty.
        /// </summary>
        public void SetSetting(TSetting value)
        { base.SetSetting(value); }
        public void SetSetting(string key)
        { var setting = SettingCenter.GetSetting<TSetting>(key, false); base.SetSetting(setting); }
        /// <summary>
        /// Resolves the setting registered for TSetting without a key.
        /// </summary>
        public void SetSetting()
        { var setting = SettingCenter.GetSetting<TSetting>(false); base.SetSetting(setting); }
        /// <summary>
        /// The fallback applies only when useFallback is true and setting is null; a non-null
        /// setting is always used as given.
        /// </summary>
        public void SetSetting(TSetting setting, bool useFallback)
        {
            if(useFallback && setting == null)
            {
                setting = SettingCenter.GetSetting<TSetting>(false);
            }
            base.SetSetting(setting);
        }
    }
}
