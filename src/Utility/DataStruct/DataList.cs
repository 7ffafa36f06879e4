using System.Collections.Generic;

namespace Utility.DataStruct
{
    /// <summary>
    /// An ordered list of Data, such as the parameters of an operation.
    /// </summary>
    public class DataList : List<Data>
    {
        public void ClearAndAdd(IEnumerable<Data> items)
        {
            Clear();
            AddRange(items);
        }

        public void ClearAndAdd(params Data[] items)
        {
            Clear();
            AddRange(items);
        }
    }
}
