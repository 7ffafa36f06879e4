/*
 * Abstract base for field attributes that describe one indexed parameter: its display name, an
 * optional underlying type, a default value and how it is entered (Default, Value or Expression).
 * The constructor converts the raw default into a Data once. GetParamSettingObject then has the
 * subclass build a typed LogicParamSettingObject and copies the name, default and param type onto
 * it. A field may carry several of these, told apart by Index.
 */
using System;
using Utility.DataStruct;
using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework.Definition
{
    /// <summary>
    /// Param 参数标记特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Field,
        AllowMultiple = true, Inherited = true)]
    public abstract class ParamAttribute : Attribute
    {
        public enum ParamType
        {
            /// <summary>
            /// 如果实例化时没有特别指定，那么会使用这个
            /// </summary>
            Default = 0,
            /// <summary>
            /// 固定值
            /// </summary>
            Value = 1,
            /// <summary>
            /// 表达式
            /// </summary>
            Expression = 2,
        }

        /// <summary>
        /// 参数索引
        /// </summary>
        public int Index { get; protected set; }

        /// <summary>
        /// 显示名
        /// </summary>
        public string ShowName { get; protected set; }

        /// <summary>
        /// 底层类型
        /// </summary>
        public Type UnderlyingType { get; protected set; }

        /// <summary>
        /// 默认值
        /// </summary>
        public Data DefaultVal { get; protected set; }

        /// <summary>
        /// 参数类型
        /// </summary>
        public ParamType Type { get; protected set; }

        protected ParamAttribute(int index, string showName, Type underlyingType, object defaultValue, ParamType type)
        {
            Index = index;
            ShowName = showName;
            UnderlyingType = underlyingType;
            Type = type;
            // The raw default from the attribute arguments is converted here once, so later
            // GetParamSettingObject calls do not parse it again.
            DefaultVal = Data.Parse(defaultValue);
        }

        /// <summary>
        /// Used by subclasses that have no underlying type, so UnderlyingType stays null.
        /// </summary>
        protected ParamAttribute(int index, string showName, object defaultValue, ParamType type)
            : this(index, showName, null, defaultValue, type)
        { }

        /// <summary>
        /// Each subclass returns a setting object of its own kind; the base fills in the shared
        /// fields after this returns.
        /// </summary>
        protected abstract LogicParamSettingObject CreateParamSettingObject();

        /// <summary>
        /// 获取实例化的 ParamSettingObject
        /// </summary>
        /// <returns></returns>
        public LogicParamSettingObject GetParamSettingObject()
        {
            var result = CreateParamSettingObject();
            // A null or empty ShowName leaves whatever name the created object already carries.
            if (ShowName.NotNullOrEmpty()) result.ShowName = ShowName;
            result.defaultValue = DefaultVal;
            // Type is copied even when it is ParamType.Default.
            result.paramType = Type;
            return result;
        }
    }
}
