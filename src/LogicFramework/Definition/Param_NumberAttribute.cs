/*
 * Number parameter attribute with an int default of 0. The int is boxed and parsed by the base
 * constructor, and a number setting object is built from it.
 */
using UnityEngine;
using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework.Definition
{
    public class Param_NumberAttribute : ParamAttribute
    {
        public Param_NumberAttribute(int index, string showName = null, int defaultValue = 0,
            ParamType type = ParamType.Default)
            : base(index, showName, defaultValue, type)
        { }

        protected override LogicParamSettingObject CreateParamSettingObject()
        {
            return LogicParamSettingObject.NewNumber();
        }
    }
}
