using System;
using Utility.DataStruct;

namespace Utility.GameSystem.LogicFramework.Internal
{
    /// <summary>
    /// 属性模型参数类
    /// </summary>
    /// <remarks>用于创建属性模型时提供模型构成的参数信息</remarks>
    public struct PropertyModelParam
    {
        /// <summary>
        /// 底层类型
        /// </summary>
        public Type underlyingType;
        /// <summary>
        /// 初始值
        /// </summary>
        public Data baseVal;
        /// <summary>
        /// 是否是符合相加规则的
        /// </summary>
        public bool additive;
        /// <summary>
        /// 是否是符合递增规则的
        /// </summary>
        public bool incremental;
        /// <summary>
        /// 是否使用“真”优先规则
        /// </summary>
        public bool preferTrue;
        /// <summary>
        /// 是否支持值覆写机制
        /// </summary>
        public bool canOverride;
        /// <summary>
        /// 是否支持模型禁用机制
        /// </summary>
        public bool canDisable;
        /// <summary>
        /// 禁用时的初始值设定
        /// </summary>
        public bool enableByDefault;
        /// <summary>
        /// 启用最小值机制
        /// </summary>
        public bool enableMinByDefault;
        /// <summary>
        /// 启用最大值机制
        /// </summary>
        public bool enableMaxByDefault;
        /// <summary>
        /// 获取最小值
        /// </summary>
        public double? min;
        /// <summary>
        /// 获取最大值
        /// </summary>
        public double? max;
        /// <summary>
        /// 获取取整方式
        /// </summary>
        public RoundTypes roundType;
    }
}
