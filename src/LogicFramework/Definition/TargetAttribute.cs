/*
 * Field attributes that each carry a single bool. Four of them mark whether the field is the
 * default receiver for an event or a query, in the forward or the backward direction, and
 * IsLocalAttribute marks whether the field is local. The four target attributes require the bool
 * to be passed, while IsLocalAttribute defaults it to true, so a bare [IsLocal] means local.
 */
using System;

namespace Utility.GameSystem.LogicFramework.Definition
{
    /// <summary>
    /// 标记一个 Event 的默认逻辑接收方
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DefaultEventTargetAttribute : Attribute
    {
        public bool IsDefault { get; }

        public DefaultEventTargetAttribute(bool isDefault)
        {
            IsDefault = isDefault;
        }
    }

    /// <summary>
    /// 标记一个 Event 的默认逻辑接收方 ( 后向关系 )
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class BackwardDefaultEventTargetAttribute : Attribute
    {
        public bool IsDefault { get; }

        public BackwardDefaultEventTargetAttribute(bool isDefault)
        {
            IsDefault = isDefault;
        }
    }

    /// <summary>
    /// 标记一个 Query 的默认逻辑接收方
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DefaultQueryTargetAttribute : Attribute
    {
        public bool IsDefault { get; }

        public DefaultQueryTargetAttribute(bool isDefault)
        {
            IsDefault = isDefault;
        }
    }

    /// <summary>
    /// 标记一个 Query 的默认逻辑接收方 ( 后向关系 )
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class BackwardDefaultQueryTargetAttribute : Attribute
    {
        public bool IsDefault { get; }

        public BackwardDefaultQueryTargetAttribute(bool isDefault)
        {
            IsDefault = isDefault;
        }
    }

    /// <summary>
    /// Declared single-use and not inherited, unlike the target attributes above, which leave
    /// AllowMultiple and Inherited at their defaults.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class IsLocalAttribute : Attribute
    {
        public bool IsLocal { get; }

        public IsLocalAttribute(bool isLocal = true)
        {
            IsLocal = isLocal;
        }
    }
}
