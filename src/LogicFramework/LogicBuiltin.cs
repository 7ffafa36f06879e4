/*
 * Collects the fixed string keys used by the logic framework, in one nested class for property
 * component keys and one for property model keys. Each component key is a literal string and
 * carries a Unity InspectorName label in Chinese for display in the editor. Each model key is
 * built with nameof, so its string is exactly its constant's name. Because every value is const,
 * it is compiled into any code that references it, and changing one means that code must be
 * rebuilt to see the new text.
 */
using UnityEngine;

namespace Utility.GameSystem.LogicFramework
{
    /// <summary>
    /// 逻辑系统特性字典类
    /// </summary>
    public static class LogicBuiltin
    {
        /// <summary>
        /// 属性组件键名定义类
        /// </summary>
        public static class Components
        {
            /// <summary>
            /// 结果值
            /// </summary>
            [InspectorName("结果值")]
            public const string Result = "Result";
            /// <summary>
            /// 结果原始值
            /// </summary>
            [InspectorName("结果原始值")]
            public const string ResultRaw = "ResultRaw";
            /// <summary>
            /// 结果值覆盖
            /// </summary>
            [InspectorName("结果值覆写")]
            public const string ResultOverride = "ResultOverride";
            /// <summary>
            /// 基础值
            /// </summary>
            [InspectorName("基础值")]
            public const string Base = "Base";
            /// <summary>
            /// 基础系数
            /// </summary>
            [InspectorName("基础系数")]
            public const string BaseMultiplier = "BaseMultiplier";
            /// <summary>
            /// 基础值覆写
            /// </summary>
            [InspectorName("基础值覆写")]
            public const string BaseOverride = "BaseOverride";
            /// <summary>
            /// 基础值结果
            /// </summary>
            [InspectorName("基础值结果")]
            public const string BaseResult = "BaseResult";
            /// <summary>
            /// 附加固定值
            /// </summary>
            [InspectorName("附加固定值")]
            public const string ExtraAdded = "ExtraAdded";
            /// <summary>
            /// 附加固定值系数
            /// </summary>
            [InspectorName("附加固定值系数")]
            public const string ExtraAddedMultiplier = "ExtraAddedMultiplier";
            /// <summary>
            /// 附加比例值
            /// </summary>
            [InspectorName("附加比例值")]
            public const string ExtraRatio = "ExtraRatio";
            /// <summary>
            /// 附加值系数
            /// </summary>
            [InspectorName("附加值系数")]
            public const string ExtraMultiplier = "ExtraMultiplier";
            /// <summary>
            /// 附加值覆写
            /// </summary>
            [InspectorName("附加值覆写")]
            public const string ExtraOverride = "ExtraOverride";
            /// <summary>
            /// 附加值结果
            /// </summary>
            [InspectorName("附加值结果")]
            public const string ExtraResult = "ExtraResult";
            /// <summary>
            /// 系数
            /// </summary>
            [InspectorName("系数")]
            public const string Multiplier = "Multiplier";
            /// <summary>
            /// 固定值
            /// </summary>
            [InspectorName("固定值")]
            public const string Added = "Added";
            /// <summary>
            /// 覆写值
            /// </summary>
            [InspectorName("覆写值")]
            public const string Override = "Override";
            /// <summary>
            /// 最小值
            /// </summary>
            [InspectorName("最小值")]
            public const string Min = "Min";
            /// <summary>
            /// 最大值
            /// </summary>
            [InspectorName("最大值")]
            public const string Max = "Max";
            /// <summary>
            /// 溢出值
            /// </summary>
            [InspectorName("溢出值")]
            public const string Overflow = "Overflow";
            /// <summary>
            /// 启用
            /// </summary>
            [InspectorName("启用")]
            public const string Enabled = "Enabled";
        }
        /// <summary>
        /// 属性模型键名定义类
        /// </summary>
        public static class PropertyModels
        {
            // 数值类
            public const string Number = nameof(Number);
            /// <summary>
            /// The key string is "Number_Extreme", taken from the identifier by nameof, so renaming
            /// this constant silently changes the key and any stored or serialized copy of the old
            /// text would no longer match.
            /// </summary>
            public const string Number_Extreme = nameof(Number_Extreme);
            /// <summary>
            /// This follows the same nameof pattern: the value is the string "Number_Standard", so
            /// the identifier and the key cannot drift apart.
            /// </summary>
            public const string Number_Standard = nameof(Number_Standard);
            /// <summary>
            /// The value is "Number_Complex". All four numeric keys begin with "Number", so only
            /// exact string comparison tells them apart and a prefix-based match would mix them up.
            /// </summary>
            public const string Number_Complex = nameof(Number_Complex);
            // 枚举类
            public const string Enum = nameof(Enum);
            /// <summary>
            /// This is a separate key from Enum, with the value "EnumFlag". Because "Enum" is a
            /// prefix of it, the same exact-comparison rule applies as for the numeric keys.
            /// </summary>
            public const string EnumFlag = nameof(EnumFlag);
            // 布尔类
            public const string Bool = nameof(Bool);
            // 文本类
            public const string Text = nameof(Text);
            // 唯一ID类
            public const string Guid = nameof(Guid);
            /// <summary>
            /// The value is "GuidGroup", the identifier text itself. It starts with the Guid key
            /// above, so the two differ only by the "Group" suffix.
            /// </summary>
            public const string GuidGroup = nameof(GuidGroup);
        }
    }
}
