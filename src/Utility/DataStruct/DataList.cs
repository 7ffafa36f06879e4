using System.Collections.Generic;

namespace Utility.DataStruct
{
    /// <summary>
    /// An ordered list of Data, such as the parameters of an operation.
    /// </summary>
    public class DataList : List<Data>
    {
        /// <summary>
        /// The form for listed values; a sequence goes through CollectionEX.ClearAndAdd.
        /// </summary>
        public void ClearAndAdd(params Data[] items)
        {
            Clear();
            AddRange(items);
        }
    }
}
