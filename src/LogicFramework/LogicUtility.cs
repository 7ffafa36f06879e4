/*
 * Builds and formats the string keys used across the logic framework and wraps the central connect
 * and disconnect calls. The key scheme: "::" joins a category to a name, "@" joins a property to a
 * component, "_" joins two components and "#" adds a variant. The show-name helpers build display
 * paths with "/" and put a variant in parentheses. The connect helpers take raw ids, single entity
 * refs or group refs, and skip null entities.
 */
using System;
using System.Collections.Generic;
using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework
{
    public static class LogicUtility
    {
        public static string Concat_Category_Behaviour(string category, string behaviour)
        {
            // "Cat" and "Hp" give "Cat::Hp".
            return category + "::" + behaviour;
        }

        public static string Concat_CategoryProperty_Component(string categoryProperty, string component)
        {
            return categoryProperty + "@" + component;
        }

        public static string Concat_CategoryProperty_Component(string categoryProperty, string component, string component2)
        {
            // "Cat::Hp", "Max" and "Base" give "Cat::Hp@Max_Base".
            return categoryProperty + "@" + component + "_" + component2;
        }

        public static string Concat_Category_Property_Component(string category, string property, string component)
        {
            return category + "::" + property + "@" + component;
        }

        public static string Concat_Category_Property_Component(string category, string property, string component, string component2)
        {
            // "Cat", "Hp", "Max" and "Base" give "Cat::Hp@Max_Base", the same as the
            // three-argument form on a joined key.
            return category + "::" + property + "@" + component + "_" + component2;
        }

        public static string Concat_Property_Component(string property, string component)
        {
            return property + "@" + component;
        }

        public static string Concat_Property_Component(string property, string component, string component2)
        {
            return property + "@" + component + "_" + component2;
        }

        public static string Concat_Key_Variant(this string key, string variant)
        {
            // A null or empty variant returns the key unchanged; "Sword" with "Red" gives
            // "Sword#Red".
            if (!variant.IsNullOrEmpty())
            {
                return key + "#" + variant;
            }

            return key;
        }

        public static string Concat_Component_Component(string component, string component2)
        {
            return component + "_" + component2;
        }

        //---
        public static string ConcatShowName_Category_Behaviour(string category, string showName)
        {
            // An unknown category makes ShowName null, which C# concatenates as empty, so the
            // result is "/" followed by showName.
            return LogicSettingCenter.GetCategorySetting(category)?.ShowName + "/" + showName;
        }

        public static string ConcatShowName_Component_Component(string baseComponent, string component)
        {
            // Both names are looked up in LogicBuiltin.Components, so both keys are expected to be
            // built-in component constants.
            string baseComponentShowName = ConstStringEnumUtility.GetItemShowname(typeof(LogicBuiltin.Components), baseComponent);
            string componentShowName = ConstStringEnumUtility.GetItemShowname(typeof(LogicBuiltin.Components), component);

            return baseComponentShowName + "/" + componentShowName;
        }

        public static string ConcatShowName_ShowName_Variant(this string showName, string variant)
        {
            if (!variant.IsNullOrEmpty())
            {
                // "Sword" with "Red" gives "Sword(Red)".
                return showName + "(" + variant + ")";
            }

            return showName;
        }

        //---
        public static void Connect(Guid entityId, Guid targetId, LogicRelationSetting relation)
        {
            LogicCenterInternal.Connect(entityId, targetId, relation);
        }

        public static void Connect(Guid entityId, Guid targetId, string localRelationKey)
        {
            // The local relation key is resolved through the category of the source entity.
            var relation = LogicCenter.GetEntityCategory(entityId).Relations.LocalKeys[localRelationKey];
            Connect(entityId, targetId, relation);
        }

        public static void Disconnect(Guid entityId, Guid targetId)
        {
            LogicCenterInternal.Disconnect(entityId, targetId);
        }

        public static T Connect<T>(ILogicEntityRef entityRef, T entity)
            where T : ILogicEntity
        {
            // A null entity is skipped and returned as given, so callers can chain the result.
            if (entity != null)
            {
                LogicCenterInternal.Connect(entityRef.Owner.Id, entity.Id, entityRef.Relation);
            }

            return entity;
        }

        public static T Disconnect<T>(ILogicEntityRef entityRef, T entity)
            where T : ILogicEntity
        {
            if (entity != null)
            {
                LogicCenterInternal.Disconnect(entityRef.Owner.Id, entity.Id);
            }

            return entity;
        }

        public static T Disconnect<T>(LogicEntityRef<T> entityRef)
            where T : ILogicEntity
        {
            // Reading Entity refreshes the cached value first, so the entity disconnected is the
            // one currently linked.
            var entity = entityRef.Entity;
            if (entity != null)
            {
                LogicCenterInternal.Disconnect(entityRef.Owner.Id, entity.Id);
            }

            return entity;
        }

        //---
        public static void Connect<T>(LogicEntityGroupRef<T> entityRef, IEnumerable<T> entities)
            where T : ILogicEntity
        {
            // Each item goes through the single-entity overload, which skips nulls.
            foreach (var entity in entities)
            {
                Connect(entityRef, entity);
            }
        }

        public static void Disconnect<T>(LogicEntityGroupRef<T> entityRef, IEnumerable<T> entities)
            where T : ILogicEntity
        {
            foreach (var entity in entities)
            {
                Disconnect(entityRef, entity);
            }
        }

        public static void DisconnectAll<T>(LogicEntityGroupRef<T> entityRef)
            where T : ILogicEntity
        {
            // The group ref is itself an IEnumerable of its current members, so every member is
            // disconnected from the owner.
            Disconnect(entityRef, entityRef);
        }
    }
}
