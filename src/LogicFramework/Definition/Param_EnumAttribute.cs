/*
 * Enum parameter attribute. The enum type is kept as UnderlyingType and passed to
 * LogicParamSettingObject.NewEnum; the default value, null when omitted, is parsed by the base
 * constructor.
 */
using System;
using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework.Definition
{
    public class Param_EnumAttribute : ParamAttribute
    {
        public Param_EnumAttribute(int index, Type underlyingType, string showName = null, object defaultValue = null,
            ParamType type = ParamType.Default)
            : base(index, showName, underlyingType, defaultValue, type)
        { }

        protected override LogicParamSettingObject CreateParamSettingObject()
        {
            return LogicParamSettingObject.NewEnum(UnderlyingType);
        }
    }
}
