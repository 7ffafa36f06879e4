using System;

namespace Utility.DataStruct
{
    /// <summary>
    /// A goal that a value is compared with: a number goal is passed once the value reaches it,
    /// any other goal when the value equals it.
    /// </summary>
    [Serializable]
    public class DataComparisonSetting
    {
        public Data compareTo;

        public bool Compare(Data value)
        {
            if (compareTo.DataType == Data.Types.Number) return !(value < compareTo);
            return value.ToString() == compareTo.ToString();
        }
    }
}
