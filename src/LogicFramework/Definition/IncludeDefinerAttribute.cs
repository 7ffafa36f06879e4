using System;
using System.Collections.Generic;

namespace Utility.GameSystem.LogicFramework.Definition
{
    /// <summary>
    /// 引入 Definition Type 标记，用于补调 LogicCenter 的包含引入的 Assemble 不包含的 Definition Type.
    /// - 调用 LogicCenter.GetCategory, LogicCenter.GetLogic 等方法时会持续引起内部程序集对应接口的实现类 ； 被引用的类成为 "原始程序集" 和 "被引程序集" ；
    /// - 如果作为 "被引程序集" 接口的实现类没有作为 "原始程序集" 时被加载，因此不会自动加载自定义接口的实现类，这个属性可以用于补调这类没有被自动加载的程序集.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class IncludeDefinerAttribute : Attribute
    {
        /// <summary>
        /// Each instance starts with its own empty list, so types added by one attribute never
        /// appear in another.
        /// </summary>
        public List<Type> DefinitionTypes { get; } = new List<Type>();

        public IncludeDefinerAttribute(Type definitionType)
        {
            DefinitionTypes.Add(definitionType);
        }

        /// <summary>
        /// A null array is passed to AddRangeOrNull instead of being added directly, so this
        /// constructor does not add it as a single entry.
        /// </summary>
        public IncludeDefinerAttribute(params Type[] definitionTypes)
        {
            DefinitionTypes.AddRangeOrNull(definitionTypes);
        }
    }
}
