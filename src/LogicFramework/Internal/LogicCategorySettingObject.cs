/*
 * Mutable definition of one logic category, filled in before its setting is built. Add methods
 * create field data objects bound to this category, append them to the matching list and return
 * them so the caller can keep configuring them. Get methods search those lists by local key.
 * ParsedData holds the related categories and the extra shortcut relations that
 * LogicCategorySetting.OnInit reads, so it has to be filled before that setting initializes.
 */
using System.Collections.Generic;

using Utility.SettingSystem;


namespace Utility.GameSystem.LogicFramework.Internal
{
    //
    // Summary:
    //     逻辑配置类型设定数据对象
    public class LogicCategorySettingObject : SettingObject<LogicCategorySetting>
    {
        //
        // Summary:
        //     关系设定列表
        public List<LogicRelationSettingObject> relationSettings = new List<LogicRelationSettingObject>();
        //
        // Summary:
        //     属性设定列表
        public List<LogicPropertySettingObject> propertySettings = new List<LogicPropertySettingObject>();
        //
        // Summary:
        //     事件设定列表
        public List<LogicEventSettingObject> eventSettings = new List<LogicEventSettingObject>();
        //
        // Summary:
        //     行为设定列表
        public List<LogicActionSettingObject> actionSettings = new List<LogicActionSettingObject>();

        //
        // Summary:
        //     已解析数据
        public readonly ParsedData parsedData = new ParsedData();

        /// <summary>
        /// The key identifies the category, and every field added here derives its full key from
        /// it.
        /// </summary>
        public LogicCategorySettingObject(string key) : base(key)
        {
        }

        //
        // Summary:
        //     设置配置类型的显示名
        public LogicCategorySettingObject SetShowName(string showName)
        {
            // Returns this so that the show name and Add calls can be chained in one expression.
            ShowName = showName;
            return this;
        }

        #region ====Add Settings====
        //
        // Summary:
        //     添加关系设定数据
        public LogicRelationSettingObject AddRelation(LogicRelationSettingObject settingObject)
        {
            // No check for an existing local key is made, so a duplicate is appended and the Get
            // methods return the first match.
            relationSettings.Add(settingObject);
            return settingObject;
        }
        //
        // Summary:
        //     添加关系设定
        public LogicRelationSettingObject AddRelation(string localKey, LogicCategorySettingObject category, LogicRelationSetting.RelationTypes type)
        {
            // The new relation records this category as its owner and stores the given category
            // and relation type.
            var relationSetting = new LogicRelationSettingObject(this, localKey, category, type);
            return AddRelation(relationSetting);
        }

        //
        // Summary:
        //     添加属性设定数据
        public LogicPropertySettingObject AddProperty(LogicPropertySettingObject settingObject)
        {
            propertySettings.Add(settingObject);
            return settingObject;
        }
        //
        // Summary:
        //     添加属性设定
        public LogicPropertySettingObject AddProperty(string localKey, string modelName, PropertyModelParam modelParam = default)
        {
            // Constructing the property runs its property model's setup, so its components exist
            // before the object is appended.
            var propertySetting = new LogicPropertySettingObject(this, localKey, modelName, modelParam);
            return AddProperty(propertySetting);
        }

        //
        // Summary:
        //     添加事件设定数据
        public LogicEventSettingObject AddEvent(LogicEventSettingObject settingObject)
        {
            eventSettings.Add(settingObject);
            return settingObject;
        }
        //
        // Summary:
        //     添加事件设定
        public LogicEventSettingObject AddEvent(string localKey)
        {
            // Event and action overloads take only a local key; parameters are added afterwards
            // through AddParamSettingObject on the returned object.
            var eventSetting = new LogicEventSettingObject(this, localKey);
            return AddEvent(eventSetting);
        }

        //
        // Summary:
        //     添加行为设定数据
        public LogicActionSettingObject AddAction(LogicActionSettingObject settingObject)
        {
            actionSettings.Add(settingObject);
            return settingObject;
        }
        //
        // Summary:
        //     添加行为设定
        public LogicActionSettingObject AddAction(string localKey)
        {
            // Actions created here are marked local by their own constructor.
            var actionSetting = new LogicActionSettingObject(this, localKey);
            return AddAction(actionSetting);
        }
        #endregion

        #region ====Get Settings====
        //
        // Summary:
        //     获取关系设定数据
        public LogicRelationSettingObject GetRelationSettingObject(string localKey)
        {
            // List.Find returns the first data object whose local key matches, or null when none
            // does; the other three getters behave the same way.
            return relationSettings.Find(s => s.localKey == localKey);
        }
        //
        // Summary:
        //     获取属性设定数据
        public LogicPropertySettingObject GetPropertySettingObject(string localKey)
        {
            return propertySettings.Find(s => s.localKey == localKey);
        }
        //
        // Summary:
        //     获取事件设定数据
        public LogicEventSettingObject GetEventSettingObject(string localKey)
        {
            return eventSettings.Find(s => s.localKey == localKey);
        }
        //
        // Summary:
        //     获取行为设定数据
        public LogicActionSettingObject GetActionSettingObject(string localKey)
        {
            return actionSettings.Find(s => s.localKey == localKey);
        }
        #endregion

        //
        // Summary:
        //     已解析数据
        public class ParsedData
        {
            public List<LogicCategorySettingObject> onQueryCategories = new List<LogicCategorySettingObject>();
            public List<LogicCategorySettingObject> onEventCategories = new List<LogicCategorySettingObject>();
            public List<LogicCategorySettingObject> onActionCategories = new List<LogicCategorySettingObject>();
            public List<LogicRelationSettingObject> autoShortcutRelations = new List<LogicRelationSettingObject>();

            /// <summary>
            /// Empties the three related-category lists so parsing can run again;
            /// autoShortcutRelations is not cleared here.
            /// </summary>
            public void Reset()
            {
                onQueryCategories.Clear();
                onEventCategories.Clear();
                onActionCategories.Clear();
            }
        }
    }
}
