/*
 * Boolean parameter attribute. It passes the index, an optional name, a default of false unless
 * one is given, and the param type to the base, and it builds a bool setting object.
 */
using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework.Definition
{
    public class Param_BoolAttribute : ParamAttribute
    {
        public Param_BoolAttribute(int index, string showName = null, bool defaultValue = false,
            ParamType type = ParamType.Default)
            : base(index, showName, defaultValue, type)
        { }

        protected override LogicParamSettingObject CreateParamSettingObject()
        {
            return LogicParamSettingObject.NewBool();
        }
    }
}
