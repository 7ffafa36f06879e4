/*
 * One value source: either a fixed Data value or a MathExpression evaluated against a data table,
 * chosen by isExpression. A fixed value is valid when it has a value, and a string value must also
 * be non-blank.
 */
using System;
using Utility.DataStruct;
using Utility.MathParser;

namespace Utility.GameSystem.LogicFramework.Effector
{
    [Serializable]
    public class ReturnDataSetting : IValidatable
    {
        public Data data;
        public Data.Types dataType;
        public bool isExpression;
        public MathExpression expression = new MathExpression();

        public bool IsValid()
        {
            if (isExpression)
            {
                return expression.IsValid();
            }

            // For example, a string holding only spaces has a value but still fails validation.
            var hasValue = data.HasValue;
            if (hasValue && data.IsString)
            {
                return data.AsString().NotNullOrWhiteSpace();
            }

            return hasValue;
        }

        public Data Evaluate(DataTable dataTable)
        {
            if (isExpression)
            {
                return expression.Evaluate(dataTable);
            }

            return data;
        }

        public void AddToDataList(DataTable dataTable, System.Collections.Generic.List<Data> list)
        {
            var result = Evaluate(dataTable);
            list.Add(result);
        }
    }
}
