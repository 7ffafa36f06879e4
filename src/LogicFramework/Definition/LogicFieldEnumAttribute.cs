using System;
using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework.Definition
{
    /// <summary>
    /// Enum 类型标记，标准该 enum 中枚举的值可以作为逻辑框架的 PropertyData、ParamData 引用的 key
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class LogicFieldEnumAttribute : Attribute { }

    /// <summary>
    /// Property Enum 类型标记，标记该 enum 中枚举的值作为 PropertyData 的 key
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PropertyEnumAttribute : LogicFieldEnumAttribute { }

    /// <summary>
    /// Relation Enum 类型标记，标记该 enum 中枚举的值作为 RelationData 的 key
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RelationEnumAttribute : LogicFieldEnumAttribute { }
}
