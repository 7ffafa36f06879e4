/*
 * Property attributes for the four numeric models: Number, Number_Extreme, Number_Standard and
 * Number_Complex. Each names its model for PropertyAttribute, sets Incremental and converts its
 * base value to double. Only Number sets Additive, and only Number_Complex sets whether its lower
 * and upper limits start enabled.
 */
using System;
using Utility.DataStruct;

namespace Utility.GameSystem.LogicFramework.Definition
{
    public class NumberAttribute : PropertyAttribute
    {
        public NumberAttribute(string showName, object baseValue, bool additive = true, bool incremental = true)
            : base(showName, "Number")
        {
            Additive = additive;
            Incremental = incremental;
            // A null base value leaves BaseValue unset; otherwise int 5, for example, becomes 5.0.
            if (baseValue != null) BaseValue = Convert.ToDouble(baseValue);
        }

        /// <summary>
        /// Delegates with a base value of 0, so BaseValue becomes 0.0.
        /// </summary>
        public NumberAttribute(string showName, bool additive = true, bool incremental = true) : this(showName, 0,
            additive, incremental)
        { }
    }

    public class NumberExtremeAttribute : PropertyAttribute
    {
        public NumberExtremeAttribute(string showName, bool incremental = true, object baseValue = null) : base(
            showName, "Number_Extreme")
        {
            Incremental = incremental;
            if (baseValue != null) BaseValue = (double)Convert.ToDouble(baseValue);
        }
    }

    public class NumberStandardAttribute : PropertyAttribute
    {
        public NumberStandardAttribute(string showName, bool incremental = true, object baseValue = null) : base(
            showName, "Number_Standard")
        {
            Incremental = incremental;
            BaseValue = Convert.ToDouble(baseValue);
        }
    }

    public class NumberComplexAttribute : PropertyAttribute
    {
        public NumberComplexAttribute(string showName, bool incremental = true, object baseVal = null,
            bool enableMinByDefault = false, bool enableMaxByDefault = false) :
            base(showName, "Number_Complex")
        {
            Incremental = incremental;
            // Same conversion as NumberStandardAttribute: an omitted baseVal becomes 0.0.
            BaseValue = Convert.ToDouble(baseVal);
            EnableMinByDefault = enableMinByDefault;
            EnableMaxByDefault = enableMaxByDefault;
        }
    }
}
