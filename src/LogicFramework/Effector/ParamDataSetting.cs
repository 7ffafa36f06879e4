/*
 * Holds an ordered list of return-data settings. GetParamDataList evaluates each one against a
 * data table and appends it to the given list, so a setting's position becomes its parameter
 * index; the list is not cleared first.
 */
using System;
using System.Collections.Generic;
using Utility.DataStruct;

namespace Utility.GameSystem.LogicFramework.Effector
{
    [Serializable]
    public class ParamDataSetting : IValidatable
    {
        public List<ReturnDataSetting> returnSettings = new List<ReturnDataSetting>();

        public void GetParamDataList(DataTable dataTable, List<Data> dataList)
        {
            for (int i = 0; i < returnSettings.Count; i++)
            {
                returnSettings[i].AddToDataList(dataTable, dataList);
            }
        }

        bool IValidatable.IsValid()
        {
            return returnSettings.ValidateItems();
        }
    }
}
