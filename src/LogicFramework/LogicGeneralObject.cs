/*
 * Base for pooled game objects that take part in the logic framework. Spawning adds the object to
 * the central logic registry and despawning removes it. Components that implement ILogicComponent
 * are kept in a side list, and the entity graph node is told to collect them again when that list
 * changes. The object answers a small set of local property queries itself. Its Query, Event and
 * Action helpers hand the object to the matching LogicCenter calls, and nested component bases
 * forward the same helpers to their owning object; the generic subclass lets components see the
 * owner as its concrete type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using Utility.DataStruct;
using Utility.GameSystem.LogicFramework.Definition;
using Utility.GameSystem.LogicFramework.Internal;
using Utility.GeneralObject;
using Utility.PoolSystem;
using Utility.Random;

namespace Utility.GameSystem.LogicFramework
{
    public abstract class LogicGeneralObject : GeneralObject.GeneralObject, ILogicEntity
    {
        /// <summary>
        /// Marker classes tagged as relation, property, event and action tables; only the property
        /// table declares entries.
        /// </summary>
        [RelationEnum]
        public class Relations_GeneralObject
        {
        }

        /// <summary>
        /// These constant values must equal the literal case labels in OnQuery, which switches on
        /// strings and not on these constants.
        /// </summary>
        [PropertyEnum]
        public class Properties_GeneralObject
        {
            [IsLocal(true), Guid("实体Id")]
            public const string EntityId = "EntityId";

            [IsLocal(true), Text("实体类别", "")]
            public const string CategoryKey = "CategoryKey";

            [IsLocal(true), Text("设定类别", "")]
            public const string SettingKey = "SettingKey";

            /// <summary>
            /// Takes one parameter at index 0; OnQuery reads it as a Guid.
            /// </summary>
            [IsLocal(true), Bool("实体Id有效", false), Param_String(0, "Id")]
            public const string EntityIdIsValid = "EntityIdIsValid";

            /// <summary>
            /// The three array queries each take the guid array as parameter 0 and return a default
            /// guid when it is empty.
            /// </summary>
            [IsLocal(true), Guid("Id组/第一个"), Param_GuidArray(0, "IdGroup")]
            public const string GuidArray_First = "GuidArray_First";

            [IsLocal(true), Guid("Id组/最后一个"), Param_GuidArray(0, "IdGroup")]
            public const string GuidArray_Last = "GuidArray_Last";

            [IsLocal(true), Guid("Id组/随机"), Param_GuidArray(0, "IdGroup")]
            public const string GuidArray_Random = "GuidArray_Random";
        }

        [EventEnum]
        public class Events_GeneralObject
        {
        }

        [ActionEnum]
        public class Actions_GeneralObject
        {
        }

        //---
        protected string LogicCategoryKey
        {
            get;
            private set;
        }

        /// <summary>
        /// Assigned in BeforeInitInternalComponents, so it is null before that step runs.
        /// </summary>
        protected ReadOnlyCollection<IComponent> Components_Logic
        {
            get;
            private set;
        }

        //---
        private readonly List<IComponent> m_components_logic = new List<IComponent>();

        //---
        protected override void OnSpawn(PoolEventContext context)
        {
            base.OnSpawn(context);

            LogicCenterInternal.AddEntity(this);
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);

            LogicCenterInternal.RemoveEntity(this);
        }

        protected override void BeforeInitInternalComponents()
        {
            // The category key comes from the runtime type, so each subclass gets the key
            // registered for its own type.
            LogicCategoryKey = LogicSettingCenter.GetCategoryKey(GetType());

            // Both values are set before the base step runs, so they are in place for whatever the
            // base does next.
            Components_Logic = m_components_logic.ToReadOnly();

            base.BeforeInitInternalComponents();
        }

        protected override void OnAddComponent(IComponent component)
        {
            base.OnAddComponent(component);

            if (component is ILogicComponent)
            {
                m_components_logic.Add(component);
                // The graph node collects components once, so it must collect them again.
                LogicCenterInternal.EntityGraph.GetNode<LogicEntityGraphNode>(Id)?.SetComponentsDirty();
            }
        }

        protected override void OnRemoveComponent(IComponent component)
        {
            base.OnRemoveComponent(component);

            // Mirrors OnAddComponent, so a component leaves the list only if it implements
            // ILogicComponent.
            if (component is ILogicComponent)
            {
                m_components_logic.Remove(component);
                LogicCenterInternal.EntityGraph.GetNode<LogicEntityGraphNode>(Id)?.SetComponentsDirty();
            }
        }

        //---  ILogicComponent ---
        string ILogicEntity.CategoryKey
        {
            get
            {
                return LogicCategoryKey;
            }
        }

        void ILogicComponent.OnCollectComponents(OnCollectComponentContext context)
        {
            OnCollectComponents(context);
        }

        bool ILogicComponent.OnQuery(OnQueryContext context)
        {
            return OnQuery(context);
        }

        bool ILogicComponent.OnEvent(OnEventContext context)
        {
            return OnEvent(context);
        }

        bool ILogicComponent.OnAction(OnActionContext context)
        {
            return OnAction(context);
        }

        //---

        protected void OnCollectComponents(OnCollectComponentContext context)
        {
            for (int i = 0; i < Components_Logic.Count; i++)
            {
                var cpt = Components_Logic[i];
                // The "as" cast cannot yield null here, since only ILogicComponent instances enter
                // the list; each is passed with its Name.
                context.Add(cpt as ILogicComponent, cpt.Name);
            }
        }

        /// <summary>
        /// Returns false for non-local queries and for keys not listed here, leaving them to other
        /// components; a matched key returns TryAdd_Base's result.
        /// </summary>
        protected virtual bool OnQuery(OnQueryContext context)
        {
            if (!context.IsLocal)
            {
                return false;
            }

            switch (context.LocalKey)
            {
                case "EntityId":
                {
                    return context.TryAdd_Base(Id);
                }

                case "CategoryKey":
                {
                    return context.TryAdd_Base(LogicCategoryKey);
                }

                case "SettingKey":
                {
                    // With no setting the null-conditional passes a null key to TryAdd_Base.
                    return context.TryAdd_Base(GetSetting()?.Key);
                }

                case "EntityIdIsValid":
                {
                    // True when Get finds something for the guid in parameter 0.
                    var result = Get(context.Parameters[0].AsGuid()) != null;
                    return context.TryAdd_Base(result);
                }

                case "GuidArray_First":
                {
                    using (var guids = Buffers.SpawnList<Guid>())
                    {
                        context.Parameters[0].AsGuidArray(guids);
                        // For guids [a, b, c], First gives a and Last gives c; an empty array
                        // gives Data.DefaultGuid.
                        var data = guids.Count > 0 ? guids[0] : Data.DefaultGuid;
                        return context.TryAdd_Base(data);
                    }
                }

                case "GuidArray_Last":
                {
                    using (var guids = Buffers.SpawnList<Guid>())
                    {
                        context.Parameters[0].AsGuidArray(guids);
                        var data = guids.Count > 0 ? guids[guids.Count - 1] : Data.DefaultGuid;
                        return context.TryAdd_Base(data);
                    }
                }

                case "GuidArray_Random":
                {
                    using (var guids = Buffers.SpawnList<Guid>())
                    {
                        context.Parameters[0].AsGuidArray(guids);
                        // The count check runs before GetItem, so the random pick only runs on a
                        // non-empty list.
                        var data = guids.Count > 0 ? SystemRandom.Inst.GetItem(guids) : Data.DefaultGuid;
                        return context.TryAdd_Base(data);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Events and actions are not handled at this level; subclasses override these to report
        /// true for what they handle.
        /// </summary>
        protected virtual bool OnEvent(OnEventContext context)
        {
            return false;
        }

        protected virtual bool OnAction(OnActionContext context)
        {
            return false;
        }

        //---
        public QueryContext Query(LogicPropertyComponent propertyComponent)
        {
            return LogicCenter.Query(this, propertyComponent);
        }

        public QueryContext Query(string propertyComponentFullKey)
        {
            return LogicCenter.Query(this, propertyComponentFullKey);
        }

        public QueryContext Query(string category, string property, string component = null)
        {
            return LogicCenter.Query(this, category, property, component);
        }

        public QueryContext LocalQuery(string property, string component = null)
        {
            return LogicCenter.LocalQuery(this, property, component);
        }

        public EventContext Event(string fullKey)
        {
            return LogicCenter.Event(this, fullKey);
        }

        public EventContext Event(string category, string localKey)
        {
            return LogicCenter.Event(this, category, localKey);
        }

        public EventContext LocalEvent(string localKey)
        {
            return LogicCenter.LocalEvent(this, localKey);
        }

        public ActionContext Action(string fullKey)
        {
            return LogicCenter.Action(this, fullKey);
        }

        public ActionContext Action(string category, string localKey)
        {
            return LogicCenter.Action(this, category, localKey);
        }

        public ActionContext LocalAction(string localKey)
        {
            return LogicCenter.LocalAction(this, localKey);
        }

        //---
        public new abstract class BaseComponent : GeneralObject.GeneralObject.BaseComponent
        {
            public new LogicGeneralObject Obj
            {
                get
                {
                    // The cast throws if the component is attached to an object that is not a
                    // LogicGeneralObject.
                    return (LogicGeneralObject)base.Obj;
                }
            }

            protected string LogicCategoryKey
            {
                get
                {
                    return Obj.LogicCategoryKey;
                }
            }

            public QueryContext Query(LogicPropertyComponent propertyPair)
            {
                return Obj.Query(propertyPair);
            }

            public QueryContext Query(string fullKey)
            {
                return Obj.Query(fullKey);
            }

            public QueryContext Query(string category, string property, string component = null)
            {
                return Obj.Query(category, property, component);
            }

            public QueryContext LocalQuery(string property, string component = null)
            {
                return Obj.LocalQuery(property, component);
            }

            public EventContext Event(string fullKey)
            {
                return Obj.Event(fullKey);
            }

            public EventContext Event(string category, string localKey)
            {
                return Obj.Event(category, localKey);
            }

            public EventContext LocalEvent(string localKey)
            {
                return Obj.LocalEvent(localKey);
            }

            public ActionContext Action(string fullKey)
            {
                return Obj.Action(fullKey);
            }

            public ActionContext Action(string category, string localKey)
            {
                return Obj.Action(category, localKey);
            }

            public ActionContext LocalAction(string localKey)
            {
                return Obj.LocalAction(localKey);
            }
        }

        /// <summary>
        /// A component that takes part in logic itself: the explicit interface members forward to
        /// protected virtuals whose defaults collect nothing and report false.
        /// </summary>
        public class LogicBaseComponent : LogicGeneralObject.BaseComponent, ILogicComponent
        {
            void ILogicComponent.OnCollectComponents(OnCollectComponentContext context)
            {
                OnCollectComponents(context);
            }

            bool ILogicComponent.OnQuery(OnQueryContext context)
            {
                return OnQuery(context);
            }

            bool ILogicComponent.OnEvent(OnEventContext context)
            {
                return OnEvent(context);
            }

            bool ILogicComponent.OnAction(OnActionContext context)
            {
                return OnAction(context);
            }

            //---
            protected virtual void OnCollectComponents(OnCollectComponentContext context)
            {
            }

            protected virtual bool OnQuery(OnQueryContext context)
            {
                return false;
            }

            protected virtual bool OnEvent(OnEventContext context)
            {
                return false;
            }

            protected virtual bool OnAction(OnActionContext context)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// The type parameter names the concrete subclass, so nested components can expose Obj and
    /// OnCreate typed as that subclass.
    /// </summary>
    public abstract class LogicGeneralObject<TObject> : LogicGeneralObject
        where TObject : LogicGeneralObject<TObject>
    {
        public new abstract class BaseComponent : LogicGeneralObject.BaseComponent
        {
            public new TObject Obj
            {
                get
                {
                    return (TObject)base.Obj;
                }
            }

            /// <summary>
            /// Sealed so subclasses cannot skip the base call; they override OnCreate(TObject),
            /// which runs after the base with the owner already cast.
            /// </summary>
            protected sealed override void OnCreate(GeneralObject.GeneralObject obj)
            {
                base.OnCreate(obj);

                OnCreate((TObject)obj);
            }

            //---
            protected virtual void OnCreate(TObject obj)
            {
            }
        }

        /// <summary>
        /// Same typing as the generic BaseComponent, applied to components that also implement
        /// ILogicComponent.
        /// </summary>
        public new class LogicBaseComponent : LogicGeneralObject.LogicBaseComponent
        {
            public new TObject Obj
            {
                get
                {
                    return (TObject)base.Obj;
                }
            }

            protected sealed override void OnCreate(GeneralObject.GeneralObject obj)
            {
                base.OnCreate(obj);

                OnCreate((TObject)obj);
            }

            //---
            protected virtual void OnCreate(TObject obj)
            {
            }
        }
    }
}
