/*
 * Field attributes that describe a relation to another category. They hold the target category
 * name, a relation type, whether the target is a group, and a display name for the backward
 * direction next to the forward ShowName. The abstract base stores all of these. ContainsAttribute
 * and StandardAttribute differ only in the RelationTypes value they pass.
 */
using System;
using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework.Definition
{
    public abstract class RelationAttribute : LogicFieldDefinitionAttribute
    {
        /// <summary>
        /// 后向关系默认显示名
        /// </summary>
        public string BackwardShowName { get; }

        /// <summary>
        /// 目标分类名
        /// </summary>
        public string TargetCategory { get; }

        /// <summary>
        /// 关系类型
        /// </summary>
        public LogicRelationSetting.RelationTypes Type { get; }

        /// <summary>
        /// 是否是一个组
        /// </summary>
        public bool IsGroup { get; }

        /// <summary>
        /// The backward name comes before the forward ShowName in the argument list; only the
        /// forward name goes to the base attribute.
        /// </summary>
        protected RelationAttribute(string backwardShowName, string showName, string targetCategory,
            LogicRelationSetting.RelationTypes type, bool isGroup) : base(showName)
        {
            BackwardShowName = backwardShowName;
            TargetCategory = targetCategory;
            Type = type;
            IsGroup = isGroup;
        }
    }

    public class ContainsAttribute : RelationAttribute
    {
        /// <summary>
        /// isGroup defaults to false; the relation type is fixed to Contains.
        /// </summary>
        public ContainsAttribute(string backwardShowName, string showName, string targetCategory,
            bool isGroup = false) : base(backwardShowName, showName, targetCategory,
            LogicRelationSetting.RelationTypes.Contains, isGroup)
        { }
    }

    public class StandardAttribute : RelationAttribute
    {
        /// <summary>
        /// isGroup defaults to false; the relation type is fixed to Standard.
        /// </summary>
        public StandardAttribute(string backwardShowName, string showName, string targetCategory,
            bool isGroup = false) : base(backwardShowName, showName, targetCategory,
            LogicRelationSetting.RelationTypes.Standard, isGroup)
        { }
    }
}
