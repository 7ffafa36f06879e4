/*
 * Guid parameter attribute. Its default is always default(object), which is null, and its param
 * type is fixed to Expression. It builds a guid setting object.
 */
using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework.Definition
{
    public class Param_Guid : ParamAttribute
    {
        public Param_Guid(int index, string showName = null) : base(index, showName, default,
            ParamType.Expression)
        { }

        protected override LogicParamSettingObject CreateParamSettingObject()
        {
            return LogicParamSettingObject.NewGuid();
        }
    }
}
