/*
 * String parameter attribute with an empty-string default. It passes the index, name, default and
 * param type to the base and builds a string setting object.
 */
using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework.Definition
{
    public class Param_StringAttribute : ParamAttribute
    {
        public Param_StringAttribute(int index, string showName = null, string defaultValue = "",
            ParamType type = ParamType.Default)
            : base(index, showName, defaultValue, type)
        { }

        protected override LogicParamSettingObject CreateParamSettingObject()
        {
            return LogicParamSettingObject.NewString();
        }
    }
}
