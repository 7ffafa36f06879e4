/*
 * Shared data for every field of a category: the owner, the local key, the tags, the ordered
 * parameter data and the local flag.
 */
using System;
using System.Collections.Generic;

using Utility.SettingSystem;


namespace Utility.GameSystem.LogicFramework.Internal
{
    //
    // Summary:
    //     逻辑字段设定数据对象
    public abstract class LogicFieldSettingObject : SettingObject
    {
        //
        // Summary:
        //     所属配置类型数据对象
        public LogicCategorySettingObject categoryObj;
        //
        // Summary:
        //     本地化键
        public string localKey;
        //
        // Summary:
        //     标记列表
        public List<string> tags = new List<string>();
        //
        // Summary:
        //     参数设定数据对象列表
        public List<LogicParamSettingObject> paramSettings = new List<LogicParamSettingObject>();
        //
        // Summary:
        //     本地标记
        public bool isLocal;

        /// <summary>
        /// The full key is built from the category key and localKey, so categorySettingObject must
        /// not be null; it is dereferenced before any field is set.
        /// </summary>
        protected LogicFieldSettingObject(LogicCategorySettingObject categorySettingObject, string localKey) : base(LogicUtility.Concat_Category_Behaviour(categorySettingObject.Key, localKey))
        {
            this.localKey = localKey;
            categoryObj = categorySettingObject;
        }

        //
        // Summary:
        //     增加参数设定数据对象
        public LogicParamSettingObject AddParamSettingObject(LogicParamSettingObject paramSettingObject)
        {
            // The index is taken before the append, so it is the zero-based position: the first
            // parameter gets 0.
            paramSettingObject.SetIndex(paramSettings.Count);
            paramSettings.Add(paramSettingObject);
            return paramSettingObject;
        }
    }
}
