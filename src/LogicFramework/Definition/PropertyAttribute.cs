using System;
using Utility.DataStruct;
using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework.Definition
{
    /// <summary>
    /// Additive, Incremental and PreferTrue all default to true. Each subclass sets only the ones
    /// it needs.
    /// </summary>
    public abstract class PropertyAttribute : LogicFieldDefinitionAttribute
    {
        /// <summary>
        /// 是否叠加
        /// </summary>
        public bool Additive { get; protected set; } = true;

        /// <summary>
        /// 是否增益好
        /// </summary>
        public bool Incremental { get; protected set; } = true;

        /// <summary>
        /// 数值逻辑模型名字
        /// </summary>
        public string ModelName { get; protected set; }

        /// <summary>
        /// 是否优先 True
        /// </summary>
        public bool PreferTrue { get; protected set; } = true;

        /// <summary>
        /// 底层传递类型, 仅针对 Enum 以及 EnumFlag
        /// </summary>
        public Type UnderlyingType { get; protected set; }

        /// <summary>
        /// 基数值
        /// </summary>
        public Data BaseValue { get; protected set; }

        /// <summary>
        /// 是否默认开启下限
        /// </summary>
        public bool EnableMinByDefault { get; protected set; }

        /// <summary>
        /// 是否默认开启上限
        /// </summary>
        public bool EnableMaxByDefault { get; protected set; }

        /// <summary>
        /// The model name chooses the numeric logic model, for example "Number" or
        /// "Number_Complex".
        /// </summary>
        protected PropertyAttribute(string showName, string modelName) : base(showName)
        {
            ModelName = modelName;
        }

        /// <summary>
        /// Only the enum and enum-flag properties use this overload to pass their enum type.
        /// </summary>
        protected PropertyAttribute(string showName, string modelName, Type underlyingType) :
            this(showName, modelName)
        {
            UnderlyingType = underlyingType;
        }
    }
}
