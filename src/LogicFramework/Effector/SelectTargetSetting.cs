/*
 * Chooses which entity or entities an effector acts on: itself, entities reached through a named
 * relation, or ids stored in data-table variables. IsGroup, GetTargetCategory and
 * GetTargetEntityId all switch on the same type. A relation looked up by key may be missing, which
 * gives no group, a null category and a default id. GetTargetEntityId returns one id for single
 * targets and fills the optional list; looping callers read the list, and the others use the
 * return value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility.DataStruct;
using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework.Effector
{
    [Serializable]
    public class SelectTargetSetting : IValidatable
    {
        public enum Types
        {
            [InspectorName("自身")]
            Self,
            [InspectorName("关系")]
            Relation,
            [InspectorName("实体Id")]
            EntityId,
            [InspectorName("实体Id组")]
            EntityIdGroup
        }

        /// <summary>
        /// Selects which of the fields below are read: Self needs none, and Relation needs
        /// relationKey.
        /// </summary>
        public Types type;
        public string relationKey;
        // EntityId, EntityIdGroup
        public string idVarName;
        /// <summary>
        /// Category for EntityId and EntityIdGroup targets; IsValid requires it only for EntityId.
        /// </summary>
        public string entityCategoryKey;

        bool IValidatable.IsValid()
        {
            switch (type)
            {
                case Types.Self:
                    return true;
                case Types.Relation:
                    return relationKey.NotNullOrWhiteSpace();
                case Types.EntityId:
                    return idVarName.NotNullOrWhiteSpace() && entityCategoryKey.NotNullOrWhiteSpace();
                case Types.EntityIdGroup:
                    return idVarName.NotNullOrWhiteSpace();
            }

            // Reached only for a type value outside the declared enum members.
            return false;
        }

        /// <summary>
        /// True when the target can name several entities. This is always so for EntityIdGroup, for
        /// Relation only when the relation setting exists and is a group, and never for Self or
        /// EntityId.
        /// </summary>
        public bool IsGroup()
        {
            switch (type)
            {
                case Types.Self:
                    break;
                case Types.Relation:
                    var relationSetting = LogicSettingCenter.GetRelation(relationKey, false);
                    if (relationSetting == null)
                    {
                        return false;
                    }

                    return relationSetting.IsGroup;
                case Types.EntityId:
                    break;
                case Types.EntityIdGroup:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the category the target belongs to: the caller's own category for Self, the
        /// relation's target category, or the configured category for id targets. It returns null
        /// for a missing relation or an unknown type.
        /// </summary>
        public LogicCategorySetting GetTargetCategory(LogicCategorySetting category)
        {
            switch (type)
            {
                case Types.Self:
                    return category;
                case Types.Relation:
                    var relationSetting = LogicSettingCenter.GetRelation(relationKey, false);
                    return relationSetting?.TargetCategory;
                case Types.EntityId:
                case Types.EntityIdGroup:
                    return LogicSettingCenter.GetCategorySetting(entityCategoryKey, false);
            }

            return null;
        }

        public Guid GetTargetEntityId(Guid entityId, DataTable dataTable, List<Guid> list)
        {
            switch (type)
            {
                case Types.Self:
                    // Also added to list so the self target works in loops.
                    list?.Add(entityId);
                    return entityId;
                case Types.Relation:
                    // As in IsGroup, a missing relation selects no target.
                    var relationSetting = LogicSettingCenter.GetRelation(relationKey, false);
                    if (relationSetting == null)
                    {
                        return default;
                    }

                    // Group relations only fill the list; the default return tells single-target
                    // callers that no one entity was chosen.
                    if (relationSetting.IsGroup)
                    {
                        LogicCenterInternal.GetEntityGroup(entityId, relationSetting, list);
                        return default;
                    }

                    // Default when no related entity exists; also added to list for loops.
                    var relatedId = LogicCenterInternal.GetEntity(entityId, relationSetting)?.Id ?? default;
                    list?.Add(relatedId);
                    return relatedId;
                case Types.EntityId:
                    // idVarName may name a context key such as id0 or id1, which Init fills with
                    // the entity and invoker ids.
                    var idVarData = dataTable[idVarName];
                    var targetEntityId = idVarData.AsGuid();
                    list?.Add(targetEntityId);
                    return targetEntityId;
                case Types.EntityIdGroup:
                    var idGroupVarData = dataTable[idVarName];
                    // Fills the list from the stored Guid array; there is no single id, so default
                    // is returned.
                    idGroupVarData.AsGuidArray(list);
                    return default;
            }

            return default;
        }

        public override string ToString()
        {
            switch (type)
            {
                case Types.Self:
                    return "Self";
                case Types.Relation:
                    return $"{type} {relationKey}";
                case Types.EntityId:
                    return $"{type} {idVarName} as {entityCategoryKey}";
                case Types.EntityIdGroup:
                    return "Not supported";
            }

            return "";
        }
    }
}
