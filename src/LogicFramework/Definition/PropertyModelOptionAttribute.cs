using System;
using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework.Definition
{
    [AttributeUsage(AttributeTargets.Field)]
    public class CanDisableAttribute : PropertyModelOptionAttribute
    {
        private readonly bool m_enableByDefault;

        public CanDisableAttribute(bool enableByDefault)
        {
            m_enableByDefault = enableByDefault;
        }

        /// <summary>
        /// Enabling canDisable and setting the initial state happen together, so enableByDefault
        /// only means something when canDisable is set.
        /// </summary>
        public override PropertyModelParam Process(PropertyModelParam param)
        {
            param.canDisable = true;
            param.enableByDefault = m_enableByDefault;
            return param;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class CanOverrideAttribute : PropertyModelOptionAttribute
    {
        public override PropertyModelParam Process(PropertyModelParam param)
        {
            param.canOverride = true;
            return param;
        }
    }

    /// <summary>
    /// Each option changes the model parameter and returns it. The caller has to use the returned
    /// copy.
    /// </summary>
    public abstract class PropertyModelOptionAttribute : Attribute
    {
        public abstract PropertyModelParam Process(PropertyModelParam modelParam);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : PropertyModelOptionAttribute
    {
        /// <summary>
        /// A null limit means that side is not set, and Process leaves it as it is.
        /// </summary>
        protected double? min, max;

        public RangeAttribute(object min, object max)
        {
            if (min != null) this.min = Convert.ToDouble(min);
            if (max != null) this.max = Convert.ToDouble(max);
        }

        /// <summary>
        /// Only the limits set here are written, so a MinAttribute and a MaxAttribute on one field
        /// keep both limits.
        /// </summary>
        public override PropertyModelParam Process(PropertyModelParam param)
        {
            if (min != null) param.min = min;
            if (max != null) param.max = max;
            return param;
        }
    }

    /// <summary>
    /// 限制最小值
    /// Number / Number_Extreme / Number_Standard / Number_Complex ()
    /// </summary>
    public class MinAttribute : RangeAttribute
    {
        /// <summary>
        /// Passes null for max, so Process leaves any upper limit.
        /// </summary>
        public MinAttribute(object min) : base(min, null)
        {
        }
    }

    /// <summary>
    /// 限制最大值
    /// Number / Number_Extreme / Number_Standard / Number_Complex ()
    /// </summary>
    public class MaxAttribute : RangeAttribute
    {
        /// <summary>
        /// Passes null for min, so Process leaves any lower limit.
        /// </summary>
        public MaxAttribute(object max) : base(null, max)
        {
        }
    }

    /// <summary>
    /// Number / Number_Extreme / Number_Standard / Number_Complex ()
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class RoundAttribute : PropertyModelOptionAttribute
    {
        protected RoundTypes m_roundType;

        public RoundAttribute(RoundTypes roundType)
        {
            m_roundType = roundType;
        }

        /// <summary>
        /// With roundByAbs true, rounding uses the absolute value (ByAbs). Otherwise it uses plain
        /// Round.
        /// </summary>
        public RoundAttribute(bool roundByAbs = false)
        {
            m_roundType = roundByAbs ? RoundTypes.ByAbs : RoundTypes.Round;
        }

        /// <summary>
        /// This constructor lets Ceil and Floor set m_roundType themselves.
        /// </summary>
        protected RoundAttribute() { }

        public override PropertyModelParam Process(PropertyModelParam param)
        {
            param.roundType = m_roundType;
            return param;
        }
    }

    /// <summary>
    /// 向上取整
    /// Number / Number_Extreme / Number_Standard / Number_Complex ()
    /// </summary>
    public class CeilAttribute : RoundAttribute
    {
        public CeilAttribute(bool roundByAbs = false)
        {
            m_roundType = roundByAbs ? RoundTypes.CeilByAbs : RoundTypes.Ceil;
        }
    }

    /// <summary>
    /// 向下取整
    /// Number / Number_Extreme / Number_Standard / Number_Complex ()
    /// </summary>
    public class FloorAttribute : RoundAttribute
    {
        public FloorAttribute(bool roundByAbs = false)
        {
            m_roundType = roundByAbs ? RoundTypes.FloorByAbs : RoundTypes.Floor;
        }
    }
}
