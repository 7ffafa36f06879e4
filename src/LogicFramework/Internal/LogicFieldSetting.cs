/*
 * Runtime base for relation, property, event and action settings. Most values are read straight
 * from the LogicFieldSettingObject behind the setting. The show name, tags and parameter settings
 * are built once in OnInit. The generic subclass only retypes SettingObject to the concrete data
 * object.
 */
using System.Collections.ObjectModel;

using Utility.DataStructure;
using Utility.SettingSystem;


namespace Utility.GameSystem.LogicFramework.Internal
{
    //
    // Summary:
    //     逻辑字段设定基类，配置字段除配置类型设定外的基类。
    public abstract class LogicFieldSetting : Setting
    {
        #region ====Values====
        /// <summary>
        /// The cast throws if the setting was bound to a data object of another type.
        /// </summary>
        private LogicFieldSettingObject Obj => (LogicFieldSettingObject)SettingObject;

        //
        // Summary:
        //     带配置类型的显示名
        protected string showName;

        //
        // Summary:
        //     所属配置类型
        public string Category => Obj.categoryObj.Key;

        //
        // Summary:
        //     本地化键
        public string LocalKey => Obj.localKey;

        //
        // Summary:
        //     带配置类型的显示名
        public override string ShowName => showName;

        //
        // Summary:
        //     本地显示名
        public string LocalShowName => SettingObject.ShowName;

        //
        // Summary:
        //     标记集合
        public ReadOnlySet<string> Tags { get; private set; }
        //
        // Summary:
        //     参数配置组
        public ReadOnlyCollection<LogicParamSetting> ParamSettings { get; private set; }
        //
        // Summary:
        //     是否为本地设定
        public bool IsLocal => Obj.isLocal;
        //
        // Summary:
        //     参数设定数量
        public int ParamCount => ParamSettings.Count;
        #endregion

        #region ====Init====
        //
        // Summary:
        //     初始化
        protected override void OnInit()
        {
            base.OnInit();
            // The category key, not the category's show name, is joined with the local show name;
            // ShowName stays null until this runs.
            showName = LogicUtility.ConcatShowName_Category_Behaviour(Category, SettingObject.ShowName);
            Tags = Obj.tags.ToReadOnlySet();
            // Param data objects become settings in the order they were added, matching
            // AddParamSettingObject indexes; ParamCount reads this list, so it works only after
            // OnInit.
            ParamSettings = Obj.paramSettings.TakeSettings().ToReadOnly();
        }
        #endregion
    }

    //
    // Summary:
    //     逻辑字段泛型设定，配置字段除配置类型设定外的基类。
    public abstract class LogicFieldSetting<TSettingObject> : LogicFieldSetting where TSettingObject : LogicFieldSettingObject
    {
        /// <summary>
        /// Hides the base property with a cast to the concrete data object type, so derived
        /// settings can read its fields directly.
        /// </summary>
        protected TSettingObject SettingObject => (TSettingObject)base.SettingObject;
    }
}
