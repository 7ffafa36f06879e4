using System;

namespace Utility.DataStruct
{
    /// <summary>
    /// A comparison of a value with compareTo, such as a goal that the value must reach.
    /// </summary>
    [Serializable]
    public class DataComparisonSetting
    {
        public enum Comparisons
        {
            GreaterOrEqual,
            Greater,
            Equal,
            NotEqual,
            Less,
            LessOrEqual,
        }

        public Comparisons comparison = Comparisons.GreaterOrEqual;
        public Data compareTo;

        /// <summary>
        /// True when the value passes: numbers compare by value, and Equal or NotEqual compare
        /// any data by its text.
        /// </summary>
        public bool Compare(Data value)
        {
            switch (comparison)
            {
                case Comparisons.Greater: return value > compareTo;
                case Comparisons.Equal: return value.ToString() == compareTo.ToString();
                case Comparisons.NotEqual: return value.ToString() != compareTo.ToString();
                case Comparisons.Less: return value < compareTo;
                case Comparisons.LessOrEqual: return !(value > compareTo);
                default: return !(value < compareTo);
            }
        }
    }
}
