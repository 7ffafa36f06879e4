/*
 * Setting parameter attribute. The given type is kept as UnderlyingType and passed to
 * LogicParamSettingObject.NewSetting; the default value, null when omitted, is parsed by the base
 * constructor.
 */
using System;
using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework.Definition
{
    public class Param_SettingAttribute : ParamAttribute
    {
        public Param_SettingAttribute(int index, Type underlyingType, string showName = null, object defaultValue = null,
            ParamType type = ParamType.Default)
            : base(index, showName, underlyingType, defaultValue, type)
        { }

        protected override LogicParamSettingObject CreateParamSettingObject()
        {
            return LogicParamSettingObject.NewSetting(UnderlyingType);
        }
    }
}
