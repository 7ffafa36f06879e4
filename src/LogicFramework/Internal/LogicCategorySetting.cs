/*
 * Builds the runtime view of one logic category from its LogicCategorySettingObject. OnInit wraps
 * the declared relation, property, event and action data objects into four FieldSettings groups.
 * Each group keeps the resulting settings in declaration order and indexes them by local key and
 * by full key. It then turns the parsed related-category lists into category settings. Across
 * those categories it flattens the configurable properties, the events and the actions, so this
 * category sees fields declared on the others. The parsed data must be filled before OnInit runs,
 * since this class reads it only there.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Utility.DataStructure;
using Utility.SettingSystem;


namespace Utility.GameSystem.LogicFramework.Internal
{
    //
    // Summary:
    //     逻辑配置类型设定，包含所有关系、属性、事件、行为设定。
    public class LogicCategorySetting : Setting<LogicCategorySettingObject>
    {
        //
        // Summary:
        //     在查询中显示的名称前缀
        public string ShowNamePrefix { get; private set; }

        #region ====Settings====
        //
        // Summary:
        //     关系设定
        public RelationSettings Relations { get; private set; }
        //
        // Summary:
        //     属性设定
        public PropertySettings Properties { get; private set; }
        //
        // Summary:
        //     事件设定
        public EventSettings Events { get; private set; }
        //
        // Summary:
        //     行为设定
        public ActionSettings Actions { get; private set; }
        #endregion

        #region ====Extensions====
        //
        // Summary:
        //     可作为查询的类型组
        public ReadOnlyCollection<LogicCategorySetting> OnQueryCategories { get; private set; }
        //
        // Summary:
        //     可作为事件的类型组
        public ReadOnlyCollection<LogicCategorySetting> OnEventCategories { get; private set; }
        //
        // Summary:
        //     可作为行为的类型组
        public ReadOnlyCollection<LogicCategorySetting> OnActionCategories { get; private set; }

        //
        // Summary:
        //     当前配置类型下可配置的属性设定
        public ReadOnlyCollection<LogicPropertySetting> Properties_CanConfig { get; private set; }
        //
        // Summary:
        //     当前配置类型下作用的事件设定
        public ReadOnlyCollection<LogicEventSetting> Events_OnEffect { get; private set; }
        //
        // Summary:
        //     当前配置类型下作用的行为设定
        public ReadOnlyCollection<LogicActionSetting> Actions_OnEffect { get; private set; }
        #endregion

        #region ====Init====
        //
        // Summary:
        //     初始化
        protected override void OnInit()
        {
            base.OnInit();

            var parsedData = SettingObject.parsedData;

            // The category's show name is concatenated with an empty field part, giving the prefix
            // form of the name.
            ShowNamePrefix = LogicUtility.ConcatShowName_Category_Behaviour(SettingObject.ShowName, "");
            // Shortcut relations found during parsing are appended after the declared ones, so
            // both kinds are found through the same LocalKeys and FullKeys maps.
            Relations = new RelationSettings(this, SettingObject.relationSettings.Concat(parsedData.autoShortcutRelations));
            Properties = new PropertySettings(this, SettingObject.propertySettings);
            Events = new EventSettings(this, SettingObject.eventSettings);
            Actions = new ActionSettings(this, SettingObject.actionSettings);

            OnQueryCategories = parsedData.onQueryCategories.TakeSettings().ToReadOnly();
            OnEventCategories = parsedData.onEventCategories.TakeSettings().ToReadOnly();
            OnActionCategories = parsedData.onActionCategories.TakeSettings().ToReadOnly();

            // These reads use the Properties, Events and Actions groups of each listed category,
            // so those categories must already have run their own OnInit; if this category lists
            // itself, its groups were set just above.
            Properties_CanConfig = OnQueryCategories.SelectMany(c => c.Properties.Settings_CanConfig).ToReadOnly();
            Events_OnEffect = OnEventCategories.SelectMany(c => c.Events.Settings).ToReadOnly();
            Actions_OnEffect = OnActionCategories.SelectMany(c => c.Actions.Settings).ToReadOnly();
        }
        #endregion


        #region ====FieldSettings====
        //
        // Summary:
        //     字段组
        public class FieldSettings<TSettingObj, TSetting> where TSettingObj : LogicFieldSettingObject<TSetting> where TSetting : LogicFieldSetting<TSettingObj>, new()
        {
            //
            // Summary:
            //     所属配置类型
            protected LogicCategorySetting Category { get; }

            //
            // Summary:
            //     全部设定
            public ReadOnlyCollection<TSetting> Settings { get; private set; }
            //
            // Summary:
            //     所有本地化键下的设定
            public ReadOnlyDictionary<string, TSetting> LocalKeys { get; private set; }
            //
            // Summary:
            //     所有完整键的设定
            public ReadOnlyDictionary<string, TSetting> FullKeys { get; private set; }

            /// <summary>
            /// Each data object yields its setting through GetSetting, and the same list is then
            /// indexed twice. LocalKeys uses the key given within the category, and FullKeys uses
            /// the key that LogicFieldSettingObject derives from the category key and that local
            /// key. Within one category, either map therefore finds the same setting.
            /// </summary>
            public FieldSettings(LogicCategorySetting categorySetting, IEnumerable<TSettingObj> settingObjects)
            {
                Category = categorySetting;

                // Settings keeps the order in which the data objects were added to their category.
                Settings = settingObjects.Select(obj => obj.GetSetting()).ToReadOnly();
                LocalKeys = Settings.ToReadOnlyDictionary(setting => setting.LocalKey, setting => setting);
                FullKeys = Settings.ToReadOnlyDictionary(setting => setting.Key, setting => setting);
            }
        }

        //
        // Summary:
        //     关系组
        public class RelationSettings : FieldSettings<LogicRelationSettingObject, LogicRelationSetting>
        {
            //
            // Summary:
            //     默认作为查询目标的关系设定
            public ReadOnlyCollection<LogicRelationSetting> Relation_DefaultQueryTarget { get; }
            //
            // Summary:
            //     默认作为事件目标的关系设定
            public ReadOnlyCollection<LogicRelationSetting> Relation_DefaultEventTarget { get; }

            public RelationSettings(LogicCategorySetting categorySetting, IEnumerable<LogicRelationSettingObject> settingObjects) : base(categorySetting, settingObjects)
            {
                // Both filters keep declaration order; a relation may appear in both lists, in one
                // of them or in neither.
                Relation_DefaultQueryTarget = Settings.Where(s => s.IsDefaultQueryTarget).ToReadOnly();
                Relation_DefaultEventTarget = Settings.Where(s => s.IsDefaultEventTarget).ToReadOnly();
            }
        }
        //
        // Summary:
        //     属性组
        public class PropertySettings : FieldSettings<LogicPropertySettingObject, LogicPropertySetting>
        {
            //
            // Summary:
            //     可配置的设定
            public ReadOnlyCollection<LogicPropertySetting> Settings_CanConfig { get; }

            public PropertySettings(LogicCategorySetting categorySetting, IEnumerable<LogicPropertySettingObject> settingObjects) : base(categorySetting, settingObjects)
            {
                // Only properties whose Configurable is true are kept; LogicCategorySetting.OnInit
                // gathers these from every query category into Properties_CanConfig.
                Settings_CanConfig = Settings.Where(s => s.Configurable).ToReadOnly();
            }
        }
        //
        // Summary:
        //     事件组
        public class EventSettings : FieldSettings<LogicEventSettingObject, LogicEventSetting>
        {
            /// <summary>
            /// Adds nothing to the base group; events are reached through Settings, LocalKeys and
            /// FullKeys.
            /// </summary>
            public EventSettings(LogicCategorySetting categorySetting, IEnumerable<LogicEventSettingObject> settingObjects) : base(categorySetting, settingObjects)
            {
            }
        }
        //
        // Summary:
        //     行为组
        public class ActionSettings : FieldSettings<LogicActionSettingObject, LogicActionSetting>
        {
            /// <summary>
            /// Only wraps the base group; OnInit of categories that list this one flattens its
            /// Settings into Actions_OnEffect.
            /// </summary>
            public ActionSettings(LogicCategorySetting categorySetting, IEnumerable<LogicActionSettingObject> settingObjects) : base(categorySetting, settingObjects)
            {
            }
        }
        #endregion
    }
}
