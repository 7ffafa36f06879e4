/*
 * Serialized definition of one relation from a category to a target category, with default query
 * and event flags for itself and for its backward relation. The constructor picks those defaults
 * from the relation type. NewBackwardRelationSettingObject then creates the reverse relation on
 * the target category and links the two objects to each other.
 */
using System.Collections.Generic;

namespace Utility.GameSystem.LogicFramework.Internal
{
    public class LogicRelationSettingObject : LogicFieldSettingObject<LogicRelationSetting>
    {
        public LogicCategorySettingObject targetCategory;
        public LogicRelationSetting.RelationTypes type;
        public bool isGroup;
        public LogicRelationSettingObject backwardRelation;
        public string backwardShowName;

        public bool isDefaultQueryTarget;
        public bool isDefaultEventTarget;

        /// <summary>
        /// Defaults copied onto the backward relation when NewBackwardRelationSettingObject creates
        /// it.
        /// </summary>
        public bool isDefaultQueryTarget_backward;
        public bool isDefaultEventTarget_backward;

        public bool IsForward =>
            type == LogicRelationSetting.RelationTypes.Contains || type == LogicRelationSetting.RelationTypes.Standard;

        public readonly List<LogicRelationSettingObject> shortcutPath = new List<LogicRelationSettingObject>();

        public LogicRelationSettingObject(LogicCategorySettingObject categorySettingObject, string localKey,
            LogicCategorySettingObject targetCategory, LogicRelationSetting.RelationTypes type) : base(
            categorySettingObject, localKey)
        {
            this.targetCategory = targetCategory;
            this.type = type;
            // Standard is an event target forward and a query target backward, while Contains is a
            // query target both ways and an event target forward. Backward types keep the false
            // defaults here because their creator sets the flags afterwards, and Shortcut is by
            // default neither a query nor an event target.
            switch (type)
            {
                case LogicRelationSetting.RelationTypes.Standard:
                    isDefaultQueryTarget = false;
                    isDefaultEventTarget = true;
                    isDefaultQueryTarget_backward = true;
                    isDefaultEventTarget_backward = false;
                    break;
                case LogicRelationSetting.RelationTypes.Contains:
                    isDefaultQueryTarget = true;
                    isDefaultEventTarget = true;
                    isDefaultQueryTarget_backward = true;
                    isDefaultEventTarget_backward = false;
                    break;
                case LogicRelationSetting.RelationTypes.Standard_Backward:
                case LogicRelationSetting.RelationTypes.Contains_Backward:
                    break;
                case LogicRelationSetting.RelationTypes.Shortcut:
                    isDefaultQueryTarget = false;
                    isDefaultEventTarget = false;
                    break;
            }
        }

        public LogicRelationSettingObject NewBackwardRelationSettingObject()
        {
            // A relation with local key Owner in category Unit gives a backward key of
            // !Unit::Owner.
            var newBackwardLocalKey = "!" + categoryObj.Key + "::" + localKey;
            // Throws for Shortcut relations, which have no backward type.
            var newBackwardType = LogicRelationSetting.GetBackwardRelationType(type);
            // Source and target swap. The object initializer runs after the constructor, so these
            // flags replace the type defaults set there; for Standard, the backward relation
            // becomes a default query target but not an event target.
            var newBackwardRelationSettingObject =
                new LogicRelationSettingObject(targetCategory, newBackwardLocalKey, categoryObj, newBackwardType)
                {
                    ShowName = backwardShowName,
                    isDefaultQueryTarget = isDefaultQueryTarget_backward,
                    isDefaultEventTarget = isDefaultEventTarget_backward,
                };
            // The two relations point to each other, so either side can reach its pair.
            backwardRelation = newBackwardRelationSettingObject;
            newBackwardRelationSettingObject.backwardRelation = this;
            return newBackwardRelationSettingObject;
        }
    }
}
