/*
 * Runtime setting for a relation between logic categories. It reads the target category, relation
 * type, group flag, default query and event flags and the paired backward relation from its
 * setting object. The type decides direction: Standard and Contains are forward, their _Backward
 * forms are backward, and Shortcut is neither. Shortcut relations carry a path of other relations.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Utility.GameSystem.LogicFramework.Internal
{
    public class LogicRelationSetting : LogicFieldSetting<LogicRelationSettingObject>
    {
        private ReadOnlyCollection<LogicRelationSetting> m_shortcutPath;
        public LogicCategorySetting TargetCategory => SettingObject.targetCategory.GetSetting();
        public RelationTypes Type => SettingObject.type;
        public bool IsGroup => SettingObject.isGroup;

        public bool IsForward => Type == RelationTypes.Standard || Type == RelationTypes.Contains;

        public bool IsBackward =>
            Type == RelationTypes.Standard_Backward || Type == RelationTypes.Contains_Backward;

        public bool IsShortcut => Type == RelationTypes.Shortcut;

        public bool IsDefaultQueryTarget => SettingObject.isDefaultQueryTarget;

        public bool IsDefaultEventTarget => SettingObject.isDefaultEventTarget;

        public LogicRelationSetting Backward => SettingObject.backwardRelation?.GetSetting();

        /// <summary>
        /// Built on first access and cached, so later changes to the serialized path are not seen.
        /// </summary>
        public ReadOnlyCollection<LogicRelationSetting> ShortcutPath =>
            m_shortcutPath ??
            (m_shortcutPath = SettingObject.shortcutPath.Select(s => s.GetSetting()).ToReadOnly());

        protected override void OnInit()
        {
            base.OnInit();
            if (IsGroup)
            {
                // Group relations get a (G) suffix on their display name at init.
                showName += "(G)";
            }
        }

        public static RelationTypes GetBackwardRelationType(RelationTypes type)
        {
            switch (type)
            {
                case RelationTypes.Standard: return RelationTypes.Standard_Backward;
                case RelationTypes.Standard_Backward: return RelationTypes.Standard;
                case RelationTypes.Contains: return RelationTypes.Contains_Backward;
                case RelationTypes.Contains_Backward: return RelationTypes.Contains;
                // Shortcut has no backward form and lands here with ArgumentOutOfRangeException.
                default: throw new System.ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        public enum RelationTypes
        {
            Standard,
            Standard_Backward,
            Contains,
            Contains_Backward,
            Shortcut
        }
    }
}
