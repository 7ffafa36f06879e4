using System;

namespace Utility.GameSystem.LogicFramework.Definition
{
    /// <summary>
    /// 属性字段可配置标签
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class ConfigurableAttribute : Attribute
    {
    }
}
