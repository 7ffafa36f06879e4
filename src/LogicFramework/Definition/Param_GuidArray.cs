/*
 * Guid-array parameter attribute. Its default is always default(object), which is null, and its
 * param type is fixed to Expression. It builds a guid-array setting object.
 */
using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework.Definition
{
    public class Param_GuidArray : ParamAttribute
    {
        public Param_GuidArray(int index, string showName = null) : base(index, showName, default,
            ParamType.Expression)
        { }

        protected override LogicParamSettingObject CreateParamSettingObject()
        {
            return LogicParamSettingObject.NewGuidArray();
        }
    }
}
